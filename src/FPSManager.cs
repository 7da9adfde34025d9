/*
 * Sets Application.targetFrameRate from the inspector value for this device's role, at
 * initialization and again when an override is removed. Until then, OverrideFPS holds any rate
 * given.
 */
using UnityEngine;
public class FPSManager : SingletonBehaviour<FPSManager> {
    public int controllerFPS;
    public int screenFPS;
    public int clientFPS;

    protected override void OnDestroying() {}
    protected override void OnEnabling() {}
    protected override void OnInitialize() {
        this.SetRoleFPS();
    }

    public void SetRoleFPS() {
        switch(SingletonBehaviour<RoleManager>.Get().role) {
        case GameRole.CONTROLLER:
            Application.targetFrameRate = this.controllerFPS;
            break;
        case GameRole.MAIN_SCREEN:
            Application.targetFrameRate = this.screenFPS;
            break;
        case GameRole.CLIENT:
            Application.targetFrameRate = this.clientFPS;
            break;
        // SERVER and any other role leave the current target frame rate as it is.
        default:
            break;
        }
    }

    public void OverrideFPS(int fps) {
        Application.targetFrameRate = fps;
    }

    public void RemoveOverrideFPS() {
        this.SetRoleFPS();
    }
}
