/*
 * On a hit over a selected UI object, moves the bullet there under that object and triggers its
 * pop. It then schedules the button's action after actionDelay, and the bullet's return under this
 * manager after one second.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BulletManager : SingletonBehaviour<BulletManager> {

	public EventSystem eventSystem;
	public Transform bullet;
	public float actionDelay;

	ButtonAction actionTodo;

	protected override void OnDestroying() {}
	protected override void OnEnabling() {}
	protected override void OnInitialize() {}

	public void OnButtonHit() {
		if (eventSystem.currentSelectedGameObject == null) return;

		// Drops pending calls from an earlier hit, so a quick second hit cancels the earlier
		// action and restarts the reset timer.
		CancelInvoke();
		
		bullet.gameObject.SetActive(false);
		bullet.SetParent(eventSystem.currentSelectedGameObject.transform, true);
		// Converts the mouse position to world space and flattens it onto z = 0.
		bullet.position = Camera.main.ScreenToWorldPoint(Input.mousePosition).setz(0);

		bullet.gameObject.SetActive(true);
		bullet.SendMessage("Pop");

		ActionButton actionButton = eventSystem.currentSelectedGameObject.GetComponent<ActionButton>();
		if (actionButton != null) {
			actionTodo = actionButton.actionOnClick;
			Invoke("PerformAction", actionDelay);
		}

		Invoke("ResetBullet", 1);
	}

	void PerformAction() {
		ScannerManager.Get().OnButtonPress(actionTodo);
	}

	void ResetBullet() {
		bullet.SetParent(this.transform, true);
	}
}
