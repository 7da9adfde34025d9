/*
 * Wraps calls into the current Android activity for volume and Wi-Fi status, and returns fixed
 * fallbacks whenever no activity was obtained. OnInitialize must run before the activity is used;
 * Wi-Fi reads go through CachedVariable wrappers built there, with the serialized cache age.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidPhoneManager : SingletonBehaviour<AndroidPhoneManager> {
	private CachedVariable<bool> isWifiConnected;
	private CachedVariable<int> wifiLevel;
	AndroidJavaObject activity;
	public float maxNetworkStatusCacheAge = 1f;

	protected override void OnDestroying() {
	}

	protected override void OnEnabling() {
	}

	protected override void OnInitialize() {
		// Built here rather than in a constructor, so that the serialized cache age is the one used.
		isWifiConnected = new CachedVariable<bool>(maxNetworkStatusCacheAge, () => activity.Call<bool>("isWifiConnected"));
		wifiLevel = new CachedVariable<int>(maxNetworkStatusCacheAge, () => activity.Call<int>("getWifiLevel"));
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
