/*
 * Serializable minimum and maximum bounds with no behaviour of their own.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
class ProgressBar
{
	public float min;
	public float max;
}
