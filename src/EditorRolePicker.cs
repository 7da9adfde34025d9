/*
 * Holds an optional role picked in the editor and maps the client, controller and main screen
 * roles to their scene names.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorRolePicker : MonoBehaviour {
	public GameRole? role;

	public Dictionary<GameRole, string> roleScenes = new Dictionary<GameRole, string> () {
		{ GameRole.CLIENT, "client" },
		{ GameRole.CONTROLLER, "controller" },
		{ GameRole.MAIN_SCREEN, "main_screen" }
	};
}
