/*
 * Adds a disabled look to a one-state text button. Disable restyles the button with m_disabledFont
 * and Enable restores m_fontNormal. While disabled, the button is still drawn, but DrawWithText
 * never reports a press.
 */
using UnityEngine;

[System.Serializable]
public class DisablingButton : ButtonOneStateWithText
{
	[SerializeField]
	private HUDFont m_disabledFont;
	
	private bool	m_isDisabled;
	
	public DisablingButton() : base()
	{
		m_disabledFont = new HUDFont();
	}
	
	public DisablingButton(DisablingButton db): base(db)
	{
		m_disabledFont = new HUDFont(db.m_disabledFont);
	}
	
	public override void Init(Atlas atlas)
	{
		base.Init(atlas);
		m_disabledFont.Init();
	}
	
	public void Disable()
	{
		m_isDisabled = true;
		// Sizes against the base button rectangle m_rect and writes into the shared m_style.
		m_disabledFont.SetFont(m_rect, m_text, ref m_style, m_maxLineHeight);
		m_style.normal.textColor = m_disabledFont.GetColor();
	}
	
	public void Enable()
	{	
		m_isDisabled = false;
		m_fontNormal.SetFont(m_rect, m_text, ref m_style, m_maxLineHeight);
		m_style.normal.textColor = m_fontNormal.GetColor();
	}
	
	override public bool DrawWithText()
	{
		if (m_isDisabled)
		{
			// The base still draws the button, but its result is dropped, so a press is never
			// reported while disabled.
			base.DrawWithText();
			return false;
		}
		else
		{
			return base.DrawWithText();
		}
	}
	
	public bool	IsDisabled()
	{
		return m_isDisabled;
	}
}
