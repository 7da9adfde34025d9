using UnityEngine;

public class PreBakedHintsScreen : MonoBehaviour
{
    [TextArea(3,15)]
    public string preBakedHints;

    public GameObject preBakedHintPrefab;

    public RectTransform prebakedHintsContent;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void buildPreBakedHintsContent()
    {

    }
}
