/*
 * An empty component with no fields or behaviour of its own.
 */
using EasyAR;
using UnityEngine;

public class ARDebug : MonoBehaviour {
}
