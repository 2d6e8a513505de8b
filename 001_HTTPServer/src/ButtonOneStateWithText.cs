/*
 * Adds a text label to the one-texture button. The label is translated from an id or set directly,
 * and centred in a fraction of the texture rect. Init and every text or resolution change
 * recompute that rect and let HUDFont fit the style to it. DrawWithText draws the texture and
 * label, blinking the text colour and scaling both while selected, and reports each pending press
 * once like Draw. It does not consult IgnoreSelectableState or draw the selection texture.
 */
using UnityEngine;

[System.Serializable]
public class ButtonOneStateWithText : ButtonOneState
{
	[SerializeField]
	protected HUDFont m_fontNormal;
	[SerializeField]
	protected string m_id = string.Empty;
	/// <summary>
	/// Fraction of the texture's width and height given to the label, centred; (1,1) uses the whole
	/// rect.
	/// </summary>
	[SerializeField]
	protected Vector2 m_percentRect = new Vector2(1,1);
	/// <summary>
	/// Passed to SetFont only by Init and OnResolutionChange; SetText and SetTextById use the
	/// overload without it.
	/// </summary>
	[SerializeField]
	protected float m_maxLineHeight = -1f;

	protected Rect m_rect = new Rect();
	protected GUIStyle m_style = new GUIStyle();
	protected GUIContent m_text = new GUIContent();

	public ButtonOneStateWithText() : base() { }
	
	public ButtonOneStateWithText(ButtonOneStateWithText btn)
		: base(btn)
	{
		m_fontNormal = new HUDFont(btn.m_fontNormal);
		m_id = btn.m_id;
		m_percentRect = btn.m_percentRect;
		m_maxLineHeight = btn.m_maxLineHeight;
	}

	public override void Init(Atlas atlas)
	{
		base.Init(atlas);

		m_fontNormal.Init();
		m_style.normal.textColor = m_fontNormal.GetColor();
		m_style.alignment = TextAnchor.MiddleCenter;

		// With no id, the label keeps whatever text it already has (empty for a new button).
		if (m_id != string.Empty)
			m_text.text = m_id.Translate();

		// The rect must be current before SetFont, since the font is fitted to it.
		RecalcTextRect();
		m_fontNormal.SetFont(m_rect, m_text, ref m_style, m_maxLineHeight);
	}

	public virtual bool DrawWithText()
	{
		if (!m_visible)
			return false;

		if (m_selectionState == SelectionState.Selected)
		{
			// Overwritten every selected frame; the font colour comes back only when
			// SetSelectionState leaves Selected.
			m_style.normal.textColor = GetCurrentSelectionColor();
			m_pushMatrix = GUI.matrix;
			GUIUtility.ScaleAroundPivot(Vector2.one * SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionScale(), GetPosition());
		}
		
		m_normal.Draw();
		GUI.Label(m_rect, m_text, m_style);

		if (m_selectionState == SelectionState.Selected)
		{
			GUI.matrix = m_pushMatrix;
		}
		
		if (m_pressed)
		{
			m_pressed = false;
			return true;
		}
		return false;
	}

	//draw button with text with alpha chanel
	public bool DrawWithTextAlpha(float alpha)
	{
		if (!m_visible)return false;

		Color c = GUI.color;
		float oldAlpha = c.a;
		c.a = alpha;
		GUI.color = c;

		bool result = DrawWithText();

		c.a = oldAlpha;
		GUI.color = c;

		return result;
	}

	public void SetText(string text)
	{
		m_text.text = text;
		RecalcTextRect();
		m_fontNormal.SetFont(m_rect, m_text, ref m_style);
	}

	public void SetTextById(string id)
	{
		// Re-setting the same id does nothing, so translation and font fitting happen only on
		// change.
		if (m_id != id)
		{
			m_text.text = id.Translate();
			m_id = id;
			RecalcTextRect();
			m_fontNormal.SetFont(m_rect, m_text, ref m_style);
		}
	}
	
	public string TextId
	{
		get { return m_id; }
	}

	//for recreate buttons without scene reload
	public void ClearPress() { m_pressed = false; }
	/// <summary>
	/// Queues a press so the next DrawWithText returns true.
	/// </summary>
	public void Press() { m_pressed = true; }
	public void OnResolutionChange()
	{
		m_normal.OnResolutionChange();
		RecalcTextRect();
		m_fontNormal.SetFont(m_rect, m_text, ref m_style, m_maxLineHeight);
	}

	/// <summary>
	/// For example, a texture rect of (100,50,200,80) with a percent of (0.8,0.5) gives
	/// x=100+0.1·200=120, y=50+0.25·80=70, width 160 and height 40.
	/// </summary>
	public void RecalcTextRect()
	{
		m_rect.Set(
			(m_normal.GetRect().x + ((1 - m_percentRect.x) / 2) * m_normal.GetRect().width),
			(m_normal.GetRect().y + ((1 - m_percentRect.y) / 2) * m_normal.GetRect().height),
			m_normal.GetRect().width * m_percentRect.x,
			m_normal.GetRect().height * m_percentRect.y);
	}

	public override void SetSelectionState(SelectionState state)
	{
		base.SetSelectionState(state);
		// Activated becomes Selected in the base class, so it keeps the blinking colour; any other
		// state restores the font colour.
		if (m_selectionState != SelectionState.Selected)
		{
			m_style.normal.textColor = m_fontNormal.GetColor();
		}
	}
}
