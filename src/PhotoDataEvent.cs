/*
 * Serializable UnityEvent carrying a PhotoData, so the inspector can wire it.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class PhotoDataEvent : UnityEvent<PhotoData> {
}
