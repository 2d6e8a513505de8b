/*
 * Draws a check button whose text label sits centred in a screen-space rectangle and whose colours
 * follow its enabled and selection states. Call Init before drawing. Init prepares both fonts,
 * sets the colour and alignment of both styles, and sizes the label through UpdateFont.
 * DrawWithText turns a pending press into a toggle of m_checked. While the button is selected, it
 * blinks the text colour and scales the GUI around the button. Enable, Disable and
 * SetSelectionState each rewrite the text colours, and a later call overrides an earlier one.
 */
using UnityEngine;

[System.Serializable]
public class CheckButtonWithText : CheckButton
{	
	[SerializeField]
	protected HUDFont	m_fontNormal;
	[SerializeField]
	protected HUDFont	m_fontActive;
	[SerializeField]
	protected Rect		m_fontRect;
	[SerializeField]
	protected string	m_id;
	[SerializeField]
	protected Vector2	m_percentRect;
	[SerializeField]
	protected float m_maxLineHeight;
	[SerializeField]
	protected Color		m_disableFontColor;
	/// <summary>
	/// Pixel rectangle built by UpdateFont from the fractional m_fontRect and m_percentRect; it is
	/// only rebuilt by Init, SetText with useSetFont and SetTextById.
	/// </summary>
	protected Rect		m_screenFontRect;
	protected GUIStyle	m_styleNormal;
	protected GUIStyle	m_styleActive;
	protected GUIContent m_text;
	protected bool m_drawBackWhenDisabled = true;
	
	/// <summary>
	/// Holds GUI.matrix from before the selection scaling so it can be restored after this button
	/// is drawn.
	/// </summary>
	private Matrix4x4 m_pushMatrix = Matrix4x4.identity;
	
	public CheckButtonWithText() : base()
	{
		m_fontRect = new Rect();
		m_id = string.Empty;
		m_percentRect = new Vector2( 1.0f, 1.0f );
		m_maxLineHeight = -1;
		m_disableFontColor = Color.gray;
		m_screenFontRect = new Rect();
		m_styleNormal = new GUIStyle();
		m_styleActive = new GUIStyle();
		m_text = new GUIContent();
	}
	
	/// <summary>
	/// Fonts are deep-copied, but styles and GUIContent start empty, so the copy needs Init before
	/// it draws correctly.
	/// </summary>
	public CheckButtonWithText(CheckButtonWithText btn): base(btn)
	{
		m_screenFontRect = new Rect();
		m_styleNormal = new GUIStyle();
		m_styleActive = new GUIStyle();
		m_text = new GUIContent();
		m_fontNormal = new HUDFont(btn.m_fontNormal);
		m_fontActive = new HUDFont(btn.m_fontActive);
		m_fontRect = btn.m_fontRect;
		m_id = btn.m_id;
		m_percentRect = btn.m_percentRect;
		m_maxLineHeight = btn.m_maxLineHeight;
		m_disableFontColor = btn.m_disableFontColor;
	}

