/*
 * Controls the chat and popup panels of the scanner screen and routes button actions to them. Each
 * panel opens or closes by broadcasting Pop or Unpop to its listed objects. After any toggle, a
 * one-second cooldown counted down in Update blocks further show and hide calls. AskAdvice opens
 * the shared Popup with an input field, and its send button forwards the typed text to ChatManager
 * as a player message.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScannerManager : SingletonBehaviour<ScannerManager> 
{
	[Header("Chat Screen")]
	public List<GameObject> chatScreenObjects;
	/// <summary>
	/// Tracks the panel state for ToggleChat; ShowChat and HideChat return early when it already
	/// matches the request.
	/// </summary>
	public bool chatOpened = false;
	private float chatToggleDelay = 0;

	[Header("Popup Screen")]
	public List<GameObject> popupScreenObjects;
	public bool popupOpened = false;
	private float popupToggleDelay = 0;

	protected override void OnDestroying()
	{
	}

	protected override void OnEnabling()
	{
	}

	protected override void OnInitialize()
	{
	}

	/// <summary>
	/// Both button actions are attached after ShowPopup sets its defaults, so the left cancel
	/// button closes the dialog without doing anything else.
	/// </summary>
	public void AskAdvice()
	{
		// Open the question field: Niet alleen zo laten staan maar aanleiding geven tot defensief onderzoeken/ alternatieven.
		// Generate a pop-up window asking the question.
		SingletonBehaviour<Popup>.Get()
			.ShowPopup("Vraag advies", "Als je er niet uit komt kun je een vraag stellen aan vader. Let wel op, een hint kost wel 1 minuut van je tijd. Denk goed na over de vraag.")
			.SetDoubleButtoned()
				.SetMainButton("Verzenden", SendAdvice, Popup.ButtonStyle.POSITIVE)
				.SetExtraButton("Annuleer", null, Popup.ButtonStyle.NEGATIVE)
			.ShowInputField();
	}

	/// <summary>
	/// Reads without clearing, sends, and only then clears the field.
	/// </summary>
	private void SendAdvice()
	{
		string input = SingletonBehaviour<Popup>.Get().GetInput(false);
		OnAskAdvice(input);
		SingletonBehaviour<Popup>.Get().ClearInput();
	}

	/// <summary>
	/// Actions not listed in the switch are ignored.
	/// </summary>
	public void OnButtonPress(ButtonAction action)
	{
		switch (action)
		{
		case ButtonAction.ToggleChat:
			ToggleChat();
			break;
		case ButtonAction.AskAdvice:
			AskAdvice();
			break;
		case ButtonAction.PopupButtonLeft:
			SingletonBehaviour<Popup>.Get().ButtonPressLeft();
			break;
		case ButtonAction.PopupButtonRight:
			SingletonBehaviour<Popup>.Get().ButtonPressRight();
			break;
		}
	}

	public void ToggleChat()
	{
		if(chatOpened)
		{
			HideChat();
		}
		else
		{
			ShowChat();
		}
	}

	public void ShowChat()
	{
		// Calls during the cooldown are dropped, not queued: toggling twice within one second
		// leaves the chat in the state set by the first toggle.
		if (chatToggleDelay > 0)
		{
			return;
		}

		if(chatOpened)
		{
			return;
		}

		// The cooldown is in seconds, because Update subtracts Time.deltaTime from it.
		chatToggleDelay = 1;
		chatOpened = true;
		foreach(GameObject gameObj in chatScreenObjects)
		{
			gameObj.BroadcastMessage("Pop", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void HideChat()
	{
		if (chatToggleDelay > 0)
		{
			return;
		}

		if(!chatOpened)
		{
			return;
		}
		chatToggleDelay = 1;
		chatOpened = false;
		foreach(GameObject gameObj in chatScreenObjects)
		{
			gameObj.BroadcastMessage("Unpop", SendMessageOptions.DontRequireReceiver);
		}
	}

	public bool IsChatOpened()
	{
		return chatOpened;
	}

	public void OnAskAdvice(string question)
	{
		SingletonBehaviour<ChatManager>.Get()
			.SendChatMessage(question, ChatMessage.SenderType.PLAYER, false);
	}

	public void TogglePopup()
	{
		if(popupOpened)
		{
			HidePopup();
		}
		else
		{
			ShowPopup();
		}
	}

	public void ShowPopup()
	{
		if (popupToggleDelay > 0)
		{
			return;
		}

		if(popupOpened)
		{
			return;
		}
		
		popupToggleDelay = 1;
		popupOpened = true;
		foreach(GameObject gameObj in popupScreenObjects)
		{
			gameObj.BroadcastMessage("Pop", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void HidePopup()
	{
		if (popupToggleDelay > 0)
		{
			return;
		}

		if(!popupOpened)
		{
			return;
		}

		popupToggleDelay = 1;
		popupOpened = false;
		foreach(GameObject gameObj in popupScreenObjects)
		{
			gameObj.BroadcastMessage("Unpop", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Update()
	{
		// Both counters keep falling below zero while idle. Only their sign is checked, and
		// setting one to 1 restarts that panel's cooldown.
		chatToggleDelay -= Time.deltaTime;
		popupToggleDelay -= Time.deltaTime;

		// Keyboard shortcuts: while InputUtils.IsFunctionKey reports true, releasing P toggles the
		// popup panel and releasing C toggles the chat.
		if (InputUtils.IsFunctionKey())
		{
			if (Input.GetKeyUp(KeyCode.P))
			{
				TogglePopup();
			}
			if (Input.GetKeyUp(KeyCode.C))
			{
				ToggleChat();
			}
		}

	}

}
