/*
 * Starts EasyAR once from Awake with the inspector Key and builds the AR setup through ARBuilder.
 * It also forwards application pause, resume and quit to the engine.
 */
using UnityEngine;

namespace EasyAR
{
    public class EasyARBehaviour : MonoBehaviour
    {
        [TextArea(1, 10)]
        public string Key;

        private bool initialized;


        protected virtual void Awake()
        {
            Initialize();
        }

        protected virtual void OnApplicationPause(bool pause)
        {
            if (pause)
                Engine.Pause();
            else
                Engine.Resume();
        }

        protected virtual void OnApplicationQuit()
        {
            Engine.OnApplicationQuit();
        }

        public void Initialize()
        {
            if (initialized)
                return;

            // Set before building, so a failed EasyBuild is logged once and not retried by later
            // Initialize calls.
            initialized = true;

            ARBuilder.Instance.InitializeEasyAR(Key);
            if (!ARBuilder.Instance.EasyBuild())
            {
                Debug.LogError("fail to build AR");
            }
        }
    }
}
