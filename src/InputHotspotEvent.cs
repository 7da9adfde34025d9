/*
 * Serializable inspector entry binding one input type on a hotspot to start, update and end
 * UnityEvents and an optional IInputListener, which Initialize resolves along with storing the
 * hotspot.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class InputHotspotEvent {

    [HideInInspector]
    public string name;

    public InputType type;

    [Tooltip("A component on this gameobject MUST implement the IInputListener!")]
    public GameObject listener;

    public UnityEvent onStart;
    public UnityEvent onUpdate;
    public UnityEvent onEnd;

    private IInputListener iInputListener;

    private InteractionHotspot hotspot;

    public void SetName()
    {
        name = type.ToString();
    }

    public void Initialize(InteractionHotspot hotspot)
    {
        this.hotspot = hotspot;

        if (listener == null) { return; }

        iInputListener = listener.GetComponent<IInputListener>();

        if (iInputListener == null)
        {
            // Without such a component only the UnityEvents fire.
            Debug.LogError("A GameObject was set as listener, but does not contain a component that is an IInputListener!");
        }
    }

    public void OnStart(InputResult result)
    {
        // Each stage fires its UnityEvent first, with or without a listener, then forwards to the
        // listener along with the hotspot.
        onStart.Invoke();
        if (iInputListener != null)
        {
            iInputListener.OnInputStart(hotspot, result);
        }
    }

    public void OnUpdate(InputResult result)
	{
        onUpdate.Invoke();
        if (iInputListener != null)
        {
            iInputListener.OnInputUpdate(hotspot, result);
        }
	}

    public void OnEnd(InputResult result)
    {
        onEnd.Invoke();
        if (iInputListener != null)
        {
            iInputListener.OnInputEnd(hotspot, result);
        }
    }
}
