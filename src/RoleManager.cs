/*
 * Holds the GameRole that the network manager and discovery read in Start.
 */
using UnityEngine;

public class RoleManager : SingletonBehaviour<RoleManager> {

	public GameRole role;

	protected override void OnDestroying() {}
	protected override void OnEnabling() {}
	protected override void OnInitialize() {}
}
