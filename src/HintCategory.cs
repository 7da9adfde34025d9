/*
 * Serializable pair of a category name and its list of hint strings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HintCategory {
    public string categoryName;
    public List<string> hints;
}
