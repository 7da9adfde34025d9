/*
 * When the camera is docked or undocked, waits one second, vibrates strongly and broadcasts Pop or
 * Unpop to this object and its children. The inspector buttons call the same two handlers.
 */
using UnityEngine;

public class ClientCameraMode : MonoBehaviour {
    [Buttons("Dock", "OnCameraDocking",
             "Undock", "OnCameraUndocking")]
    public Nothing test;

    public void OnCameraDocking() {
        if (!gameObject.activeInHierarchy) { return; }

        // Cancels any pending delayed call, so after a quick dock then undock only the last one
        // fires.
        CancelInvoke();
        Invoke("OnCameraDockingDelayed", 1);
    }

    private void OnCameraDockingDelayed() {
        SingletonBehaviour<EffectsManager>.Get().VibrateStrong();
        BroadcastMessage("Pop", SendMessageOptions.DontRequireReceiver);
    }

    public void OnCameraUndocking() {
        if (!gameObject.activeInHierarchy) { return; }

        CancelInvoke();
        Invoke("OnCameraUndockingDelayed", 1);
    }

    private void OnCameraUndockingDelayed() {
        SingletonBehaviour<EffectsManager>.Get().VibrateStrong();
        BroadcastMessage("Unpop", SendMessageOptions.DontRequireReceiver);
    }
    public void StopEscapeRoom()
    {
    }

    public void StartEscapeRoom()
    {
    }

    public void ResetEscapeRoom()
    {
        BroadcastMessage("Unpop", SendMessageOptions.DontRequireReceiver);
    }
}
