/*
 * Items that expose a Vector3 position and a float size.
 */
using UnityEngine;

public interface OctreeItem
{
    Vector3 GetPosition();
    float GetSize();
}
