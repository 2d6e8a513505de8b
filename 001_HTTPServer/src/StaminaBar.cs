/*
 * Draws a stamina bar whose visible width follows the player's smoothed stamina. During a super
 * attack it also draws an animated glow at the bar's end, whose height follows the outline given
 * by m_points. Init must run first: it picks the top segment of m_points, loads both HUD elements
 * from the HUD atlas and seeds the stamina values. Each frame Tick updates the segment, clip rect
 * and glow rect, and Draw uses those results.
 */
using UnityEngine;

[System.Serializable]
public class StaminaBar
{
	[System.Serializable]
	public class Points
	{
		public float percentOffsetX;
		public float offsetY;
	}
	
	public Points[] 			m_points;
	public HUDTexture 			m_bar;
	public HudAnimation 		m_glow;
	public float				m_smooth;
	public float				m_glowFrameDuration;
	[SerializeField]
	private float               m_magicNamber;
	
	private Points				m_currentPoint;
	private Points				m_nextPoint;
	private Points				m_previousPoint;
	private float				m_velocity;
	private float				m_maxStamina;
	private float				m_delta;
	private float				m_curOffset;
	private float				m_prevOffset;
	private float				m_cur;
	private float				m_prev;
	private float				m_time;
	private float				m_glowSmooth;
	private int					m_index;
	private int					m_frame;
	private bool				m_isSuperAttack;
	
	private Rect				m_barRect = new Rect();
	private Rect				m_groupRect = new Rect();
	private Rect				m_glowRect = new Rect();
	
	public void Init ()
	{
		// Walking starts from the last point, with the one below it as the next target, so
		// m_points needs at least two entries.
		m_index = m_points.Length - 1;
		m_currentPoint = m_points[m_index];
		m_nextPoint = m_points[m_index - 1];
		m_previousPoint = null;
		
		m_bar.Init(SingletonManual<HudManager>.Instance.GetAtlas());
		m_glow.Init(SingletonManual<HudManager>.Instance.GetAtlas());

		SetStartStamina();
		Vector3 pos  = m_bar.GetPos();
		// Y is shifted by m_magicNamber times how far the aspect ratio exceeds 1.333; for
		// 1920x1080 that factor is 1.778 - 1.333 = 0.445.
		float   newY = ((pos.y + m_magicNamber * ((float)Screen.width / Screen.height - 1.333f)) * Screen.height);
		m_bar.SetPos(new Vector2(pos.x * Screen.width, newY));
	}
	
	public void SetStartStamina()
	{
		// Divided by 100 so that percentOffsetX values, multiplied by this, act as percentages of
		// max stamina.
		m_maxStamina = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStamina().GetMaxStamina() / 100f;
		m_cur = m_prev = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStamina().GetMaxStamina() ;		
	}
	
	public void DeInit ()
	{
	}
	
	public void Tick ()
	{
		StaminaControllerHuman stamina;
		
		stamina = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStamina();
		
		var value = stamina.GetCurrentStamina();
		value /= stamina.ExtraMaxStamina;
		
		m_cur = Mathf.SmoothDamp(m_cur, value, ref m_velocity, m_smooth);
		
		// The segment moves at most one step per tick, and the lower bound of 1 keeps m_index - 1
		// a valid index.
		if(m_cur <= m_nextPoint.percentOffsetX * m_maxStamina)
		{
			if(m_index > 1)
			{
				m_index --;
				m_currentPoint = m_points[m_index];
				m_nextPoint = m_points[m_index - 1];
				m_previousPoint = m_points[m_index + 1];
			}
		}
		else if(m_previousPoint != null && m_cur >= m_currentPoint.percentOffsetX * m_maxStamina)
		{
			if(m_index != m_points.Length - 1)
			{
				m_index ++;
				m_currentPoint = m_points[m_index];
				m_nextPoint = m_points[m_index - 1];
				if(m_index != m_points.Length - 1)
					m_previousPoint = m_points[m_index + 1];
			}
			else
			{
				m_previousPoint = null;
			}
		}
		
		// Fraction of the way from the next threshold up to the current one; with thresholds 20
		// and 50 and m_cur at 35 it is 0.5.
		m_delta = ((m_cur - m_nextPoint.percentOffsetX * m_maxStamina) / (m_currentPoint.percentOffsetX * m_maxStamina - m_nextPoint.percentOffsetX * m_maxStamina));
		
		m_time += Time.deltaTime;

		
		m_groupRect = m_bar.GetRect();
		// The group clips the full-size bar drawn at 0,0 inside it, so only the filled share is
		// visible.
		m_groupRect.width *= m_cur/(m_maxStamina * 100);
		
		m_barRect.Set(0, 0, m_bar.GetRect().width, m_bar.GetRect().height);
		
		m_isSuperAttack = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStamina().GetSuperAttack();
		if(m_isSuperAttack)
		{
			if(m_time > m_glowFrameDuration)
			{
				m_time = 0f;
				// Glow frames cycle from 0 to 7, advancing one step each time m_glowFrameDuration
				// has elapsed.
				m_frame ++;
				if(m_frame == 8)
					m_frame = 0;
			}
			
			m_curOffset = Mathf.SmoothDamp(m_prevOffset, m_curOffset, ref m_glowSmooth, 0.016f);
			
			// The offsetY of the two points is blended by m_delta, with the ends swapped depending
			// on whether stamina is falling.
			if(m_cur<m_prev)
				m_prevOffset = m_currentPoint.offsetY * (1f-m_delta) + m_nextPoint.offsetY * m_delta;
			else
				m_prevOffset = m_nextPoint.offsetY * (1f-m_delta) + m_currentPoint.offsetY * m_delta;
			
			m_prev = m_cur;
			
			m_glowRect = m_bar.GetRect();
			// X is the bar's left edge plus its width (pos.z) times the fill share, minus the
			// glow's own x.
			m_glowRect.Set((m_bar.GetPos().x + m_bar.GetPos().z * m_cur / (m_maxStamina * 100f) - m_glow.GetPos().x) * Screen.width, (m_glow.GetPos().y + m_curOffset)*Screen.height,m_glow.GetRect().width, m_glow.GetRect().height);
		}
		else
		{
			m_prevOffset = 0f;
		}
	}
	
	public void Draw ()
	{
		// While paused nothing is drawn unless IsMaclerScreen is true.
		if (SingletonManual<PauseManager>.Instance.IsPause() && !SingletonManual<PauseManager>.Instance.IsMaclerScreen())
			return;
		
		GUI.BeginGroup(m_groupRect);
		m_bar.Draw(m_barRect);
		GUI.EndGroup();
		
		if(m_isSuperAttack)
			m_glow.Draw(m_glowRect, m_frame);
	}
}
