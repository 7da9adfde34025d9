/*
 * When the AudioStream output device changes from not ready to ready, starts redirecting, applies
 * its output driver and registers itself with AudioDeviceManager, once per such change.
 */
using UnityEngine;

public class ControlledAudioSourceOutputDevice : AudioStream.AudioSourceOutputDevice
{
    private bool wasReadyBefore;

    private void Update()
    {
        if(this.ready && !this.wasReadyBefore)
        {
            this.StartRedirect();
            this.SetOutput(this.outputDriverID);

            (SingletonBehaviour<AudioDeviceManager>.Get()).RegisterControllerAudioSourceOutputDevice(this);
        }

        this.wasReadyBefore = this.ready;
    }
}
