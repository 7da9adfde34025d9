/*
 * Copies progress, from 0 to 1, into the foreground image fill every frame, in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LoadingBar : MonoBehaviour {
    public Image foreground;

    [Range(0, 1)]
    public float progress;

    void Update() {
        this.foreground.fillAmount = this.progress;
    }
}
