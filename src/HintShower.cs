/*
 * Shows the prefix plus the current hint in this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class HintShower : MonoBehaviour
{
    public string prefix;

    private Text text;

    void Awake()
    {
        text = GetComponent<Text>();
    }

    void Start()
    {
        // The label keeps its initial text until the first hint change.
        HintManager.Instance.HintChanged += (s, e) => text.text = prefix + HintManager.Instance.hint;
    }
}
