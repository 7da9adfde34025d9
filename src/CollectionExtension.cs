/*
 * Helpers on lists and stacks.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CollectionExtension {
    /// <summary>The mean, or 0 for an empty list.</summary>
    public static float avg(this List<float> values) {
        if (values.Count == 0) return 0f;
        float sum = 0f;
        foreach (var v in values) sum += v;
        return sum / values.Count;
    }

    /// <summary>Fisher–Yates, in place.</summary>
    public static void Shuffle<T>(this List<T> list) {
        for (int i = list.Count - 1; i > 0; i--) {
            int j = Random.Range(0, i + 1);
            var temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>Pushes under a lock on the stack, for stacks shared between threads.</summary>
    public static void SyncPush<T>(this Stack<T> stack, T item) {
        lock (stack) {
            stack.Push(item);
        }
    }
}
