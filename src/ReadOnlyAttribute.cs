/*
 * Shows a field in the inspector without letting it be edited.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {
}
