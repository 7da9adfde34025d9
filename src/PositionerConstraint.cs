/*
 * Estimates where a tracked object should sit from the current positions of other constraint
 * points. UpdateConstrainDistances records, for every pair of other constraints, the object's
 * offset and forward direction as coefficients along the two vectors from this constraint to the
 * pair, plus those vectors' lengths. CalculateEstimatedPositioning later rebuilds offset,
 * direction and scale from the pairs' current positions and sums them into a pooled
 * PositioningEstimators. Both must get constraint lists in the same order, since the table is
 * indexed by list position.
 */
using System.Collections.Generic;
using UnityEngine;

public class PositionerConstraint : MonoBehaviour {

	[System.Serializable]
	public class TriangleListWrapper {

		public List<Triangle> list = new List<Triangle>();

		public void Add(Triangle toAdd) {
			list.Add(toAdd);
		}

		public Triangle this[int i] {
			get { return list[i]; }
		}

	}

	[System.Serializable]
	public class Triangle {
		public bool valid;
		public bool invertForward;
		public float lengthV2;
		public float lengthV3;
		public float centerV2;
		public float centerV3;
		public float upV2;
		public float upV3;
	}

	public Transform objectToPosition;

	[SerializeField]
	public List<TriangleListWrapper> triangles = new List<TriangleListWrapper>();

	public Vector3 expectedForwardDirection = Vector3.down;

	/// <summary>
	/// Rows and columns follow the order of constraints; slots for pairs that involve this
	/// constraint or repeat one constraint stay null.
	/// </summary>
	public void UpdateConstrainDistances(Transform objectToPosition, List<PositionerConstraint> constraints) {
		this.objectToPosition = objectToPosition;
		this.expectedForwardDirection = objectToPosition.TransformDirection(V3.down).normalized;
		triangles.Clear();
		foreach (PositionerConstraint constraint in constraints) {
			TriangleListWrapper newRow = new TriangleListWrapper();
			triangles.Add(newRow);
			foreach (PositionerConstraint constraint2 in constraints) {
				if ((constraint == this) || (constraint2 == this) || (constraint2 == constraint)) {
					newRow.Add(null);
					continue;
				}
				newRow.Add(this.MakeTriangle(constraint, constraint2));
			}
		}
	}

	/// <summary>
	/// Solves offset = a*c1 + b*c2 within the triangle's plane by ratios of triple products; e.g.
	/// c1 (1,0,0), c2 (0,1,0) and offset (2,3,5) give 2 and 3, and the 5 along the normal is
	/// dropped.
	/// </summary>
	Triangle MakeTriangle(PositionerConstraint c1, PositionerConstraint c2) {
		Vector3 objectToPuzzle = this.objectToPosition.transform.position-this.transform.position;
		Vector3 puzzleToC1 = c1.transform.position-this.transform.position;
		Vector3 puzzleToC2 = c2.transform.position-this.transform.position;
		Vector3 n = Vector3.Cross(puzzleToC1, puzzleToC2).normalized;
		float lengthC1 = puzzleToC1.magnitude;
		float lengthC2 = puzzleToC2.magnitude;
		// A normalized cross product is a unit vector or zero, so this rejects pairs lying along
		// one line.
		if ((n.sqrMagnitude.abs() > 0.001f) && (lengthC1 > 0) && (lengthC2 > 0) ) {
			Vector3 objectToForward = this.objectToPosition.TransformDirection(V3.forward);
			// invertForward records whether the normal opposes the object's local down at
			// recording time, so later normals can be flipped to match.
			return new Triangle() {
				valid = true,
				centerV2 = Vector3.Dot(n, Vector3.Cross(puzzleToC2, objectToPuzzle))/Vector3.Dot(n, Vector3.Cross(puzzleToC2, puzzleToC1)),
				centerV3 = Vector3.Dot(n, Vector3.Cross(puzzleToC1, objectToPuzzle))/Vector3.Dot(n, Vector3.Cross(puzzleToC1, puzzleToC2)),
				upV2 = Vector3.Dot(n, Vector3.Cross(puzzleToC2, objectToForward))/Vector3.Dot(n, Vector3.Cross(puzzleToC2, puzzleToC1)),
				upV3 = Vector3.Dot(n, Vector3.Cross(puzzleToC1, objectToForward))/Vector3.Dot(n, Vector3.Cross(puzzleToC1, puzzleToC2)),
				lengthV2 = lengthC1,
				lengthV3 = lengthC2,
				invertForward = Vector3.Dot(n, expectedForwardDirection) < 0
			};
		}
		return null;
	}

	/// <summary>
	/// True as soon as any active pair has a valid triangle to estimate from.
	/// </summary>
	public bool HasBasis(List<PositionerConstraint> constraints, List<int> activeConstraints) {
		foreach (int i in activeConstraints) {

			if (constraints[i] == this) continue;

			foreach (int j in activeConstraints) {
				if ((triangles[i] != null) && (triangles[i][j] != null) && triangles[i][j].valid) {
					return true;
				}
			}

		}
		return false;
	}

	public PositioningEstimators CalculateEstimatedPositioning(List<PositionerConstraint> constraints, List<int> activeConstraints) {
		var estimators = ObjectPool<PositioningEstimators>.Get();
		// Pooled instances keep old sums, so they are cleared before accumulating.
		estimators.Clear();
		foreach (int i in activeConstraints) {

			if (constraints[i] == this) continue;

			foreach (int j in activeConstraints) {

				if ((triangles[i] != null) && (triangles[i][j] != null) && triangles[i][j].valid) {
					
					Triangle triangle = triangles[i][j];
					Vector3 c1 = constraints[i].transform.position-this.transform.position;
					Vector3 c2 = constraints[j].transform.position-this.transform.position;
					Vector3 normalized = Vector3.Cross(c1, c2).normalized;

					estimators.center += (c1*triangle.centerV2 + c2*triangle.centerV3 + this.transform.position);
					estimators.up += (c1*triangle.upV2 + c2*triangle.upV3);
					estimators.forward += (triangle.invertForward ? -1 : 1) * normalized;

					// Scale is the mean ratio of current to recorded lengths; both sides at twice
					// their recorded length add 2.
					estimators.scaling += ((c1.magnitude/triangle.lengthV2 + c2.magnitude/triangle.lengthV3)*0.5f);
					estimators.count ++;
					
				}
			}

		}

		return estimators;
	}

}
