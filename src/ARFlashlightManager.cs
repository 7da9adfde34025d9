/*
 * Counts the requests to light the camera torch and applies the result to every camera device
 * behaviour of the AR builder, lit while the count is above zero. Flash holds one request for a
 * number of seconds, ResetTorch clears them all, and resuming the app re-applies the current
 * state.
 */
using System.Collections;
using EasyAR;
using UnityEngine;

public class ARFlashlightManager : SingletonBehaviour<ARFlashlightManager>, IEscapeRoomCore {
	int enabledCount;

	protected override void OnDestroying () {}

	protected override void OnEnabling () {}

	protected override void OnInitialize () {}

	public void ResetTorch () {
		enabledCount = 0;
		SetTorchState ();
	}

	public void Flash (float seconds) {
		StartCoroutine (flashSequence (seconds));
	}

	IEnumerator flashSequence (float seconds) {
		SetTorchEnabled (true);
		yield return new WaitForSeconds (seconds);
		SetTorchEnabled (false);
	}

	public void SetTorchEnabled (bool enabled) {
		// need to count instances where multiple systems want torch enabled
		enabledCount = Mathf.Max (0, enabledCount + (enabled ? 1 : -1));
		// The count never drops below zero, so extra disables cannot hold back a later enable.
		SetTorchState ();
	}

	private void SetTorchState () {
		var arBuilder = ARBuilder.Instance;
		foreach (var camera in arBuilder.CameraDeviceBehaviours) {
			camera.SetFlashTorchMode (enabledCount > 0);
		}
	}

	void OnApplicationPause (bool pause) {
		if (!pause) {
			// means we're resuming
			SetTorchState ();
		}
	}

	public void OnEscapeRoomStart () {
	}

	public void OnEscapeRoomReset () {
		ResetTorch ();
	}

	public void OnEscapeRoomPause () {}

	public void OnEscapeRoomCompleted () {}

	public void OnEscapeRoomFailed () {}
}
