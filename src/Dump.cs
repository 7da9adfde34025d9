/*
 * Parents objects, either existing ones or fresh clones, under one shared container transform, and
 * can attach a DumpTimer so they destroy themselves later. The container is whichever Dump most
 * recently ran Awake. It is kept in a static so every static helper can reach it without a
 * reference. The me overloads only reparent, and the spawn overloads clone a prefab and place it.
 * Both families go through setLifeTime when a lifetime is given, and empty destroys everything the
 * container holds.
 */
using UnityEngine;

/// <summary>
/// This controller helps spawn and remove objects to and from the scene
/// 
/// To use automate the attachment of this class. Attach a prefab to the scene, add the class, and use the prefab as the 
/// object, the rest will be done for you. The position of the object is used as default position of the object, and 
/// centers around the position of the current dump.
/// </summary>
public class Dump : MonoBehaviour {
	/// <summary>
	/// Null until some Dump has woken; with several Dumps in a scene, the last one to run Awake
	/// becomes the container for every call.
	/// </summary>
	private static Transform sTransform { get; set; }

	void Awake() {
		sTransform = transform;
	}

	#region me methods

	/// <summary>
	/// SetParent with one argument keeps the object's world position, so it does not move on
	/// screen, unlike spawn, which overwrites the local position.
	/// </summary>
	public static void me(Transform t) {
		t.SetParent(sTransform);
	}

	public static void me(GameObject go) {
		me(go.transform);
	}

	public static void me(MonoBehaviour mb) {
		me(mb.transform);
	}

	public static void me(Transform t, float lifeTime) {
		me(t);
		setLifeTime(t.gameObject, lifeTime);
	}

	public static void me(GameObject go, float lifeTime) {
		me(go.transform, lifeTime);
	}

	public static void me(MonoBehaviour mb, float lifeTime) {
		me(mb.transform, lifeTime);
	}

	public static void me(Transform t, float minLifeTime, float maxLifeTime) {
		me(t);
		setLifeTime(t.gameObject, minLifeTime, maxLifeTime);
	}

	public static void me(GameObject go, float minLifeTime, float maxLifeTime) {
		me(go.transform, minLifeTime, maxLifeTime);
	}

	public static void me(MonoBehaviour mb, float minLifeTime, float maxLifeTime) {
		me(mb.transform, minLifeTime, maxLifeTime);
	}

	/// <summary>
	/// Each call adds a new DumpTimer, so calling twice leaves two timers on the object and the
	/// shorter countdown destroys it.
	/// </summary>
	static private void setLifeTime(GameObject go, float lifeTime) {
		go.AddComponent<DumpTimer>().SetLifetime(lifeTime);
	}

	static private void setLifeTime(GameObject go, float minLifeTime, float maxLifeTime) {
		go.AddComponent<DumpTimer>().SetLifetime(minLifeTime, maxLifeTime);
	}

	#endregion

	/// <summary>
	/// Spawns an object within a dump's position. The position, rotation, and scale of the object do not apply if the given
	/// spawn positions are relative to the parent.
	/// </summary>
	/// <returns>The spawned object.</returns>
	/// <param name="parent">The parent of the instantiation.</param>
	/// <param name="t">The object being instantiated.</param>
	/// <param name="position">Position of the object relative to the dump.</param>
	/// <param name="rotation">Roatation of the object relative to the dump.</param>
	/// <param name="scale">Scale of the object relative to the dump.</param>
	public static GameObject spawn(Transform parent, GameObject t, Vector3 position, Quaternion rotation, Vector3 scale) {
		// Every other spawn overload ends here, filling missing arguments from the prefab's own
		// transform.
		GameObject output = Object.Instantiate(t) as GameObject;
		output.transform.parent = parent;
		// Rotation is set in world space, while position and scale below are set relative to the
		// parent, so a rotated parent does not turn the clone.
		output.transform.rotation = rotation;
		output.transform.localPosition = position;
		output.transform.localScale = scale;
		return output;
	}

	public static GameObject spawn(Transform parent, GameObject t, float lifeTime) {
		// The prefab's world position is reused as a local offset from the parent: a prefab at (1,
		// 2, 0) spawned under an unrotated, unscaled dump at (10, 0, 0) ends up at world (11, 2,
		// 0).
		GameObject output = spawn(parent, t, t.transform.position, t.transform.rotation, t.transform.localScale);
		setLifeTime(output, lifeTime);
		return output;
	}

	public static GameObject spawn(Transform parent, GameObject t) {
		return spawn(parent, t, t.transform.position, t.transform.rotation, t.transform.localScale);
	}

	public static GameObject spawn(GameObject t) {
		return spawn(sTransform, t);
	}

	public static GameObject spawn(GameObject t, float lifeTime) {
		return spawn(sTransform, t, lifeTime);
	}

	public static GameObject spawn(Transform parent, GameObject t, Vector3 position, float lifeTime) {
		GameObject output = spawn(parent, t, position, t.transform.rotation, t.transform.localScale);
		setLifeTime(output, lifeTime);
		return output;
	}

	public static GameObject spawn(Transform parent, GameObject t, Vector3 position) {
		return spawn(parent, t, position, t.transform.rotation, t.transform.localScale);
	}

	public static GameObject spawn(GameObject t, Vector3 position) {
		return spawn(sTransform, t, position);
	}

	public static GameObject spawn(GameObject t, Vector3 position, float lifeTime) {
		return spawn(sTransform, t, position, lifeTime);
	}

	public static GameObject spawn(Transform parent, GameObject t, Vector3 position, Vector3 scale, float lifeTime) {
		GameObject output = spawn(parent, t, position, t.transform.rotation, scale);
		setLifeTime(output, lifeTime);
		return output;
	}

	public static GameObject spawn(Transform parent, GameObject t, Vector3 position, Vector3 scale) {
		return spawn(parent, t, position, t.transform.rotation, scale);
	}

	public static GameObject spawn(GameObject t, Vector3 position, Vector3 scale) {
		return spawn(sTransform, t, position, scale);
	}

	public static GameObject spawn(GameObject t, Vector3 position, Vector3 scale, float lifeTime) {
		return spawn(sTransform, t, position, scale, lifeTime);
	}

	public static void empty() {
		// Destroy only takes effect at the end of the frame, so childCount and the child indexes
		// stay unchanged while this loop runs and every child is reached.
		for(int i = 0; i < sTransform.childCount; i++) {
			Destroy(sTransform.GetChild(i).gameObject);
		}
	}
}
