/*
 * A HUD countdown shown as m:ss or as seconds alone. It has two time sources. With editor events
 * on, Init collects the scenario's TimerEvents and Tick shows the remaining time of the last one
 * that is started and visible. Otherwise StartTimer counts m_interval seconds down from Time.time.
 * Tick raises EventTimerStart once when a countdown begins (true for an editor event, false for
 * the own interval) and plays the clip once when the time reaches m_criticalTime. It raises
 * EventTimeEnd once when the countdown stops and sets m_currentTime back to -1, which hides the
 * timer in Draw.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SurvivalTimer  
{
	public SurvivalTimer()
	{
		m_currentTime = -1;
	}

	/// <summary>
	/// Copies the font as a new HUDFont, along with the interval, clip, position and size. The run
	/// state is reset, m_criticalTime goes back to 10 instead of being copied, and editor events
	/// are turned on.
	/// </summary>
	public SurvivalTimer(SurvivalTimer survivalTimer)
	{
		m_font = new HUDFont( survivalTimer.m_font );
		m_interval = survivalTimer.m_interval;
		m_audioClip = survivalTimer.m_audioClip;
		m_pos = survivalTimer.m_pos;
		m_wh = survivalTimer.m_wh;
		m_style = new GUIStyle();
		m_currentTime = -1;
		m_minutes = 0;
		m_seconds = 0;
		m_activeCritical = false;
		m_criticalTime = 10;
		m_isShowMinutes = true;
		m_isUseEditorEvents = true;
		m_isTimerStarted = false;
	}
	
	public void Init()
	{
		if( m_isUseEditorEvents )
		{
			m_timers = ScenarioManager.Instance.Events.GetEvents<TimerEvent>();
		}
		
		m_font.Init();
		
		// The rect is built from screen fractions, and the font is fitted against the sample text
		// "99:99".
		m_rect = new Rect(m_pos.x*Screen.width, m_pos.y*Screen.height, m_wh.x*Screen.width, m_wh.y*Screen.height);
		m_font.SetFont (m_rect, new GUIContent ("99:99"), ref m_style, -1f);
	}

	public void DeInit()
	{

	}

	public void Tick()
	{
		if( PauseManager.Instance.IsPause() )
		{
			return;
		}

		if( m_isUseEditorEvents )
		{
			// With editor events on and no list collected, Tick does nothing at all, including the
			// own countdown.
			if( m_timers == null )
			{
				return;
			}
			
			TimerEvent timerEvent = null;
			for( int i = 0; i < m_timers.Count; i++ )
			{
				if( m_timers[i].Started && m_timers[i].NeedShow )
				{
					timerEvent = m_timers[i];
	
					if( !m_isTimerStarted )
					{
						ActionExt.SafeInvoke( EventTimerStart, true );
						m_isTimerStarted = true;
					}
				}
			}

			if( timerEvent != null )
			{
				// Remaining time is truncated toward zero, e.g. 30 - 12.7 gives 17. The return
				// skips both the own countdown and the end check while an event is shown.
				m_currentTime = (int)(timerEvent.Interval - timerEvent.Time);

				if( m_currentTime <= m_criticalTime && !m_activeCritical )
				{
					SoundManager.Instance.Play( m_audioClip );
					m_activeCritical = true;
				}
				return;
			}
		}

		if (m_currentTime > 0)
		{
			if( !m_isTimerStarted )
			{
				ActionExt.SafeInvoke( EventTimerStart, false );
				m_isTimerStarted = true;
			}
			
			// Whole seconds since StartTimer, e.g. an interval of 60 started at 10.0 shows 45 at
			// 25.6. At zero or below, control falls through to the end handling.
			int timeDif = (int)(Time.time - m_timerStartTime);
			
			m_currentTime = m_interval - timeDif;

			if (m_currentTime > 0)
			{
				// m_activeCritical is cleared only by StartTimer, so the clip plays at most once
				// per start.
				if( m_currentTime <= m_criticalTime && !m_activeCritical )
				{
					SoundManager.Instance.Play( m_audioClip );
					m_activeCritical = true;
				}
				return;
			}
		}

		// Reached whenever no timer is running; EventTimeEnd fires once, when a timer stops.
		if( m_currentTime == -1 && !m_isTimerStarted )
		{
			return;
		}

		m_currentTime = -1;

		m_isTimerStarted = false;
		ActionExt.SafeInvoke( EventTimeEnd );
	}

	public void StartTimer()
	{
		m_activeCritical = false;
		m_currentTime = m_interval;
		m_timerStartTime = Time.time;
	}
	
	public void SetInterval( int seconds )
	{
		m_interval = seconds;
	}

	/// <summary>
	/// If a countdown had begun, the next Tick still sees m_isTimerStarted and raises EventTimeEnd.
	/// </summary>
	public void ResetTimer()
	{
		m_currentTime = -1;
	}

	public void Draw()
	{
		if( PauseManager.Instance.IsPause() )
		{
			return;
		}

		if (m_currentTime != -1)
		{
			// E.g. 125 gives 2 and 5, drawn as "2:05"; with minutes hidden it is drawn as "5".
			m_minutes = m_currentTime/60;
			m_seconds = m_currentTime%60;
			
			m_color = m_font.GetColor ();
			m_style.normal.textColor = m_color;

			if( m_seconds < 10 )
			{
				if( m_isShowMinutes )
				{
					m_timetText = string.Empty + m_minutes + ":0" + m_seconds;
				}
				else
				{
					m_timetText = m_seconds.ToString();
				}
				
			}
			else
			{
				if( m_isShowMinutes )
				{
					m_timetText = string.Empty + m_minutes + ":" + m_seconds;
				}
				else
				{
					m_timetText = m_seconds.ToString();
				}
			}
			
			GUI.Label( m_rect, m_timetText, m_style);
		}
	}
	
	/// <summary>
	/// Rebuilds the rect from the new fractions without changing m_pos, so GetPos still returns the
	/// serialized position.
	/// </summary>
	public void SetPercentPos(Vector2 pos)
	{
		m_rect.Set(pos.x*Screen.width, pos.y*Screen.height, m_wh.x*Screen.width, m_wh.y*Screen.height);
	}
	
	public Vector2 GetPos()
	{
		return m_pos;
	}

	public void SetTimerAlignment ( TextAnchor alignment )
	{
		m_style.alignment = alignment;
	}

	public bool IsShowMinutes
	{
		set { m_isShowMinutes = value; }
		get { return m_isShowMinutes; }
	}
	
	public bool IsUseEditorEvents
	{
		set { m_isUseEditorEvents = value; }
	}

	public int Interval
	{
		set { m_interval = value; }
		get { return m_interval; }
	}
	
	public System.Action EventTimeEnd;
	public System.Action<bool> EventTimerStart;

	/// <summary>
	/// Remaining seconds at or below which the clip plays.
	/// </summary>
	public int m_criticalTime = 10;

	[SerializeField]
	private AudioClip m_audioClip;

	[SerializeField]
	private int m_interval;

	[SerializeField]
	private Vector2 m_wh = new Vector2(0.2f,0.2f);

	private bool m_isTimerStarted;

	private float m_timerStartTime;
	private string m_timetText;
	private Rect m_rect;
	private Color m_color;
	public HUDFont m_font;
	public Vector2 m_pos;
	private int m_minutes;
	private int m_seconds;
	/// <summary>
	/// -1 means no countdown is running, and Draw shows nothing.
	/// </summary>
	private int m_currentTime = -1;
	private bool m_activeCritical;
	private GUIStyle m_style = new GUIStyle();
	/// <summary>
	/// Null unless Init ran with editor events on.
	/// </summary>
	List<TimerEvent> m_timers;
	private bool m_isShowMinutes = true;
	private bool m_isUseEditorEvents = true;
}
