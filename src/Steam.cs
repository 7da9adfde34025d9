/*
 * After Discharge, waits dischargeDelay seconds, then plays a random steam sound and the
 * ParticleSystem on this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Steam : MonoBehaviour
{
	public float dischargeDelay;
	public List<AudioClip> steamSounds;

	public void Discharge()
	{
		Invoke("activate", dischargeDelay);
	}

	void activate()
	{
		SFXManager.PlayPitchyRandom(steamSounds, 0f, false);
		GetComponent<ParticleSystem>().Play();
	}
}
