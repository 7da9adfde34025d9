/*
 * Input helpers. IsFunctionKey is true while Control (or Command on a Mac) is held, the modifier
 * of the debug shortcuts.
 */
using UnityEngine;

public static class InputUtils {
    public static bool IsFunctionKey() {
        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)
            || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
    }
}
