// Stand-in for Unity's UnityEngine.ParticleSystem (no renderer here): plain state, and Play logs.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Seconds one cycle of the system lasts; a host sets it.
        public float duration { get; set; } = 5f;

        // The colour particles start with (the older API that the game's scripts use).
        public Color startColor { get; set; } = Color.white;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("ParticleSystem " + gameObject.name + ": playing");
        }
    }
}
