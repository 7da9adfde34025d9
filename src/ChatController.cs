/*
 * UI hooks that send the input field's text through ChatManager, either as a FATHER message or as
 * a NOTIFICATION. Each hook then clears the field; showOnScreen is passed through unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatController : MonoBehaviour
{
    public InputField chatMessageInputField;

	public void SendChatMessage(bool showOnScreen)
    {
        SingletonBehaviour<ChatManager>.Get().SendChatMessage(chatMessageInputField.text, ChatMessage.SenderType.FATHER, showOnScreen);
        chatMessageInputField.text = string.Empty;
    }

    public void SendNoticeMessage(bool showOnScreen)
    {
        SingletonBehaviour<ChatManager>.Get().SendChatMessage(chatMessageInputField.text, ChatMessage.SenderType.NOTIFICATION, showOnScreen);
        chatMessageInputField.text = string.Empty;
    }
}
