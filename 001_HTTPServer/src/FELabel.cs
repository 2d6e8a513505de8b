/*
 * A GUI text label that, when visible, draws its TextSetup text in the setup's style, optionally
 * over its background texture.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FELabel : SimpleGUIElement
{
	[UnityEngine.SerializeField]
	private bool m_UseImageBackground;

	[UnityEngine.SerializeField]
	private TextSetup m_textSetup;

	public FELabel()
	{
	}

	/// <summary>
	/// Copies the style settings and text into a new TextSetup, so the copy can be restyled without
	/// changing the source label.
	/// </summary>
	public FELabel(FELabel lbl) : base(lbl)
	{
		this.m_UseImageBackground = lbl.m_UseImageBackground;
		this.m_textSetup = new TextSetup();
		this.m_textSetup.SetAlignment(lbl.m_textSetup.GetGUIStyleSetup().alignment);
		this.m_textSetup.SetFont(lbl.m_textSetup.GetGUIStyleSetup().font);
		this.m_textSetup.SetFontSize(lbl.m_textSetup.GetGUIStyleSetup().fontSize);
		this.m_textSetup.SetFontStyle(lbl.m_textSetup.GetGUIStyleSetup().fontStyle);
		this.m_textSetup.SetTextColor(lbl.m_textSetup.GetTextColor());
		this.m_textSetup.SetWordWrap(lbl.m_textSetup.GetGUIStyleSetup().wordWrap);
		this.m_textSetup.SetTextClipping(lbl.m_textSetup.GetGUIStyleSetup().clipping);
		this.m_textSetup.SetText(lbl.m_textSetup.GetText());
	}

	public override void Init()
	{
		base.Init();
		this.m_textSetup.RecalcFontRelativeScreenHeightfo();
	}

	public override void Draw()
	{
		if (!base.IsVisible())
		{
			return;
		}
		base.Draw();
		// The background image is drawn before the label, so the text appears on top of it.
		if (this.m_UseImageBackground)
		{
			UnityEngine.GUI.DrawTexture(this.m_concreteFieldPlacement, this.m_image);
		}
		UnityEngine.GUI.Label(this.m_concreteFieldPlacement, this.m_textSetup.GetText(), this.m_textSetup.GetGUIStyleSetup());
	}

	public TextSetup GetTextSetup()
	{
		return this.m_textSetup;
	}

	public void SetTextSetup(TextSetup textSetup)
	{
		this.m_textSetup = textSetup;
	}

	public void SetText(string text)
	{
	}

	/// <summary>
	/// Writes the text straight into the setup, which the label's GetText and Draw then read.
	/// </summary>
	public void SetTextNonTranslate(string text)
	{
		this.m_textSetup.SetText(text);
	}

	public string GetText()
	{
		return this.m_textSetup.GetText();
	}
}
