/*
 * Shows the device battery by stretching an indicator between minHeight and maxHeight and picking
 * a status sprite, reading both values through caches with a maximum age.
 */
using UnityEngine;
using UnityEngine.UI;

public class Battery : MonoBehaviour {

	[Header("Settings")]
	public RectTransform indicator;
	public Image status;
	public Sprite chargingStatus;
	public Sprite fullStatus;
	public Sprite dischargingStatus;
	public float minHeight;
	public float maxHeight;

	CachedVariable<BatteryStatus> batteryStatus;
	CachedVariable<float> batteryLevel;

	/// <summary>
	/// Built in the constructor, so the caches get the field's initial 2 seconds rather than a
	/// value set in the Inspector.
	/// </summary>
	public Battery() {
		batteryStatus = new CachedVariable<BatteryStatus>(maxBatteryStatusCacheAge, () => SystemInfo.batteryStatus);
		batteryLevel = new CachedVariable<float>(maxBatteryStatusCacheAge, () => SystemInfo.batteryLevel);
	}

	/// <summary>
	/// Starts at 200 so the first Update resizes, then every 200th frame; e.g. level 0.5 with
	/// heights 10 and 50 gives 30.
	/// </summary>
	int updates = 200;
	public float maxBatteryStatusCacheAge = 2f;
	public void Update() {
		if (updates % 200 == 0) {
			indicator.sizeDelta = indicator.sizeDelta.sety(minHeight + (maxHeight-minHeight)*batteryLevel.Get());
		}
		switch (batteryStatus.Get()) {
			case BatteryStatus.Charging:
				status.sprite = chargingStatus;
				break;

			case BatteryStatus.Full:
				status.sprite = fullStatus;
				break;

			default:
				status.sprite = dischargingStatus;
				break;

		}
		updates ++;
	}
}
