/*
 * Drives one shared dialog with a title, description, one or two buttons and an optional input
 * field. ShowPopup fills the text, then resets to a single neutral Ok button with no action and a
 * hidden input field. It broadcasts Pop to the children and returns a builder whose chained calls
 * adjust the same dialog afterward. A button press hides the dialog, then runs the action last
 * stored for that side. GetInput and ClearInput read and empty the field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//Start with GameObject.BroadcastMessage("Pop");
//To hide instead, user GameObject.BroadcastMessage("Unpop");
public class Popup : SingletonBehaviour<Popup> 
{
	[Header("References")]
	public Text buttonLeftText;
	public Image buttonLeftImage;
    public Button buttonLeft;
	[Space(15)]
	public Text buttonRightText;
	public Image buttonRightImage;
    public Button buttonRight;
	[Space(15)]
	public Text title;
	public Text description;

	[Space(15)]
	public GameObject inputContainer;
	public InputField inputField;

	[Space(15)]
	public Sprite buttonRed;
	public Sprite buttonOrange;
	public Sprite buttonTeal;
	public Sprite buttonBlue;

	/// <summary>
	/// Each setter changes the Popup singleton directly and returns the builder. Calls chained
	/// after ShowPopup therefore alter the dialog already being shown.
	/// </summary>
	public class PopupBuilder
	{
		Popup popup;
		public PopupBuilder()
		{
			// Needs the Popup singleton at construction; Popup's own OnInitialize creates the one
			// builder it uses.
			popup = SingletonBehaviour<Popup>.Get();
		}

		public PopupBuilder SetSingleButtoned()
		{
			popup.buttonRight.gameObject.SetActive(true);
			popup.buttonLeft.gameObject.SetActive(false);
			return this;
		}
		public PopupBuilder SetDoubleButtoned()
		{
			popup.buttonRight.gameObject.SetActive(true);
			popup.buttonLeft.gameObject.SetActive(true);
			return this;
		}
		/// <summary>
		/// The extra button is the left one; ShowPopup's defaults hide it until SetDoubleButtoned
		/// is called.
		/// </summary>
		public PopupBuilder SetExtraButton(string buttonText, Action onPress, ButtonStyle buttonStyle = ButtonStyle.NEUTRAL)
		{
			popup.buttonLeftText.text = buttonText;
			popup.buttonLeftImage.sprite = popup.GetButtonStyleSprite(buttonStyle);
			popup.buttonLeftAction = onPress;
			return this;
		}
		public PopupBuilder SetMainButton(string buttonText, Action onPress, ButtonStyle buttonStyle = ButtonStyle.NEUTRAL)
		{
			popup.buttonRightText.text = buttonText;
			popup.buttonRightImage.sprite = popup.GetButtonStyleSprite(buttonStyle);
			popup.buttonRightAction = onPress;
			return this;
		}
		public PopupBuilder ShowInputField(bool clearInputField = true)
		{
			if (clearInputField)
			{
				popup.inputField.text = string.Empty;				
			}
			popup.inputContainer.SetActive(true);
			return this;
		}
		public PopupBuilder HideInputField()
		{
			popup.inputContainer.SetActive(false);
			return this;
		}
	}
	/// <summary>
	/// One builder serves every popup, so there is no per-popup state and the latest setter calls
	/// win.
	/// </summary>
	private PopupBuilder builder;
	private Action buttonLeftAction;
	private Action buttonRightAction;

	public enum ButtonStyle
	{
		NEUTRAL, 	//Orange (warning / check-in)
		POSITIVE, 	//Teal (Ja)
		NEGATIVE,	//Red (Nee)
		ACCENT		//Blue
	}

	protected override void OnDestroying()
	{
	}
	protected override void OnEnabling()
	{
	}

	protected override void OnInitialize()
	{
		builder = new PopupBuilder();
	}

	#region called from Unity Events
	public PopupBuilder ShowPopup(string title, string description)
	{
		this.title.text = title;
		this.description.text = description;
		// Defaults are applied before the builder is returned, so a caller who chains nothing gets
		// one Ok button that only closes the dialog.
		builder.SetSingleButtoned();
		builder.SetMainButton("Ok", null, ButtonStyle.NEUTRAL);
		builder.HideInputField();
		// DontRequireReceiver lets the broadcast pass without error when no child handles Pop.
		BroadcastMessage("Pop", SendMessageOptions.DontRequireReceiver);
		return builder;
	}
	public void HidePopup()
	{
		BroadcastMessage("Unpop", SendMessageOptions.DontRequireReceiver);
	}

	public void ButtonPressLeft()
	{
		// Hidden before the action runs, so that a popup the action shows stays up.
		HidePopup();
		if (buttonLeftAction != null)
		{
			buttonLeftAction();
		}
	}
	public void ButtonPressRight()
	{
		// Hidden before the action runs, so that a popup the action shows stays up.
		HidePopup();
		if (buttonRightAction != null)
		{
			buttonRightAction();
		}
	}
	#endregion

	/// <summary>
	/// With clearOnGet false the text stays in the field for a later read or ClearInput.
	/// </summary>
	public string GetInput(bool clearOnGet)
	{
		string input = inputField.text;
		if (clearOnGet)
		{
			inputField.text = string.Empty;
		}
		return input;
	}

	public void ClearInput()
	{
		inputField.text = string.Empty;
	}

	Sprite GetButtonStyleSprite(ButtonStyle style)
	{
		switch (style)
		{
		// Values outside the enum, such as a cast integer, fall through to the orange neutral
		// sprite.
		default:
		case ButtonStyle.NEUTRAL:
			return buttonOrange;
		case ButtonStyle.POSITIVE:
			return buttonTeal;
		case ButtonStyle.NEGATIVE:
			return buttonRed;
		case ButtonStyle.ACCENT:
			return buttonBlue;
		}		
	}
}
