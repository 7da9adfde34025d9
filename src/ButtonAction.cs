/// <summary>
/// Button actions: toggling chat, asking advice, and the left and right popup buttons.
/// </summary>
public enum ButtonAction
{
    ToggleChat,
    AskAdvice,
    PopupButtonLeft,
    PopupButtonRight
}
