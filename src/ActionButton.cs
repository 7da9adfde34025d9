/*
 * Holds the action BulletManager runs after a hit on this button.
 */
using UnityEngine;

public class ActionButton : MonoBehaviour {
	public ButtonAction actionOnClick;
}
