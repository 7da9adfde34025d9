/*
 * Drives device vibration through the Android Vibrator system service, reached once via
 * UnityPlayer's current activity, with Handheld.Vibrate as a fallback. Initialize performs the
 * lookup a single time and sets success only when all three Java objects are found. CustomAwake
 * then sets quit if the lookup failed and useFallback is off, which stops all queued work.
 * DelayedVibrate queues jobs stamped with their due time, and Update fires and removes each job
 * once Time.time reaches it.
 */
using System.Collections.Generic;
using UnityEngine;

public class VibrationManager : MonoBehaviour
{
	public class VibrationJob
	{
		public float time;
	}
	public class LengthyVibrationJob : VibrationJob
	{
		public long ms;
	}
	public class PatternedVibrationJob : VibrationJob
	{
		public long[] pattern;
		public int repeat;
	}

	static AndroidJavaClass unityPlayer = null;
	static AndroidJavaObject currentActivity, vibrator;
	
	static bool initialized;
	static bool success;
	static bool quit;

	public bool useFallback;

	void Awake()
	{
		instance = this;
		CustomAwake();
	}

	private static VibrationManager instance;

	List<VibrationJob> vibrationJobs = new List<VibrationJob>();

	public static VibrationManager Get()
	{
		if(instance == null)
    		instance = Object.FindObjectOfType<VibrationManager>();
		
		if(instance == null)
		{
			var temp = new GameObject();
			temp.name = "VibrationManager"; 
	    	instance = temp.AddComponent<VibrationManager>(); 
		}
		
		return instance;
	}
	
	void OnDestroy()
	{
		instance = null;	
	}

	void CustomAwake()
	{
		Initialize();

		if(!success && !useFallback)
			quit = true;
	}

	static void Initialize() {
		if(initialized)
			return;

		// The flag is set before the lookup, so a failed lookup is never retried.
		initialized = true;

		try {
			unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

			if(unityPlayer == null)
				return;

			currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

			if(currentActivity == null)
				return;

			vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");

			if(vibrator == null)
				return;
		} catch(System.Exception e) {
			Debug.Log("Could not load Android vibrator: " + e);
			return;
		}

		success = true;

	}

	void Update()
	{
		if(quit)
			return;

		for(int i = 0; i < vibrationJobs.Count; i++) {
			if(vibrationJobs[i].time <= Time.time) {
				Vibrate(vibrationJobs[i]);
				// Decrementing i keeps the element that shifts into slot i from being skipped.
				vibrationJobs.RemoveAt(i--);
			}
		}
	}

	static void Vibrate(VibrationJob job) {
		// Subclasses are checked first, and a plain VibrationJob means a default vibration.
		if(job is LengthyVibrationJob)
			Vibrate((job as LengthyVibrationJob).ms);
		else if(job is PatternedVibrationJob) {
			var p = job as PatternedVibrationJob;
			Vibrate(p.pattern, p.repeat);
		} else
			Vibrate();
	}

	public static void Vibrate()
	{
		Initialize();

		if(isAndroid() && success) {
			vibrator.Call("vibrate");
		} else
		if(instance == null || instance.useFallback) {
			Handheld.Vibrate();
		}
	}

	public static void DelayedVibrate(float delay)
	{
		if(quit)
			return;

		// Needs an instance from Awake or Get. A delay of 0.5 at Time.time 10 fires on the first
		// Update at or after 10.5.
		instance.vibrationJobs.Add(new VibrationJob() { time = Time.time + delay });
	}

	public static void DelayedVibrate(float delay, long milliseconds)
	{
		if(quit)
			return;

		instance.vibrationJobs.Add(new LengthyVibrationJob() { ms = milliseconds, time = Time.time + delay});
}

	/// <summary>
	/// With the default repeat of -1, Android plays the pattern once instead of looping.
	/// </summary>
	public static void DelayedVibrate(float delay, long[] pattern, int repeat = -1)
	{
		if(quit)
			return;

		instance.vibrationJobs.Add(new PatternedVibrationJob() { pattern = pattern, repeat = repeat, time = Time.time + delay});
	}

	public static void Vibrate(long milliseconds)
	{
		Initialize();

		if(isAndroid() && success) {
			vibrator.Call("vibrate", milliseconds);
		} else
		if(instance == null || instance.useFallback) {
			Handheld.Vibrate();
		}            
	}

	public static void Vibrate(long[] pattern, int repeat = -1)
	{
		Initialize();

		if(isAndroid() && success) {
			vibrator.Call("vibrate", pattern, repeat);
		} else
		if(instance == null || instance.useFallback) {
			Handheld.Vibrate();
		}  
	}

	public static bool HasVibrator()
	{
		return isAndroid();
	}

	public static void Cancel()
	{
		Initialize();

		if(isAndroid() && success) {
			vibrator.Call("cancel");
		}
	}

	/// <summary>
	/// Returns true unconditionally, so success alone decides the Android path and HasVibrator
	/// always reports true.
	/// </summary>
	private static bool isAndroid()
	{
		return true;
	}
}
