/*
 * Animates a pooled flash on a SpriteRenderer or a UI Image, whichever is assigned. Over duration
 * seconds it fades alpha and moves scale from fromScale toward toScale along two curves, then
 * returns itself to Pool. Initialize sets the color and the base scale, which is the size field
 * times the size argument, with scalar applied to get the end scale. OnEnable restarts the clock
 * each time the object is reused.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashScript : MonoBehaviour 
{
	public SpriteRenderer spriteRenderer;
	public Image image;
	
	public AnimationCurve alphaEasing;
	public AnimationCurve sizeEasing;
	
	public float duration = 0.4f;
	
	public float size = 6;
	
	public float scalar = 2;
	
	public Color color;
	
	 Vector3 fromScale = Vector3.one;
	 Vector3 toScale = Vector3.one * 2;
	
	float time;
	
	void SetColor(Color c) {
		if(spriteRenderer != null)
			spriteRenderer.color = c;
		else
			image.color = c;
	}
	
	public void Initialize(Color color, float size)
	{
		transform.localScale = fromScale;
		fromScale = Vector3.one * this.size * size;
		toScale = fromScale * scalar;
		this.color = color;
		SetColor(color);
	}
	
	void OnEnable()
	{
		time = 0;
	}
	
	void Update () {
		time += Time.deltaTime;
		
		time = Mathf.Clamp(time, 0f, duration);
		
		float t = Mathf.Clamp01(time / duration);
		
		float a = alphaEasing.Evaluate(t);
		
		float s = sizeEasing.Evaluate(t);

		SetColor(color.seta(a));
		
		// This is a linear blend: s = 0 gives fromScale, s = 1 gives toScale, and s = 0.5 lands
		// halfway.
		transform.localScale = toScale * s + fromScale * (1-s);
			
		// Exact equality works because time was clamped to duration above.
		if(time == duration)
		{
			Pool.put(gameObject);
		}
	}
}
