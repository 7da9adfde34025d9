/*
 * Switches the house screen between default objects and hint objects. A chat message flagged for
 * the main screen shows its text and swaps to the hint objects. After hintDisplayTime seconds the
 * screen swaps back, and each swap triggers the Flash singleton. Escape room start, reset and
 * pause all cancel any pending swap-back and restore the default screen at once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HouseScreen : SingletonBehaviour<HouseScreen>, IEscapeRoomCore
{
	public List<GameObject> defaultScreenObjects;
	public List<GameObject> hintScreenObjects;
	public Text hintField;

	public float hintDisplayTime = 2;

	[Buttons("Debug Hint", "DebugHint")]
	public Nothing debug;

	protected override void OnDestroying()
	{
	}

	protected override void OnEnabling()
	{
	}

	protected override void OnInitialize()
	{
	}

	#region debug
	public void DebugHint()
	{
		OnChatMessageReceived(new ChatMessage(
			ChatMessage.SenderType.FATHER, 
			//Change the text below to the text you want to test.
			"Hallo Cornelis. Dit is je vader. Je kan mij hier om advies vragen als je er niet uit komt. Let op: het kost je wel 2 minuten van je tijd.",
			"6262",
			true
			));
	}
	#endregion

	public void OnChatMessageReceived (ChatMessage message)
	{
		// Messages without the main-screen flag leave the screen unchanged.
		if (message.MainScreenMessage)
		{
			DisplayHint (message.Message);
		}
	}

	private void DisplayHint(string message)
	{
		foreach (GameObject gameObj in defaultScreenObjects)
		{
			gameObj.SetActive (false);
		}
		foreach (GameObject gameObj in hintScreenObjects)
		{
			gameObj.SetActive (true);
		}
		SingletonBehaviour<Flash>.Get().FlashNow ();
		hintField.text = message;

        // The unnamed CancelInvoke clears every pending Invoke on this behaviour. A second hint
        // within the display time therefore restarts the full timer instead of being cut short by
        // the first one.
        CancelInvoke();
        Invoke("ActivateDefaultScreen", hintDisplayTime);
	}

	private void ActivateDefaultScreen ()
	{
		// Drops any queued call of itself, so a direct call from ResetScreen is not followed by a
		// later duplicate swap and flash.
		CancelInvoke("ActivateDefaultScreen");
		foreach (GameObject gameObj in defaultScreenObjects)
		{
			gameObj.SetActive (true);
		}
		foreach (GameObject gameObj in hintScreenObjects)
		{
			gameObj.SetActive (false);
		}
		SingletonBehaviour<Flash>.Get().FlashNow ();
	}

	private void ResetScreen()
	{
		CancelInvoke();
		ActivateDefaultScreen();
	}

	public void OnEscapeRoomCompleted()
	{
	}

	public void OnEscapeRoomFailed()
	{
	}

	public void OnEscapeRoomStart()
	{
		ResetScreen();
	}

	public void OnEscapeRoomReset()
	{
		ResetScreen();
	}

	public void OnEscapeRoomPause()
	{
		ResetScreen();
	}
}
