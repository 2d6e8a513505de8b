/*
 * Adds a translated text label to the two-texture button. It keeps separate fonts, styles and
 * label rects for the normal and active textures. UpdateFont rebuilds both rects from the texture
 * rects and m_percentRect, then fits both fonts; Init and most text or rect changes call it.
 * DrawWithText draws the active texture with its label in the frame a press is reported, and the
 * normal texture with its label otherwise. While selected, it blinks the text colour.
 */
using UnityEngine;
using System;

[Serializable]
public class ButtonTwoStateWithText : ButtonTwoState
{
	[SerializeField]
	protected HUDFont m_fontNormal;
	[SerializeField]
	protected HUDFont m_fontActive;
	[SerializeField]
	protected string m_id = string.Empty;
	[SerializeField]
	protected Vector2 m_percentRect = new Vector2(1, 1);
	/// <summary>
	/// Limit passed to both SetFont calls in UpdateFont.
	/// </summary>
	[SerializeField]
	protected float m_maxLineHeight = -1f;
	
	protected Rect m_rectNormal = new Rect();
	protected Rect m_rectActive = new Rect();
	protected GUIStyle m_styleNormal = new GUIStyle();
	protected GUIStyle m_styleActive = new GUIStyle();
	protected GUIContent m_text = new GUIContent();

	public ButtonTwoStateWithText() : base() { }

	public ButtonTwoStateWithText(ButtonTwoStateWithText btn)
		: base(btn)
	{
		m_fontNormal = new HUDFont(btn.m_fontNormal);
		m_fontActive = new HUDFont(btn.m_fontActive);
		m_id = btn.m_id;
		m_percentRect = btn.m_percentRect;
		m_maxLineHeight = btn.m_maxLineHeight;
	}

	public override void Init(Atlas atlas)
	{
		base.Init(atlas);

		m_fontNormal.Init();
		m_fontActive.Init();
		
		m_styleNormal.normal.textColor = m_fontNormal.GetColor();
		m_styleNormal.alignment = TextAnchor.MiddleCenter;

		m_styleActive.normal.textColor = m_fontActive.GetColor();
		m_styleActive.alignment = TextAnchor.MiddleCenter;

		if (m_id != string.Empty)
			m_text.text = m_id.Translate();

		// Runs after the textures are initialised because the label rects are derived from their
		// rects.
		UpdateFont();
	}

	#region draw

	public virtual bool DrawWithText()
	{
		if (!m_visible)
			return false;

		if (m_pressed)
		{
			// This branch returns true and clears the press, so it shows for a single frame.
			m_active.Draw();
			if (m_selectionState == SelectionState.Selected)
				m_styleNormal.normal.textColor = GetCurrentSelectionColor();

			GUI.Label(m_rectActive, m_text, m_styleNormal);
			m_pressed = false;
			return true;
		}

		m_normal.Draw();
		if (m_selectionState == SelectionState.Selected)
			m_styleActive.normal.textColor = GetCurrentSelectionColor();

		GUI.Label(m_rectNormal, m_text, m_styleActive);
		return false;
	}

	#endregion

	public override void SetSelectionState(SelectionState state)
	{
		// Any state other than Selected restores both styles to their fonts' colours, undoing the
		// blink.
		base.SetSelectionState(state);
		if (m_selectionState != SelectionState.Selected)
		{
			m_styleNormal.normal.textColor = m_fontNormal.GetColor();
			m_styleActive.normal.textColor = m_fontActive.GetColor();
		}
	}

	/// <summary>
	/// With useSetFont false, only the text changes; the rects and fitted font sizes stay as they
	/// were.
	/// </summary>
	public void SetText(string text, bool useSetFont = true)
	{
		m_text.text = text;
		if(useSetFont)
			UpdateFont();
	}

	public void SetTextById(string id)
	{
		// The same id is a no-op, so translation and refitting happen only on change.
		if (m_id != id)
		{
			m_text.text = id.Translate();
			m_id = id;
			UpdateFont();
		}
	}

	public Rect GetNormalLabelRect()
	{
		return m_rectNormal;
	}

	public void SetNormalLabelRect(Rect r)
	{
		m_rectNormal = r;
		UpdateFont();
	}

	public Rect GetActiveLabelRect()
	{
		return m_rectActive;
	}

	public void SetActiveLabelRect(Rect r)
	{
		m_rectActive = r;
		UpdateFont();
	}

	/// <summary>
	/// Uses the same centred-fraction formula for each texture. For example, a rect of (0,0,100,40)
	/// with a percent of (0.5,1) gives (25,0,50,40). SetFont takes each style by ref.
	/// </summary>
	void UpdateFont()
	{
		m_rectNormal.Set(
		(m_normal.GetRect().x + ((1 - m_percentRect.x) / 2) * m_normal.GetRect().width),
		(m_normal.GetRect().y + ((1 - m_percentRect.y) / 2) * m_normal.GetRect().height),
		m_normal.GetRect().width * m_percentRect.x,
		m_normal.GetRect().height * m_percentRect.y);

		m_rectActive.Set(
		(m_active.GetRect().x + ((1 - m_percentRect.x) / 2) * m_active.GetRect().width),
		(m_active.GetRect().y + ((1 - m_percentRect.y) / 2) * m_active.GetRect().height),
		m_active.GetRect().width * m_percentRect.x,
		m_active.GetRect().height * m_percentRect.y);

		m_fontNormal.SetFont(m_rectNormal, m_text, ref m_styleNormal, m_maxLineHeight);
		m_fontActive.SetFont(m_rectActive, m_text, ref m_styleActive, m_maxLineHeight);
	}
}
