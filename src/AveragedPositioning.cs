/*
 * Places this object at the mean pose of its active tracked transforms each frame. It also scales
 * the object by how far it now sits from each parent's reference point, compared with the
 * distances stored by UpdateVectors. UpdateVectors must run first so vectorLenghts holds one entry
 * per transform, in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

public class AveragedPositioning : MonoBehaviour {

	public List<Transform> transforms;
	public List<float> vectorLenghts;

	List<Vector3> positions = new List<Vector3>();
	List<Vector3> forwardPoints = new List<Vector3>();
	List<Vector3> upwardPoints = new List<Vector3>();
	List<float> scaling = new List<float>();
	
	[Buttons("Update Vectors", "UpdateVectors")]
	public Nothing update;

	/// <summary>
	/// Records, per transform, the current distance from this object to the point 100 units up in
	/// that transform's parent space; Update divides later distances by these.
	/// </summary>
	public void UpdateVectors() {
		vectorLenghts = new List<float>();
		foreach (Transform transform in transforms) {
			vectorLenghts.Add((this.transform.position - transform.parent.TransformPoint(V3.up*100)).magnitude);
		}
	}

	void Update() {
		positions.Clear();
		forwardPoints.Clear();
		upwardPoints.Clear();
		scaling.Clear();
		for (int i = 0; i < transforms.Count; i++) {
			Transform transform = transforms[i];
			if (transform.gameObject.activeInHierarchy) {
				
				positions.Add(transform.position);
				// Points 1e13 units out dwarf any position, so their averages point along the mean
				// forward and up directions.
				forwardPoints.Add(transform.TransformPoint(new Vector3(0, 0, 1e13f)));
				upwardPoints.Add(transform.TransformPoint(new Vector3(0, 1e13f, 0)));

				// Zero stored lengths are skipped; e.g. a stored 50 and a current 100 give a scale
				// of 2.
				if (!vectorLenghts[i].isApproximately(0)) {
					scaling.Add((this.transform.position - transform.parent.TransformPoint(V3.up*100)).magnitude/vectorLenghts[i]);
				}
				
			}
		}
		
		// With nothing active, parks the object at a fixed far-off point.
		if (positions.Count == 0) {
			this.transform.position = new Vector3(-1000f, -1000f, -1000f);
			return;
		}

		Vector3 averagePosition = positions[0];
		Vector3 averageForwardPoint = forwardPoints[0];
		Vector3 averageUpwardPoint = upwardPoints[0];
		for (int i = 1; i < positions.Count; i++) {
			averagePosition += positions[i];
			averageForwardPoint += forwardPoints[i];
			averageUpwardPoint += upwardPoints[i];
		}
		averagePosition /= positions.Count;
		averageForwardPoint /= positions.Count;
		averageUpwardPoint /= positions.Count;

		this.transform.position = averagePosition;
		this.transform.LookAt(averageForwardPoint, averageUpwardPoint);
		this.transform.localScale = V3.one*scaling.avg();
	}

	Quaternion AverageQuaternion(Quaternion[] qArray) {
		Quaternion runningAverage = qArray[0];
		for (int i = 1; i < qArray.Length; i++) {
			float weight = 1.0f / (i + 1);
			runningAverage = Quaternion.Slerp(runningAverage, qArray[i], weight);
		}
		return runningAverage;
	}

}
