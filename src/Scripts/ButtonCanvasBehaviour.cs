/*
 * Holds the text of the on-screen buttons, the two status lines and a modal overlay, and turns a
 * clicked label back into the button that owns it. Buttons sit in a two-by-three grid addressed by
 * group and index. Press checks a label against the overlay first and, only when no overlay shows,
 * against the visible group buttons, where it stores the button's name. LateUpdate publishes that
 * name as pressedButton and clears the click, so a press is readable for one frame. An overlay is
 * open exactly while its text is non-null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public enum ButtonCanvasGroup
{
	STATIC, DYNAMIC
}

public enum ButtonCanvasStatusType
{
	PROGRESS, ERROR
}

public class ButtonCanvasBehaviour : MonoBehaviour
{
	public delegate void OverlayButtonDelegate(string pressedButton);

	public bool showDynamicGroup = false;
	public Vector3 dynamicGroupOrigin;

	public Text[] statusTexts = { new Text(), new Text() };
	public Text overlayText = new Text();
	public string[] overlayButtons = new string[0];

	private Text[,] buttonTexts = { { new Text(), new Text(), new Text() }, { new Text(), new Text(), new Text() } };
	private string[,] buttonNames = new string[2, 3];
	private OverlayButtonDelegate overlayDelegate = null;
	private string clickedButton = null;

	private static readonly string CREDITS_MESSAGE = "Credits\n\nThank you for playing!";

	public bool overlayShowing
	{
		get { return overlayText.text != null; }
	}

	public string pressedButton { get; private set; }

	public void SetButton(ButtonCanvasGroup group, int index, string name, string extension = null)
	{
		buttonNames[(int)group, index] = name;
		// The label puts the extension after a space: name "Enter" with extension "Gate" shows
		// "Enter Gate", while a press on that label still yields the name "Enter".
		buttonTexts[(int)group, index].text = (name == null || extension == null) ? name : name + " " + extension;
	}

	public string GetButtonLabel(ButtonCanvasGroup group, int index)
	{
		if(group == ButtonCanvasGroup.DYNAMIC && !showDynamicGroup)
		{
			return null;
		}

		return buttonTexts[(int)group, index].text;
	}

	public void SetDynamicGroupOrigin(Vector3 screenPoint)
	{
		dynamicGroupOrigin = screenPoint;
	}

	public void SetStatus(ButtonCanvasStatusType type, string text)
	{
		statusTexts[(int)type].text = text;
	}

	public void ShowQuestionOverlay(string text, string button1, string button2, OverlayButtonDelegate buttonDelegate)
	{
		overlayText.text = text;
		// A null second button gives a one-button overlay, as Options shows before the game has
		// ended.
		overlayButtons = (button2 == null) ? new string[] { button1 } : new string[] { button1, button2 };
		overlayDelegate = buttonDelegate;
	}

	public void HideOverlay()
	{
		overlayText.text = null;
		overlayButtons = new string[0];
		overlayDelegate = null;
	}

	public void ShowOptionsOverlay()
	{
		GameStateBehaviour gameState = GameObject.Find("GameState").GetComponent<GameStateBehaviour>();
		string replayButton = gameState.GetFlag("Global%GameEnd") ? "Replay ending" : null;

		ShowQuestionOverlay("Options", "Close", replayButton, delegate(string pressed)
		{
			HideOverlay();

			if(pressed == "Replay ending")
			{
				gameState.LoadARScene("M0%Scene2");
			}
		});
	}

	public void ShowCreditsOverlay()
	{
		ShowQuestionOverlay(CREDITS_MESSAGE, "Close", null, delegate(string pressed)
		{
			HideOverlay();
		});
	}

	// What a UI button's click calls: an overlay button answers the overlay, a group button is reported the next frame.
	public bool Press(string label)
	{
		if(overlayShowing)
		{
			if(Array.IndexOf(overlayButtons, label) < 0)
			{
				return false;
			}

			overlayDelegate(label);
			return true;
		}

		foreach(ButtonCanvasGroup group in Enum.GetValues(typeof(ButtonCanvasGroup)))
		{
			for(int i = 0; i < 3; ++i)
			{
				// The null check keeps an empty slot, whose text is null, from matching a null
				// label; a hidden dynamic group reads as null, so its buttons cannot match either.
				if(label != null && GetButtonLabel(group, i) == label)
				{
					clickedButton = buttonNames[(int)group, i];
					return true;
				}
			}
		}

		return false;
	}

	private void LateUpdate()
	{
		pressedButton = clickedButton;
		clickedButton = null;
	}
}
