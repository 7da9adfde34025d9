/*
 * Colors a Text or SpriteRenderer on a bound GameObject from a gradient. Setup stores the object
 * and names the entry after its property, and Apply maps a time through the curve and then the
 * gradient.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ColorTransition
{
    [HideInInspector]
    public string name;
    [HideInInspector]
    public GameObject gameObject;
    public Property property;
    public Gradient gradient;
    public AnimationCurve curve;

    public enum Property
    {
        Text_Color,
        Sprite_Color,
    }

    public void Apply(float time)
    {
        // The curve output may leave 0..1, so it is clamped before sampling. For example, 1.3
        // gives the gradient's end color, and a missing component makes the call do nothing.
        time = curve.Evaluate(time);
        Color c = gradient.Evaluate(Mathf.Clamp01(time));

        switch (property)
        {
            case Property.Sprite_Color:
                SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
                if (sr != null)
                    sr.color = c;
                break;
            case Property.Text_Color:
                Text t = gameObject.GetComponent<Text>();
                if (t != null)
                    t.color = c;
                break;
        }
    }

    public void Setup(GameObject go)
    {
        name = property.ToString();
        gameObject = go;
    }
}
