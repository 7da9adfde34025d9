/*
 * Shows a single hint string in its text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreBakedHint : MonoBehaviour
{
    public StringEvent hintSelected;
    public Text hintText;

    public void SetHint(string value)
    {
        hintText.text = value;
    }
}
