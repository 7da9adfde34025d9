/*
 * Logs to the console each time this object is enabled or disabled.
 */
using UnityEngine;

public class GameObjectStatusLogger : MonoBehaviour {

	void OnEnable()
	{
		Debug.Log(gameObject.name + " was enabled");
	}

	void OnDisable()
	{
		Debug.Log(gameObject.name + " was disabled");
	}
}
