/*
 * Keeps a Text component showing the chat log. Each new ChatManager message is appended as one
 * line, and a history update clears the text and rewrites every stored message in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ChatShower : MonoBehaviour
{
    Text text;

	void Start()
    {
        text = GetComponent<Text>();
        // Cleared before the listeners are added, so text already set in the scene never ends up
        // in front of the log.
        text.text = string.Empty;

        ChatManager cm = SingletonBehaviour<ChatManager>.Get();

        cm.OnChatMessage.AddListener(delegate (ChatMessage chatMessage)
        {
            this.PrintChatMessage(chatMessage);
        });

        cm.OnUpdatedChatHistory.AddListener(delegate ()
        {
            this.PrintChatHistory();
        });
    }

    protected void PrintChatHistory()
    {
        text.text = string.Empty;

        IEnumerable<ChatMessage> chatMessages = SingletonBehaviour<ChatManager>.Get().ChatHistory;
        foreach (ChatMessage chatMessage in chatMessages)
        {
            this.PrintChatMessage(chatMessage);
        }
    }

    protected void PrintChatMessage(ChatMessage chatMessage)
    {
        text.text += this.ChatMessageToString(chatMessage) + "\r\n";
    }

    protected string ChatMessageToString(ChatMessage chatMessage)
    {
        // Every sender other than FATHER, NOTIFICATION included, is labelled Cornelis.
        return (chatMessage.Sender == ChatMessage.SenderType.FATHER ? "Vader" : "Cornelis") + ": " + chatMessage.Message;
    }
}
