/*
 * Keeps a list of minute changes and shows them as a rich-text line with each value colored by
 * sign, followed by the total; a reset empties both list and text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TimeModificationTracker : MonoBehaviour, IEscapeRoomCore {

	public Text timeModificationsText;
	public List<int> modifications;

	public void OnEscapeRoomReset() {
		modifications.Clear();
		HandleTextDisplay();
	}

	public void OnEscapeRoomStart() {}
	public void OnEscapeRoomPause() {}
	public void OnEscapeRoomCompleted() {}
	public void OnEscapeRoomFailed() {}

	public void AddModification(int minutes) {
		modifications.Add(minutes);
		HandleTextDisplay();
	}

	void HandleTextDisplay() {
		string text = string.Empty;
		// E.g. -1 and 2 give "  -1  2 = 1", each number in its own color tag; an empty list gives
		// empty text.
		if (modifications.Count > 0) {
			int total = 0;
			foreach (int mod in modifications) {
				text += "  "+ModificationToString(mod);
				total += mod;
			}
			text += " = "+ModificationToString(total);
		}
		timeModificationsText.text = text;
	}

	string ModificationToString(int modification) {
		// Zero counts as positive here.
		if (modification < 0) {
			return "<color=#531e14>"+modification+"</color>";
		} else {
			return "<color=#295314>"+modification+"</color>";
		}
	}
}
