/*
 * Sets the label text of a hint entry and exposes a StringEvent for click listeners.
 */
using UnityEngine;
using UnityEngine.UI;


public class HintItemController : MonoBehaviour {

    public Text labelText;
    public StringEvent hintClicked = new StringEvent();
    
    public void SetLabel(string label){
        labelText.text = label;
    }
    // metodo invocado al seleccionar un hint
    public void OnHintClicked()
    {
        hintClicked.Invoke(labelText.text);
    }

}
