/*
 * Counts down a lifetime drawn between minLifetime and maxLifetime and destroys its GameObject
 * once the count drops below zero.
 */
using UnityEngine;

/// <summary>
/// Used by the dump to destroy an object after a lifetime picked within a random range.
/// </summary>
public class DumpTimer : MonoBehaviour {
	public float minLifetime = 10;
	public float maxLifetime = 20;

	private float myLifetime;

	public void SetLifetime(float lt) {
		minLifetime = lt;
		maxLifetime = lt;
	}

	public void SetLifetime(float min, float max) {
		minLifetime = min;
		maxLifetime = max;
	}

	/// <summary>
	/// Start runs after the SetLifetime call that follows AddComponent, so that range is the one
	/// drawn from; equal bounds give exactly that value.
	/// </summary>
	void Start() {
		myLifetime = Random.Range(minLifetime, maxLifetime);
	}

	void Update() {
		myLifetime -= Time.deltaTime;
		if(myLifetime < 0) {
			Destroy(gameObject);
		}
	}
}
