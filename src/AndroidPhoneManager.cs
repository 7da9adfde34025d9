/*
 * Wraps calls into the current Android activity for volume and Wi-Fi status, and returns fixed
 * fallbacks whenever no activity was obtained. OnInitialize must run before the activity is used;
 * Wi-Fi reads go through CachedVariable wrappers built in the constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidPhoneManager : SingletonBehaviour<AndroidPhoneManager> {
	private CachedVariable<bool> isWifiConnected;
	private CachedVariable<int> wifiLevel;
	AndroidJavaObject activity;
	public float maxNetworkStatusCacheAge = 1f;

	public AndroidPhoneManager() {
		// The lambdas read activity at call time, so they work once OnInitialize sets it; the age
		// given is the field's value at construction.
		isWifiConnected = new CachedVariable<bool>(maxNetworkStatusCacheAge, () => activity.Call<bool>("isWifiConnected"));
		wifiLevel = new CachedVariable<int>(maxNetworkStatusCacheAge, () => activity.Call<int>("getWifiLevel"));
	}

	protected override void OnDestroying() {
	}

	protected override void OnEnabling() {
	}

	protected override void OnInitialize() {
		var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public int GetMaxVolume() {
		if (activity == null) {
			return 100;
		}
		return activity.Call<int>("getMaxVolume");
	}

	public void TrySetHalfVolume() {
		// Integer division, e.g. a maximum of 15 gives 7.
		TrySetVolume(GetMaxVolume() / 2);
	}

	public void TrySetMaxVolume() {
		TrySetVolume(GetMaxVolume());
	}

	public void TrySetVolume(int volume) {
		if (activity == null) {
			return;
		}
		activity.Call("trySetVolume", volume);
	}

	public int GetWifiLevel() {
		if (activity == null) {
			return 3;
		}
		return wifiLevel.Get();
	}

	public bool IsWifiConnected() {
		if (activity == null) {
			return true;
		}
		return isWifiConnected.Get();
	}
}
