// Stand-in for the AudioStream plug-in's AudioSourceOutputDevice (no audio driver here): sends its
// AudioSource to one of the system's outputs, whose names are a static setting a host or test sets.
using System.Collections.Generic;
using UnityEngine;

namespace AudioStream
{
    public class AudioSourceOutputDevice : MonoBehaviour
    {
        // The system's audio outputs, by driver index.
        public static List<string> StandInOutputs;

        static AudioSourceOutputDevice()
        {
            Reset();
            Host.Resetting += Reset;
        }

        static void Reset()
        {
            StandInOutputs = new List<string> { "Speakers", "Headphones" };
        }

        public int outputDriverID;
        public bool ready { get; private set; }

        protected virtual void Start()
        {
            ready = true;
        }

        public List<string> AvailableOutputs()
        {
            return new List<string>(StandInOutputs);
        }

        public void StartRedirect()
        {
            Debug.Log("AudioSourceOutputDevice " + gameObject.name + ": redirecting");
        }

        public void SetOutput(int outputDriverId)
        {
            if (outputDriverId < 0 || outputDriverId >= StandInOutputs.Count)
            {
                Debug.LogError("AudioSourceOutputDevice " + gameObject.name + ": no output " + outputDriverId);
                return;
            }
            outputDriverID = outputDriverId;
            Debug.Log("AudioSourceOutputDevice " + gameObject.name + ": output " + outputDriverId + " (" + StandInOutputs[outputDriverId] + ")");
        }
    }
}
