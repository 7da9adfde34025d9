/*
 * Turns this object toward toLookAt each frame, in edit mode too, using the target's up vector.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAt : MonoBehaviour {
    public Transform toLookAt;

    void Update() {
        if(this.toLookAt != null) {
            this.transform.LookAt(this.toLookAt, this.toLookAt.up);
        }
    }
}
