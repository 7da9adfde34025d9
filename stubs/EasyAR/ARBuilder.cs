// Stand-in for the EasyAR SDK's ARBuilder and Engine (no AR engine here): the AR setup cannot be
// built, and the engine's pause, resume and quit are only logged.
using System.Collections.Generic;
using UnityEngine;

namespace EasyAR
{
    public class ARBuilder
    {
        static ARBuilder instance;

        static ARBuilder()
        {
            Host.Resetting += () => instance = null;
        }

        public static ARBuilder Instance
        {
            get { return instance ?? (instance = new ARBuilder()); }
        }

        // The scene's camera devices; each registers itself while it exists.
        public List<CameraDeviceBaseBehaviour> CameraDeviceBehaviours = new List<CameraDeviceBaseBehaviour>();

        public void InitializeEasyAR(string key)
        {
            Debug.Log("EasyAR: initialize with a key of " + (key ?? "").Length + " characters");
        }

        // There is no AR engine to build with: always false.
        public bool EasyBuild()
        {
            Debug.Log("EasyAR: no AR engine here, nothing built");
            return false;
        }
    }

    public static class Engine
    {
        public static void Pause() { Debug.Log("EasyAR engine: pause"); }
        public static void Resume() { Debug.Log("EasyAR engine: resume"); }
        public static void OnApplicationQuit() { Debug.Log("EasyAR engine: quit"); }
    }
}
