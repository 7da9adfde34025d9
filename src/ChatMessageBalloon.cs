/*
 * When shown, plays the message sound and shakes all shakers upward, except for controller
 * balloons and during the first second of play; Setup fills the text and toggles the cost field.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMessageBalloon : MonoBehaviour {

	[Header("Settings")]
	public bool isController;

	[Header("References")]
	public Text messageField;
	public Text costField;
	public AudioClip messageSound;

	void OnEnable() {
		if ((Time.time > 1) && (!isController)) {
			Shaker.ShakeAll(V3.up, 0.5f);
		}

		if (messageSound != null) {
			SFXManager.Play(messageSound, 1f, 0f, null, false);
		}
	}

	public void Setup(string message, bool costFieldEnabled = false) {
		this.messageField.text = message;
		if (costField != null) {
			this.costField.gameObject.SetActive(costFieldEnabled);
		}
	}

}
