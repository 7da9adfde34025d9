/*
 * Drives local Euler angles from local X. After other updates it sends (x - positionXstart) *
 * positionXspeed to VectorExtension.setz, and selected gizmos rerun it in the editor.
 */
using UnityEngine;

public class PositionalRotation : MonoBehaviour {
    public float positionXstart;
    public float positionXspeed;

    void LateUpdate()
    {
        transform.localEulerAngles = VectorExtension.setz(transform.localEulerAngles, (transform.localPosition.x-positionXstart)*positionXspeed);
    }

    void OnDrawGizmosSelected()
    {
        LateUpdate();
    }
}
