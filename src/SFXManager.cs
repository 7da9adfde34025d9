/*
 * Plays sound effects through pooled AudioSources. Each source carries an SFXMonitor that tells the
 * listener about the playback and puts the source back into the Pool when it ends. pitchRandomness
 * shifts the pitch by a random amount within ±pitchRandomness around 1.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SFXManager {
    // Inactive template that Pool clones; made again after it is destroyed.
    static GameObject sourcePrefab;

    public static AudioSource Play(AudioClip clip, float volume = 1f, float pitchRandomness = 0f, ISFXListener listener = null, bool loop = false) {
        if (sourcePrefab == null) {
            sourcePrefab = new GameObject("SFX");
            sourcePrefab.SetActive(false);
            sourcePrefab.AddComponent<AudioSource>();
            sourcePrefab.AddComponent<SFXMonitor>();
        }

        var go = Pool.get(sourcePrefab);
        go.GetComponent<SFXMonitor>().listener = listener;
        var source = go.GetComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = 1f + Random.Range(-pitchRandomness, pitchRandomness);
        source.loop = loop;
        source.Play();
        return source;
    }

    public static AudioSource PlayPitchyRandom(List<AudioClip> clips, float pitchRandomness, bool loop) {
        return Play(clips[Random.Range(0, clips.Count)], 1f, pitchRandomness, null, loop);
    }
}
