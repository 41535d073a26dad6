/*
 * Unlocks a hint when its button is held for three seconds. ButtonDown starts timing; Update fills
 * CircleImage with progress and, once the time is reached, shows the message, disables and unlocks
 * this item, and enables NextHintItem. ButtonUp cancels a hold in progress. While disabled, the
 * button ignores focus and press events and is drawn greyed out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HintItem: MonoBehaviour
{
	public Image LockButtonImage;
	public Sprite UnlockSprite;
	public Text MessageText;
	public HintItem NextHintItem;
	public Image CircleImage;
	public Image ButtonImage;

	private bool locked;
	private bool buttonPressing;
	private DateTime startDateTime;
	const float UnlockPressingSeconds = 3.0f;
	private void Start()
	{
		locked = true;
		MessageText.gameObject.SetActive(false);
	}

	void Update()
	{
		if (buttonPressing && locked)
		{
			var span = DateTime.Now - this.startDateTime;
			// Holding for 1.5 seconds gives a fill of 0.5; the clamp stops the fill at 1.
			this.CircleImage.fillAmount = Mathf.Clamp((float)span.TotalSeconds / UnlockPressingSeconds, 0, 1);
			if (span.TotalSeconds>= UnlockPressingSeconds)
			{
				this.ShowHint();
				this.ButtonEnable = false;
				// Clearing locked stops this block from running again, even though buttonPressing
				// stays true.
				locked = false;
				LockButtonImage.sprite = UnlockSprite;
				if (NextHintItem)
				{
					NextHintItem.ButtonEnable = true;
				}
			}
		}
	}
	public bool ButtonEnable
	{
		get {
			return buttonEnable;
		}
		set
		{
			buttonEnable = value;
			this.ButtonImage.color = value ? Color.white : new Color(0.7f, 0.7f, 0.7f, 0.5f);
		}
	}
	private bool buttonEnable;
	public void SetMessage(string message)
	{
		MessageText.text = message;
	}
	public void ButtonFocused()
	{
		if (!this.ButtonEnable)
		{
			return;
		}
		this.ButtonImage.color = new Color(0.85f, 0.85f, 0.85f);
	}

	public void ButtonDown()
	{
		if (!this.ButtonEnable)
		{
			return;
		}
		this.startDateTime = DateTime.Now;
		this.buttonPressing = true;
		this.CircleImage.gameObject.SetActive(true);
	}

	public void ButtonUp()
	{
		this.buttonPressing = false;
		this.CircleImage.gameObject.SetActive(false);
		// Reassigning the current value reruns the setter, which replaces the focus tint with the
		// enabled or disabled colour.
		this.ButtonEnable = ButtonEnable;
	}

	public void ShowHint()
	{
		this.MessageText.gameObject.SetActive(true);
		
	}
}
