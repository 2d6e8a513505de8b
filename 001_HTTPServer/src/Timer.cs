/*
 * Shows the remaining time of the scenario's timer events as m:ss. Init gathers the TimerEvent
 * list and sizes the label. Tick picks the event to show and works out the whole seconds left, and
 * Draw prints them. At or below m_criticalTime the text uses m_indicateColor, fades during each
 * second and returns to full alpha when the second changes, and a sound plays on entering that
 * range.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Timer 
{
    [SerializeField]
    private AudioClip       m_audioClip;
    public HUDFont			m_font;
	public Vector2			m_pos;
	public Color			m_indicateColor;
	public float			m_pauseSize = 0.2f;
	public int				m_criticalTime = 10;

	private List<TimerEvent>	m_timers;
	private GUIStyle			m_style = new GUIStyle();
	private Rect				m_rect;
	private Color				m_color;
	
	private int					m_time = -1;
	private int					m_prevTime = -1;
	private float				m_alpha = 1f;
	
	private int					m_minutes;
	private int					m_seconds;
	private bool				m_activeCritical = false;
    [SerializeField]
    private Vector2             m_wh = new Vector2(0.2f, 0.2f);

	public void Init ()
	{
		m_timers = SingletonManual<ScenarioManager>.Instance.Events.GetEvents<TimerEvent>();
		m_font.Init();
		                                              
		// The y offset adds m_pauseSize scaled by screen width, not height.
		m_rect = new Rect(m_pos.x * Screen.width,
		                  m_pos.y * Screen.height + m_pauseSize * Screen.width,
		                  m_wh.x * Screen.width,
		                  m_wh.y * Screen.height);
		// The style is sized for "99:99" so that real values fit.
		m_font.SetFont(m_rect, new GUIContent("99:99"), ref m_style, -1f);
	}
	
	public void DeInit ()
	{
	}
	
	public void Tick ()
	{
		if (m_timers == null)
		    return;

		TimerEvent timerNow = null;
		for (int i = 0; i < m_timers.Count; i++)
		{
			// If several events qualify, the last one in the list wins.
			if (m_timers[i].Started && m_timers[i].NeedShow)
			{
				timerNow = m_timers[i];
			}
		}
		
		if (timerNow != null)
		{
			// The cast truncates: an Interval of 30 and a Time of 20.6 give 9.
			m_time = (int)(timerNow.Interval - timerNow.Time);
			
			if(m_time != m_prevTime && m_time <= m_criticalTime)
				Indicate();
				
			m_prevTime = m_time;	
	
			if(m_time <= m_criticalTime)
			{
                if (!m_activeCritical)
                {
                    SingletonManual<SoundManager>.Instance.Play(m_audioClip);
                    // Nothing here clears this flag, so the sound plays only the first time for
                    // each instance.
                    m_activeCritical = true;
                    
                }
				m_alpha -= Time.deltaTime;
			}
			else
				m_alpha = 1f;
		}
		else
		{
			m_time = -1;
			m_prevTime = -1;
		}
	}
	
	public void Draw ()
	{
		if (SingletonManual<PauseManager>.Instance.IsPause())
			return;
		
		// -1 means there is no timer to show; 75 prints as 1:15 and 5 as 0:05.
		if(m_time != -1)
		{
			m_minutes = m_time / 60;
			m_seconds = m_time % 60;
			
			m_color = m_font.GetColor();
			
			
			if(m_time <= m_criticalTime)
				m_color = m_indicateColor;
			m_color.a = m_alpha;
			
			m_style.normal.textColor = m_color;
			
			if(m_seconds < 10)
				GUI.Label(m_rect, string.Empty + m_minutes + ":0" + m_seconds, m_style);
			else
				GUI.Label(m_rect, string.Empty + m_minutes + ":" + m_seconds, m_style);
		}
	}
	
	private void Indicate()
	{
	    m_alpha = 1f;
	}
}
