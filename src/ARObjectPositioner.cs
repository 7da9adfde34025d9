/*
 * Places, orients and scales a target object from constraint objects, showing it only while enough
 * of them are active. Bake shuffles the constraints and has each one update its distances to the
 * target given the others. Each frame Update gathers the active indices, and PlaceObject averages
 * their estimated placements in a pooled estimator.
 */
using System.Collections.Generic;
using UnityEngine;

public class ARObjectPositioner : MonoBehaviour {
	[Header ("Settings")]
	public Transform objectToPosition;
	[Buttons ("Bake", "Bake")]
	public Nothing bake;
	public List<PositionerConstraint> constraints = new List<PositionerConstraint> ();
	List<int> activeConstraints = new List<int> ();

	public void Bake () {
		constraints.Shuffle ();
		foreach (var constraint in constraints) {
			constraint.UpdateConstrainDistances (objectToPosition, constraints);
		}
	}

	void Update () {
		activeConstraints.Clear ();
		for (int i = 0; i < constraints.Count; i++) {
			if (constraints[i].gameObject.activeInHierarchy) {
				activeConstraints.Add (i);
			}
		}

		// Fewer than three active constraints always hide the object; otherwise at least one of
		// them must report a basis among the active set.
		if (activeConstraints.Count < 3) {
			HideObject ();
		} else {
			foreach (var i in activeConstraints) {
				if (constraints[i].HasBasis (constraints, activeConstraints)) {
					PlaceObject ();
					return;
				}
			}

			HideObject ();
		}
	}

	public void HideObject () {
		objectToPosition.gameObject.SetActive (false);
	}

	public void PlaceObject () {
		objectToPosition.gameObject.SetActive (true);
		var averageEstimator = ObjectPool<PositioningEstimators>.Get ();
		averageEstimator.Clear ();

		int max = 10;
		foreach (var i in activeConstraints) {
			// The test reads max before decrementing, so at most eleven active constraints
			// contribute: values 10 down to 0 pass, and -1 breaks.
			if (max-- < 0)
				break;
			
			var estimate = constraints[i].CalculateEstimatedPositioning (constraints, activeConstraints);
			averageEstimator.Add (estimate);
			ObjectPool<PositioningEstimators>.Put (estimate);
		}
		averageEstimator.ApplyAveraging ();

		objectToPosition.position = averageEstimator.center;
		// Looking at a point one forward vector ahead makes the object face along the averaged
		// forward direction, with the averaged up.
		objectToPosition.LookAt (averageEstimator.forward + objectToPosition.position, averageEstimator.up);
		objectToPosition.localScale = V3.one * averageEstimator.scaling;
		ObjectPool<PositioningEstimators>.Put (averageEstimator);
	}
}
