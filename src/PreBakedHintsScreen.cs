/*
 * Builds the hint list once at start from a multi-line text field, creating one prefab instance
 * per line.
 */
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
        buildPreBakedHintsContent();
    }

    private void buildPreBakedHintsContent()
    {
        foreach (var line in preBakedHints.Split('\n'))
        {
            // Lines are trimmed, so blank or whitespace-only lines create no entry.
            var hint = line.Trim();
            if (hint.Length > 0)
            {
                Instantiate(preBakedHintPrefab, prebakedHintsContent).GetComponent<PreBakedHint>().SetHint(hint);
            }
        }
    }
}
