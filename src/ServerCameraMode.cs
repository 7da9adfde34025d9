/*
 * Tracks whether the camera is docked and, on docking or undocking, broadcasts Pop or Unpop to
 * every component on this object and its children.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ServerCameraMode : SingletonBehaviour<ServerCameraMode>, IEscapeRoomCore {
	[Buttons ("Dock", "OnCameraDocking", "Undock", "OnCameraUndocking")]
	public Nothing test;
	bool isDocked;

	public bool IsDocked () {
		return isDocked;
	}

	public void OnCameraDocking () {
		// Returns early while the object is inactive, so neither the flag nor the children change
		// for calls made then.
		if (!this.gameObject.activeInHierarchy)
			return;
		this.BroadcastMessage ("Pop", SendMessageOptions.DontRequireReceiver);
		isDocked = true;
	}

	public void OnCameraUndocking () {
		if (!this.gameObject.activeInHierarchy)
			return;
		this.BroadcastMessage ("Unpop", SendMessageOptions.DontRequireReceiver);
		isDocked = false;
	}

	protected override void OnInitialize () {}

	protected override void OnEnabling () {}

	protected override void OnDestroying () {}

	public void OnEscapeRoomPause () { }

	public void OnEscapeRoomStart () { }

	public void OnEscapeRoomCompleted () { }

	public void OnEscapeRoomFailed () { }

	/// <summary>
	/// Reset reuses undocking, which is skipped while the object is inactive.
	/// </summary>
	public void OnEscapeRoomReset () {
		OnCameraUndocking ();
	}
}