	/// <summary>
	/// Returns true only on the call that consumes a pending press; that call flips m_checked and
	/// draws nothing. Every other visible call draws and returns false.
	/// </summary>
	public virtual bool	DrawWithText()
	{
		if (!m_visible)
			return false;
		
		if (m_pressed)
		{
			m_pressed = false;
			m_checked = !m_checked;
			return true;
		}
		if ( m_selectionState == SelectionState.Selected ) 
		{
			var blinkTime = SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionBlinkingFrequency();
			// PingPong makes the colour go back and forth; with blinkTime 0.5 and 0.7 s in the
			// state, PingPong gives 0.3, so lerpValue is 0.6.
			var lerpValue = Mathf.PingPong(m_timeInCurrentState, blinkTime) / blinkTime;
			var selectionColor = Color.Lerp ( SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionColorFrom(),
											SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionColorTo(),
											lerpValue
										);
			m_styleNormal.normal.textColor = selectionColor;
			m_styleActive.normal.textColor = m_styleNormal.normal.textColor;
			
			// The matrix is saved before scaling and restored at the end of this method, otherwise
			// every later OnGUI draw would stay scaled.
			m_pushMatrix = GUI.matrix;
			GUIUtility.ScaleAroundPivot( Vector2.one * SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionScale(), GetPosition() );	
		}	
		
		if (m_checked)
		{
			// Simplifies to: skip the background only when m_drawBackWhenDisabled is false and the
			// button is disabled.
			if ((!m_drawBackWhenDisabled && Enabled) || m_drawBackWhenDisabled)
			{
				m_active.Draw();
			}
			GUI.Label(m_screenFontRect, m_text, m_styleActive);
		}
		else
		{
			if ((!m_drawBackWhenDisabled && Enabled) || m_drawBackWhenDisabled)
			{
				m_normal.Draw();
			}
			GUI.Label(m_screenFontRect, m_text, m_styleNormal);
		}
		
		if ( m_selectionState == SelectionState.Selected ) 
		{
			GUI.matrix = m_pushMatrix;	
		}
		
		return false;
	}
	
	override public void Disable()
	{
		base.Disable();
		m_styleNormal.normal.textColor = m_disableFontColor;
		m_styleActive.normal.textColor = m_disableFontColor;
	}
	
	override public void Enable()
	{
		base.Enable();
		m_styleNormal.normal.textColor = m_fontNormal.GetColor();
		m_styleActive.normal.textColor = m_fontActive.GetColor();
	}  
	
	public void SetDrawBackWhenDisabled(bool draw)
	{
		m_drawBackWhenDisabled = draw;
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
	
		// Text is translated only when an id is set; otherwise text given earlier through SetText
		// is kept.
		if (m_id != string.Empty)
		{
			m_text.text = m_id.Translate();
		}
		UpdateFont();
	}
	
	/// <summary>
	/// With useSetFont false, the rectangle and font choice from the last update stay, even if the
	/// new text no longer fits.
	/// </summary>
	public void		SetText(string text, bool useSetFont = true)
	{
		m_text.text = text;
		if ( useSetFont )
			UpdateFont();
	}
	
	public void SetTextById( string id )
	{
		// Same id is a no-op, so the translation is not refreshed for an unchanged id.
		if ( m_id != id )
		{
			m_text.text = id.Translate();
			m_id = id;
			UpdateFont();
		}
	}
	
	private void UpdateFont()
	{
		// Shrinks the rect about its centre: x 0.1, width 0.4, percent 0.5, screen width 1000
		// gives x (0.1+0.25*0.4)*1000 = 200 and width 200.
		m_screenFontRect.Set((m_fontRect.x + ((1 - m_percentRect.x)/2)*m_fontRect.width)*Screen.width,
							 (m_fontRect.y + ((1 - m_percentRect.y)/2)*m_fontRect.height)*Screen.height,
							 m_fontRect.width*m_percentRect.x*Screen.width,
							 m_fontRect.height*m_percentRect.y*Screen.height);
		m_fontNormal.SetFont(m_screenFontRect, m_text, ref m_styleNormal,m_maxLineHeight );
		m_fontActive.SetFont(m_screenFontRect, m_text, ref m_styleActive,m_maxLineHeight );
	}
	
	override public void SetSelectionState( SelectionState state )
	{
		base.SetSelectionState( state );
		// Selection blinking overwrote the colours, so returning to Idle restores them from the
		// fonts or the disabled colour.
		if ( m_selectionState == SelectionState.Idle ) 
		{
			if ( Enabled ) 
			{
				m_styleNormal.normal.textColor = m_fontNormal.GetColor();
				m_styleActive.normal.textColor = m_fontActive.GetColor();
			}
			else
			{
				m_styleNormal.normal.textColor = m_disableFontColor;
				m_styleActive.normal.textColor = m_disableFontColor;
			}
		}
	}
}
