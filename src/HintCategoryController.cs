/*
 * Shows the given string in the category Text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintCategoryController : MonoBehaviour {

    public Text categoryText;
    public void SetText(string text)
    {
        categoryText.text = text;
    }        

}
