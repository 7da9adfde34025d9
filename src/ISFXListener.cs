/*
 * Receives start, timed update and end callbacks for a sound effect's AudioSource.
 */
using UnityEngine;
using UnityEngine.Events;

public interface ISFXListener
{
    void OnSFXStart(AudioSource source);
    void OnSFXUpdate(AudioSource source, float time);
    void OnSFXEnd(AudioSource source);

}
