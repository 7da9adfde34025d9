/*
 * Shows the modified time left as two-digit minutes and seconds in every listed text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimerTextManager : MonoBehaviour {

	public List<Text> timeSecondsObjects;
	public List<Text> timeMinutesObjects;

	public void OnTimeUpdated() {
		// Rounded up, e.g. 125.2 seconds becomes 126, shown as 02 and 06; minutes above 99 use
		// more digits.
		int timeLeft = Mathf.CeilToInt(TimeManager.Get().GetModifiedTimeLeft());
		int minutes = timeLeft / 60;
		int seconds = timeLeft - minutes * 60;
		string secondsString = seconds.ToString("D2");
		string minutesString = minutes.ToString("D2");

		foreach (Text secondsObject in timeSecondsObjects) {
			secondsObject.text = secondsString;
		}
		foreach (Text minutesObject in timeMinutesObjects) {
			minutesObject.text = minutesString;
		}
	}

}
