/*
 * Serializable inspector entry binding one gesture type on a hotspot to an optional listener
 * GameObject and an onFinished UnityEvent. Initialize must run first: it stores the hotspot and
 * resolves the listener component that the four callbacks forward to.
 */
using System;
using UnityEngine;
using UnityEngine.Events;


[Serializable]
public class GestureHotspotEvent {

    [HideInInspector]
    public string name;

    public GestureType type;

    [Tooltip("A component on this gameobject MUST implement the IGestureListener!")]
    public GameObject listener;

    public UnityEvent onFinished;

    private IGestureListener iGestureListener;

    private InteractionHotspot hotspot;

    public void SetName(){
        name = type.ToString();
    }

    public void Initialize(InteractionHotspot hotspot)
    {
        this.hotspot = hotspot;

        if (listener == null) { return; }

        // GetComponent finds a component implementing IGestureListener; without one the error is
        // logged and the callbacks forward nothing.
        iGestureListener = listener.GetComponent<IGestureListener>();

        if(iGestureListener == null){
            Debug.LogError("A GameObject was set as listener, but does not contain a component that is an IGestureListener!");
        }
    }

    public void OnResult(GestureResult activeResult){
        if(iGestureListener != null){
            iGestureListener.OnGestureResult(hotspot, activeResult);
        }
    }

    public void OnRevoked(GestureResult revokedResult){
        if (iGestureListener != null)
        {
			iGestureListener.OnGestureRevoked(hotspot, revokedResult);
		}
    }

    public void OnCanceled(GestureResult canceledResult){
        if (iGestureListener != null)
        {
            iGestureListener.OnGestureCanceled(hotspot, canceledResult);
		}
    }

    public void OnFinished(GestureResult finishedResult){
		// onFinished fires even with no listener, and before it.
		onFinished.Invoke();
		if (iGestureListener != null)
        {
            iGestureListener.OnGestureFinished(hotspot, finishedResult);
		}
    }
}
