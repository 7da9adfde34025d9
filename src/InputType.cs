/*
 * Six input kinds, from keys such as Enter and Escape to scroll.
 */
using UnityEngine;

public enum InputType
{
    ENTER, SPACE, ESC, F1, PAUSE, SCROLL
}
