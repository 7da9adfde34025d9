/*
 * Base for one-per-scene behaviours. Awake stores the instance and calls OnInitialize, OnEnable
 * calls OnEnabling, and OnDestroy calls OnDestroying and clears the instance if it is this one.
 * Get falls back on a scene search without storing its result.
 */
using UnityEngine;

public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

	public static T instance;

	public static T Instance {
		get {
			return Get();
		}
	}

	public static T Get() {
		if (instance != null) {
			return instance;
		}
		return FindObjectOfType<T>();
	}

	void Awake() {
		// A subclass of another type's singleton (NFCTesterManager) leaves that instance as it is.
		instance = this as T ?? instance;
		OnInitialize();
	}

	void OnEnable() {
		OnEnabling();
	}

	void OnDestroy() {
		OnDestroying();
		if (instance == this) {
			instance = null;
		}
	}

	protected abstract void OnInitialize();
	protected abstract void OnEnabling();
	protected abstract void OnDestroying();
}
