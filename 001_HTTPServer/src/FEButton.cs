/*
 * A textured GUI button that draws a normal or active image with a text label. It can act as a
 * check button that toggles a checked state on each click and raises OnCheckEvent with the new
 * state. The copy constructor builds fresh text and view-switch setup objects from the source's
 * values, so a copy shares neither with the original. A serializable nested setup holds a
 * view-switch flag and a target view number.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FEButton : SimpleGUIElement
{
	[System.Serializable]
	public class ActivityChangeViewSetup
	{
		[UnityEngine.SerializeField]
		private bool m_activation;

		[UnityEngine.SerializeField]
		private int m_numberOfNewView;

		public bool IsChangeView()
		{
			return this.m_activation;
		}

		public int GetNewViewNumber()
		{
			return this.m_numberOfNewView;
		}

		public void SetChangeView(bool activation)
		{
			this.m_activation = activation;
		}

		public void SetNewViewNumber(int numberOfNewView)
		{
			this.m_numberOfNewView = numberOfNewView;
		}
	}

	[UnityEngine.SerializeField]
	protected UnityEngine.Texture2D m_activeImage;

	[UnityEngine.SerializeField]
	protected TextSetup m_textSetup;

	[UnityEngine.SerializeField]
	protected FEButton.ActivityChangeViewSetup m_changeViewActivity;

	[UnityEngine.SerializeField]
	protected bool m_checkButton;

	private bool m_isChecked;

	public event OnCheck OnCheckEvent;

	public FEButton()
	{
	}

	/// <summary>
	/// The checked state and OnCheckEvent subscribers are not copied, so a copy starts unchecked
	/// with no check listeners.
	/// </summary>
	public FEButton(FEButton btn) : base(btn)
	{
		this.m_checkButton = btn.m_checkButton;
		this.m_activeImage = btn.m_activeImage;
		this.m_name = btn.GetName();
		this.m_textSetup = new TextSetup();
		this.m_textSetup.SetTextId(btn.m_textSetup.GetTextId());
		this.m_textSetup.SetAlignment(btn.m_textSetup.GetGUIStyleSetup().alignment);
		this.m_textSetup.SetFont(btn.m_textSetup.GetGUIStyleSetup().font);
		this.m_textSetup.SetFontSize(btn.m_textSetup.GetGUIStyleSetup().fontSize);
		this.m_textSetup.SetFontStyle(btn.m_textSetup.GetGUIStyleSetup().fontStyle);
		this.m_textSetup.SetTextColor(btn.m_textSetup.GetTextColor());
		this.m_textSetup.SetWordWrap(btn.m_textSetup.GetGUIStyleSetup().wordWrap);
		this.m_textSetup.SetTextClipping(btn.m_textSetup.GetGUIStyleSetup().clipping);
		this.m_changeViewActivity = new FEButton.ActivityChangeViewSetup();
		this.m_changeViewActivity.SetChangeView(btn.m_changeViewActivity.IsChangeView());
		this.m_changeViewActivity.SetNewViewNumber(btn.m_changeViewActivity.GetNewViewNumber());
	}

	public override void Init()
	{
		base.Init();
		this.m_textSetup.RecalcFontRelativeScreenHeightfo();
		// Only check buttons subscribe their toggle handler; plain buttons just raise the base
		// click event.
		if (this.IsCheckButton())
		{
			base.OnClickEvent += new OnClick(this.OnClick);
		}
	}

	public override void Draw()
	{
		if (!base.IsVisible())
		{
			return;
		}
		// The active image shows while the button is pressed, and for a check button it also stays
		// while the button is checked.
		if (base.IsClicked() || (this.IsCheckButton() && this.GetState()))
		{
			UnityEngine.GUI.DrawTexture(this.m_concreteFieldPlacement, this.m_activeImage, UnityEngine.ScaleMode.StretchToFill, true, 10f);
		}
		else
		{
			UnityEngine.GUI.DrawTexture(this.m_concreteFieldPlacement, this.m_image);
		}
		UnityEngine.GUI.Label(this.m_textSetup.GetRelativeTextRect(this.m_concreteFieldPlacement), this.m_textSetup.GetText(), this.m_textSetup.GetGUIStyleSetup());
		base.Draw();
	}

	public override void Tick()
	{
		if (!base.IsVisible() || !base.IsActive())
		{
			return;
		}
		base.Tick();
	}

	public string GetText()
	{
		return this.m_textSetup.GetText();
	}

	public void SetText(string text)
	{
	}

	public bool GetState()
	{
		return this.m_isChecked;
	}

	/// <summary>
	/// Ignored for plain buttons, whereas SetCheckedState below writes the flag without that check.
	/// </summary>
	public void SetState(bool state)
	{
		if (this.IsCheckButton())
		{
			this.m_isChecked = state;
		}
	}

	public bool IsCheckButton()
	{
		return this.m_checkButton;
	}

	public void SetCheckedState(bool state)
	{
		this.m_isChecked = state;
	}

	private void OnClick(SimpleGUIElement button)
	{
		if (this.IsCheckButton())
		{
			// The state toggles before the event is raised, so handlers receive the state after
			// the click.
			this.m_isChecked = !this.m_isChecked;
			if (this.OnCheckEvent != null)
			{
				this.OnCheckEvent(this, this.m_isChecked);
			}
		}
	}
}
