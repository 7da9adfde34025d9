/*
 * Turns a star scanner mode on for a limited time when an NFC tag matching expectedNfcContent is
 * read, or while S is held in the editor. Enabling raises an event, adds a torch request and hands
 * the listed image targets control of their objects; disabling undoes each step.
 */
using System.Collections;
using System.Collections.Generic;
using EasyAR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class StarScannerManager : SingletonBehaviour<StarScannerManager>, IEscapeRoomCore {
	public UnityEvent onStarScannerEnabled;
	public UnityEvent onStarScannerDisabled;
	[ReadOnly]
	public bool starScannerActive;
	[Buttons ("Enable Star Scanner", "StartTemporarilyEnableStarScanner")]
	public Nothing debug;

	public string expectedNfcContent = "DortezaStarScannerToggle";
	public List<ImageTargetBehaviour> starScannerImageTargets = new List<ImageTargetBehaviour> ();

	public float starScannerEnabledTime = 10;

	[ReadOnly]
	public float syncedStarScannerStartTime = -1;

	public void OnNfcDetected (string tagContent) {
		if (tagContent == expectedNfcContent) {
			StartTemporarilyEnableStarScanner (starScannerEnabledTime);
		}
	}

	public void StartTemporarilyEnableStarScanner (float length) {
		StartCoroutine (TemporarilyEnableStarScanner (length));
	}

	public IEnumerator TemporarilyEnableStarScanner (float length = 2) {
		// A call while the scanner is on ends at once without extending the period, so holding S
		// starts only one period at a time.
		if (!starScannerActive) {

			EnableStarScanner ();
			syncedStarScannerStartTime = TimeSyncManager.Get ().time;

			// Uses the synced clock: with a start of 100 and a length of 10, the wait ends once
			// synced time reaches 110.
			while (syncedStarScannerStartTime + length > TimeSyncManager.Get ().time) {
				yield return null;
			}

			DisableStarScanner ();
		}
	}

	public void EnableStarScanner () {
		if (!starScannerActive) {
			Debug.Log ("Enabling star scanner");
			starScannerActive = true;
			onStarScannerEnabled.Invoke ();

			// Passing the flag adds or removes one counted torch request, so the torch stays lit
			// if another system still holds it.
			ARFlashlightManager.Get ().SetTorchEnabled (starScannerActive);
			SetScarScannerImageTargetsEnabled (starScannerActive);
		}
	}

	public void DisableStarScanner () {
		if (starScannerActive) {
			Debug.Log ("Disabling star scanner");
			starScannerActive = false;
			onStarScannerDisabled.Invoke ();

			ARFlashlightManager.Get ().SetTorchEnabled (starScannerActive);
			SetScarScannerImageTargetsEnabled (starScannerActive);
		}
	}

	private void SetScarScannerImageTargetsEnabled (bool enabled) {
		foreach (var imageTarget in starScannerImageTargets) {
			imageTarget.GameObjectActiveControl = enabled;
			// Only the disable path deactivates the objects; on enable their activity is left to
			// the image targets.
			if (!enabled) {
				imageTarget.gameObject.SetActive (enabled);
			}
		}
	}

	void Update () {
		if (Application.isEditor && Input.GetKey (KeyCode.S)) {
			StartTemporarilyEnableStarScanner (starScannerEnabledTime);
		}
	}

	protected override void OnDestroying () {

	}

	protected override void OnEnabling () {

	}

	protected override void OnInitialize () {

	}

	public void OnEscapeRoomStart () {
	}

	public void OnEscapeRoomReset () {

		// Reset forces the scanner off, which also releases its torch request.
		DisableStarScanner ();
	}

	public void OnEscapeRoomPause () {

	}

	public void OnEscapeRoomCompleted () {

	}

	public void OnEscapeRoomFailed () {

	}
}
