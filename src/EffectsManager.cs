/*
 * Exposes parameterless entry points for screen shakes and phone vibrations. Shakes go straight to
 * Shaker. Each vibration runs through a coroutine that waits 0.1 seconds before calling
 * VibrationManager.
 */
using UnityEngine;
using System.Collections;

public class EffectsManager : SingletonBehaviour<EffectsManager> 
{
	protected override void OnInitialize()
	{
	}

	protected override void OnEnabling()
	{
	}
	
	protected override void OnDestroying()
	{
	}

	public void ShakeAllUp()
	{
		Shaker.ShakeAll(Vector3.up);
	}
	public void ShakeAllDown()
	{
		Shaker.ShakeAll(Vector3.down);
	}
	public void ShakeAllLeft()
	{
		Shaker.ShakeAll(Vector3.left);
	}
	public void ShakeAllRight()
	{
		Shaker.ShakeAll(Vector3.right);
	}

	public void ShakeAllRandom()
	{
		Shaker.ShakeAllRandom();
	}

	public void ShakeAllCustom(float strength)
	{
		Shaker.ShakeAllRandom(strength);
	}

	public void VibrateTiny()
	{
		StartCoroutine(DelayedVibrate(0.1f, 25));
	}

	public void VibrateSmall()
	{
		StartCoroutine(DelayedVibrate(0.1f, 50));
	}

	public void VibrateMedium()
	{
		StartCoroutine(DelayedVibrate(0.1f, 75));
	}

	public void VibrateStrong()
	{
		StartCoroutine(DelayedVibrate(0.1f, 100));
	}

	public void VibrateCustom(float ms)
	{
		// The cast truncates the float to whole milliseconds, so 12.9 becomes 12.
		StartCoroutine(DelayedVibrate(0.1f, (long)ms));
	}

	/// <summary>
	/// Runs on this behaviour, so deactivating or destroying its GameObject within the delay drops
	/// the pending vibration.
	/// </summary>
	IEnumerator DelayedVibrate(float delay, long milliseconds)
	{
		yield return new WaitForSeconds (delay);
		VibrationManager.Vibrate(milliseconds);
	}
}
