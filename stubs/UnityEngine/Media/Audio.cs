// Stand-in for Unity's UnityEngine.AudioClip and AudioSource (the engine is not available here).
// A clip is a blank placeholder of a given length; a source "plays" it in game time and logs what it plays.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        // Unity's factory: a clip of lengthSamples samples at frequency Hz (no sound data here).
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public sealed class AudioSource : MonoBehaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        float volumeValue = 1f, position;
        AudioClip positionClip; // the clip that position belongs to

        public bool isPlaying { get; private set; }

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = Math.Max(0f, Math.Min(1f, value)); }
        }

        // The playback position in seconds, within the clip.
        public float time
        {
            get { return position; }
            set { position = Math.Max(0f, clip == null ? value : Math.Min(value, clip.length)); positionClip = clip; }
        }

        // Plays from the current position (0 after Stop or an end); as in Unity, a playing source
        // restarts and a newly assigned clip starts at 0.
        public void Play()
        {
            if (clip == null)
                return;
            if (isPlaying || clip != positionClip) position = 0f;
            positionClip = clip;
            isPlaying = true;
            Debug.Log("AudioSource " + gameObject.name + ": playing " + clip.name);
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            position = 0f;
        }

        void Update()
        {
            if (!isPlaying)
                return;
            if (clip == null) { Stop(); return; }
            position += Time.deltaTime * pitch;
            if (position < clip.length)
                return;
            if (loop && clip.length > 0f)
                position %= clip.length;
            else
                Stop();
        }

        void OnDisable()
        {
            Stop();
        }
    }
}
