/*
 * Receives the escape room broadcasts and shows only the GameObject matching the new state, hiding
 * the others. Unassigned slots are skipped, and an object assigned to two slots is active if
 * either of them matches.
 */
using UnityEngine;

public class GameStateShower : MonoBehaviour, IEscapeRoomCore {

	public GameObject completedState;
	public GameObject failedState;
	public GameObject pausedState;
	public GameObject resetState;
	public GameObject startState;

	public void OnEscapeRoomCompleted() {
		SetState(completedState);
	}

	public void OnEscapeRoomFailed() {
		SetState(failedState);
	}

	public void OnEscapeRoomPause() {
		SetState(pausedState);
	}

	public void OnEscapeRoomReset() {
		SetState(resetState);
	}

	public void OnEscapeRoomStart() {
		SetState(startState);
	}

	void SetState(GameObject state) {
		SetState(completedState, state);
		SetState(failedState, state);
		SetState(pausedState, state);
		SetState(resetState, state);
		SetState(startState, state);
	}

	void SetState(GameObject toSet, GameObject toCompare) {
		if (toSet == null) return;
		toSet.SetActive(toSet == toCompare);
	}

}
