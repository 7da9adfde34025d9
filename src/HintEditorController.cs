/*
 * Passes the editor text to HintManager as the current hint, then clears the text field.
 */
using UnityEngine;
using UnityEngine.UI;


public class HintEditorController : MonoBehaviour {

    public Text hintEditorText;
    
    public void sendHint()
    {
        HintManager.Instance.SetHint(hintEditorText.text);
        hintEditorText.text = string.Empty;
    }

}
