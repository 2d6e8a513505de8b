/*
 * Shows one translated, slightly rotated help text that fades in and out. Init converts the
 * screen-fraction rect to pixels and fixes the rotation pivot at its center. OnShow, OnHide and
 * ForceHide set the fade state, Tick moves the alpha at m_alphaSpeed per second, and Draw paints
 * the text with that alpha only while it is active.
 */
using System;
using UnityEngine;

[Serializable]
public class FrontendHelpScreenText
{
	private enum State
	{
		Showing,
		Normal,
		Hiding
	}

	[SerializeField]
	private string m_name;
	[SerializeField]
	private Rect m_textRect;
	[SerializeField]
	private float m_angle = 0.1f;
	[SerializeField]
	private float m_alphaSpeed = 1f;
	[SerializeField]
	private HUDFont m_font;
	[SerializeField]
	private float m_maxLineHeight = -1f;

	private string m_text = string.Empty;
	private GUIStyle m_style = new GUIStyle();
	/// <summary>
	/// Starts hidden and inactive, so nothing is drawn until OnShow is called.
	/// </summary>
	private FrontendHelpScreenText.State m_state = FrontendHelpScreenText.State.Hiding;
	private Rect m_curTextRect;
	private Vector2 m_pivotPoint = Vector2.zero;
	private float m_curAlpha;
	private bool m_active;

	public void Init()
	{
		this.m_font.Init();
		this.m_curTextRect.Set(this.m_textRect.x * Screen.width, this.m_textRect.y * Screen.height, this.m_textRect.width * Screen.width, this.m_textRect.height * Screen.height);
		this.m_pivotPoint.Set(this.m_curTextRect.x + this.m_curTextRect.width / 2f, this.m_curTextRect.y + this.m_curTextRect.height / 2f);
		this.m_font.Init();
		// With no name, the text stays empty.
		if (this.m_name != string.Empty)
		{
			this.m_text = this.m_name.Translate();
		}
		this.m_font.SetFont(this.m_curTextRect, new GUIContent(this.m_text), ref this.m_style, this.m_maxLineHeight, -1, -1);
	}

	/// <summary>
	/// Keeps the text active so that Tick can fade it out; ForceHide instead drops the alpha to
	/// zero at once.
	/// </summary>
	public void OnHide()
	{
		this.m_state = FrontendHelpScreenText.State.Hiding;
		this.m_active = true;
	}

	public void ForceHide()
	{
		this.m_state = FrontendHelpScreenText.State.Hiding;
		this.m_curAlpha = 0f;
		this.m_active = false;
	}

	public void OnShow()
	{
		this.m_state = FrontendHelpScreenText.State.Showing;
		this.m_active = true;
	}

	public void Tick()
	{
		if (this.m_active)
		{
			switch (this.m_state)
			{
				case FrontendHelpScreenText.State.Showing:
					// At an m_alphaSpeed of 1, a full fade-in from 0 takes one second of frames.
					this.m_curAlpha += Time.deltaTime * this.m_alphaSpeed;
					if (this.m_curAlpha > 1f)
					{
						this.m_curAlpha = 1f;
						this.m_state = FrontendHelpScreenText.State.Normal;
					}
					break;
				case FrontendHelpScreenText.State.Normal:
					break;
				case FrontendHelpScreenText.State.Hiding:
					this.m_curAlpha -= Time.deltaTime * this.m_alphaSpeed;
					if (this.m_curAlpha <= 0f)
					{
						this.m_curAlpha = 0f;
						// Once fully faded out, the text is deactivated, which stops both Tick and
						// Draw.
						this.m_state = FrontendHelpScreenText.State.Normal;
						this.m_active = false;
					}
					break;
				default:
					return;
			}
		}
	}

	public void Draw()
	{
		if (!this.m_active)
		{
			return;
		}
		Color color = this.m_font.GetColor();
		color.a = this.m_curAlpha;
		this.m_style.normal.textColor = color;
		// The rotation is applied in degrees around the center and undone after the label, so
		// later GUI calls are not rotated.
		GUIUtility.RotateAroundPivot(this.m_angle, this.m_pivotPoint);
		GUI.Label(this.m_curTextRect, this.m_text, this.m_style);
		GUIUtility.RotateAroundPivot(-this.m_angle, this.m_pivotPoint);
	}
}
