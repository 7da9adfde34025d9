/*
 * Polls the manager each frame, writing its state name into the text field and coloring it per
 * state; a value outside the five cases keeps the last color.
 */
using UnityEngine;
using UnityEngine.UI;

public class EscapeRoomStateShower : MonoBehaviour {

	public Text field;
	public Color playingColor;
	public Color pausedColor;
	public Color clearedColor;
	public Color completedColor;
	public Color failedColor;

	void Update() {
		switch (EscapeRoomManager.Get().state) {
			case EscapeRoomState.PLAYING: field.color = playingColor; break;
			case EscapeRoomState.PAUSED: field.color = pausedColor; break;
			case EscapeRoomState.CLEARED: field.color = clearedColor; break;
			case EscapeRoomState.COMPLETED: field.color = completedColor; break;
			case EscapeRoomState.FAILED: field.color = failedColor; break;
		}
		field.text = EscapeRoomManager.Get().state.ToString();
	}
}
