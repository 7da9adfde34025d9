/// <summary>
/// Seven gesture kinds, from tap, drag and swipe through to pinch and touch.
/// </summary>
public enum GestureType
{
    TAP, DRAG,
    SWIPE, HOLD,
    SHAKE, PINCH,
    TOUCH
}
