/*
 * Holds the current hint; SetHint stores the text, then raises HintChanged with empty arguments
 * for any subscriber.
 */
using System;
using UnityEngine;

public class HintManager : SingletonBehaviour<HintManager> {

	public string hint;

	public event EventHandler HintChanged;

	public void SetHint(string text) {
		hint = text;
		if (HintChanged != null) {
			HintChanged(this, EventArgs.Empty);
		}
	}

	protected override void OnDestroying() {}
	protected override void OnEnabling() {}
	protected override void OnInitialize() {}
}
