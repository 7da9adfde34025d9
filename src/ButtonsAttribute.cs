/*
 * Inspector buttons over a Nothing field: pairs of a label and the name of the method it calls.
 */
using UnityEngine;

public class ButtonsAttribute : PropertyAttribute {
    public readonly string[] labels;
    public readonly string[] methods;

    public ButtonsAttribute(params string[] labelsAndMethods) {
        labels = new string[labelsAndMethods.Length / 2];
        methods = new string[labelsAndMethods.Length / 2];
        for (int i = 0; i < labels.Length; i++) {
            labels[i] = labelsAndMethods[2 * i];
            methods[i] = labelsAndMethods[2 * i + 1];
        }
    }
}
