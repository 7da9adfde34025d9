/*
 * Marks a clone that Pool handed out, remembering the prefab it was cloned from so that Pool.put
 * can keep it for that prefab.
 */
using UnityEngine;

public class PoolableObject : MonoBehaviour {
    [ReadOnly]
    public GameObject prefab;
}
