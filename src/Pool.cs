/*
 * Keeps deactivated clones of prefabs for reuse. get hands out an inactive clone of the prefab, or a
 * new one, activated; put deactivates a clone and keeps it for its prefab, which its PoolableObject
 * remembers.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Pool {
    static Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();

    public static GameObject get(GameObject prefab) {
        Stack<GameObject> pool;
        if (pools.TryGetValue(prefab, out pool)) {
            while (pool.Count > 0) {
                // Destroyed clones equal null and reactivated ones are in use: both are dropped.
                var pooled = pool.Pop();
                if (pooled != null && !pooled.activeSelf) {
                    pooled.SetActive(true);
                    return pooled;
                }
            }
        }

        var clone = Object.Instantiate(prefab);
        var poolable = clone.GetComponent<PoolableObject>();
        if (poolable == null) poolable = clone.AddComponent<PoolableObject>();
        poolable.prefab = prefab;
        clone.SetActive(true);
        return clone;
    }

    public static void put(GameObject go) {
        go.SetActive(false);
        var poolable = go.GetComponent<PoolableObject>();
        if (poolable != null && poolable.prefab != null)
            pools.GetOrSet(poolable.prefab, () => new Stack<GameObject>()).Push(go);
    }

    public static void put(Component component) {
        put(component.gameObject);
    }
}
