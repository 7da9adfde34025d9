/*
 * Accumulates sums of center, forward, up and scaling with a count of contributing pairs; Add
 * merges totals and ApplyAveraging turns them into means.
 */
using UnityEngine;

public class PositioningEstimators {

	public Vector3 center;
	public Vector3 forward;
	public Vector3 up;

	public float scaling;
	public int count;

	public PositioningEstimators() {
	}

	public void Clear() {
		center = Vector3.zero;
		forward = Vector3.zero;
		up = Vector3.zero;
		scaling = 0;
		count = 0;
	}

	public bool IsDirty() {
		return count != 0;
	}

	public void Add(PositioningEstimators estimators) {
		center += estimators.center;
		forward += estimators.forward;
		up += estimators.up;
		scaling += estimators.scaling;
		count += estimators.count;
	}

	/// <summary>
	/// Setting count to 1 keeps IsDirty true and makes a second call change nothing.
	/// </summary>
	public void ApplyAveraging() {
		if (count == 0) return;
		center /= count;
		forward /= count;
		up /= count;
		scaling /= count;
		count = 1;
	}

}
