/*
 * Eases the looper's volume modifier toward modifierSilent while the player is in the dock or a
 * chat or popup is open, and toward modifierDefault otherwise.
 */
using UnityEngine;

public class LaserVolumeController : MonoBehaviour {
    public VolumeLooper volumeLooper;
    public float modifierSilent;
    public float modifierDefault = 1;

    void Update() {
        float desiredModifier = this.modifierDefault;

        if(SingletonBehaviour<PhotoManager>.Get().SelfInDock || SingletonBehaviour<ScannerManager>.Get().chatOpened || SingletonBehaviour<ScannerManager>.Get().popupOpened) {
            desiredModifier = this.modifierSilent;
        }

        this.volumeLooper.modifier += (desiredModifier - this.volumeLooper.modifier) * Timeg.safeDelta(3f);
    }
}
