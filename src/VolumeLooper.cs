/*
 * Keeps the AudioSource on this object looping at volume times modifier; LaserVolumeController
 * eases the modifier.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class VolumeLooper : MonoBehaviour {
    public float volume = 1f;
    public float modifier = 1f;

    AudioSource source;

    void Awake() {
        source = GetComponent<AudioSource>();
    }

    void OnEnable() {
        source.loop = true;
        source.volume = volume * modifier;
        if (!source.isPlaying) source.Play();
    }

    void Update() {
        source.volume = volume * modifier;
    }
}
