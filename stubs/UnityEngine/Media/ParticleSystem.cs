// Stand-in for Unity's UnityEngine.ParticleSystem (no renderer here): plain state, and Play logs.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Seconds one cycle of the system lasts; a host sets it.
        public float duration { get; set; } = 5f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("ParticleSystem " + gameObject.name + ": playing");
        }
    }
}
