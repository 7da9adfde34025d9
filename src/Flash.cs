/*
 * Fades an image's alpha between minAlpha and maxAlpha along alphaCurve: time runs from 1 down to
 * 0 over duration seconds, and the curve is sampled at 1 - time.
 */
using UnityEngine;
using UnityEngine.UI;

public class Flash : SingletonBehaviour<Flash> {

	public Image image;
	
	public float minAlpha;
	public float maxAlpha;
	public AnimationCurve alphaCurve;
	public float duration;
	[Buttons("Flash", "FlashNow")]
	public Nothing debug;
	
	/// <summary>
	/// Starting at 1 means the curve also plays once right after startup.
	/// </summary>
	float time = 1;

	protected override void OnDestroying() {}
	protected override void OnEnabling() {}
	protected override void OnInitialize() {
		image.color = image.color.seta(minAlpha);
	}

	public void FlashNow() {
		time = 1;
		image.color = image.color.seta(minAlpha + (maxAlpha-minAlpha)*alphaCurve.Evaluate(Mathf.Clamp01(1-time)));
	}

	void Update() {
		if (time < 0) return;
		// The tiny term keeps a zero duration from dividing by zero; time then passes 0 in one
		// frame, showing the curve's end value.
		time -= Time.deltaTime/(duration+0.000001f);
		image.color = image.color.seta(minAlpha + (maxAlpha-minAlpha)*alphaCurve.Evaluate(Mathf.Clamp01(1-time)));
	}

}
