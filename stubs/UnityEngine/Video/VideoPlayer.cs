// Stand-in for Unity's UnityEngine.Video.VideoPlayer and VideoClip (no video decoder here).
// A clip is a blank placeholder of a given length; the player runs through it in game time.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public double length { get; private set; }

        // Stand-in factory for hosts and tests: a blank clip of the given length in seconds.
        public static VideoClip Create(string name, double length)
        {
            return new VideoClip { name = name, length = length };
        }
    }

    public sealed class VideoPlayer : MonoBehaviour
    {
        public VideoClip clip;
        public bool isLooping;
        public float playbackSpeed = 1f;
        double position;

        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }

        public double time
        {
            get { return position; }
            set { position = Math.Max(0.0, clip == null ? value : Math.Min(value, clip.length)); }
        }

        public void Prepare()
        {
            isPrepared = clip != null;
        }

        public void Play()
        {
            if (clip == null)
                return;
            isPrepared = isPlaying = true;
            Debug.Log("VideoPlayer " + gameObject.name + ": playing " + clip.name + " from " + position);
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            position = 0.0;
        }

        void Update()
        {
            if (!isPlaying)
                return;
            if (clip == null) { Stop(); return; }
            position += Time.deltaTime * playbackSpeed;
            if (position < clip.length)
                return;
            if (isLooping && clip.length > 0.0)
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
