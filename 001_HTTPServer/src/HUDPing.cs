/*
 * Shows the multiplayer connection's ping and a bad-connection warning on the HUD, refreshing both
 * at most once per second. Tick runs a three-state machine. A ping in the red range shows both
 * labels. Any later ping outside the green range keeps the state at Bad. Once the ping is back in
 * green, the ping label hides after m_desapearTime seconds. Init must run before Tick or Draw,
 * because it places the ping label against the warning label and hides both.
 */
using UnityEngine;
using System;

[System.Serializable]
public class HUDPing {

	/// <summary>
	/// Milliseconds between refreshes. Because m_lastUpdate starts at DateTime.MinValue, the first
	/// Tick always refreshes.
	/// </summary>
	private const float m_updateTime = 1000;
    [SerializeField] private HUDLabel m_badConnectionLabel;
    [SerializeField] private HUDLabel m_pingLabel;
    [SerializeField] private Color m_greenPingColor = Color.green;
    [SerializeField] private Color m_yellowPingColor = Color.yellow;
    [SerializeField] private Color m_redPingColor = Color.red;
    /// <summary>
    /// Upper bounds are exclusive. With the defaults, a ping of 49 is green, 50 to 119 is yellow,
    /// and 120 or more is red.
    /// </summary>
    [SerializeField] private int m_yellowPingBounce = 50;
    [SerializeField] private int m_redPingBounce = 120;
	[Tooltip("In seconds")]
    [SerializeField] private int m_desapearTime = 8;
    // Internal
    private string m_pingLabelText = string.Empty;
	private DateTime m_lastUpdate = DateTime.MinValue;

    private enum ConnectionState
    {
        Good,
        Normal,
        Bad
    }
    
    private ConnectionState m_state = ConnectionState.Good;
    private DateTime m_lastBadPing = DateTime.MinValue;

    public void Init(Atlas atlas) 
    {
        m_pingLabelText = "lbl_realtime_ping_value".Translate();

        m_badConnectionLabel.Init();
        m_pingLabel.Init();

        // The ping label's rect is derived from the warning label's rect, so both labels must be
        // initialised first.
        Rect rect = m_pingLabel.GetRelativeRect(m_badConnectionLabel.GetRect());
        m_pingLabel.SetRect(rect);

        m_badConnectionLabel.SetVisible(false);
        m_pingLabel.SetVisible(false);
	}

    public void DeInit()
    {
	}
	
	public void Tick() 
    {
        // Connection info.
        if ((DateTime.Now - m_lastUpdate).TotalMilliseconds >= m_updateTime) 
        {
            // Update last ping time.
		    m_lastUpdate = DateTime.Now;
		
	
            // Update ping value
            m_pingLabel.SetColor(PingColor);
            m_pingLabel.SetText(string.Format(m_pingLabelText, PingValue));


		    // Change states.
		    if (m_state == ConnectionState.Good && PingColor == m_redPingColor) 
            {
                // Go to Bad state.
                m_state = ConnectionState.Bad;
                m_pingLabel.SetVisible(true);
                m_badConnectionLabel.SetVisible(true);
		    }
		    // Once out of Good, a yellow ping also counts as Bad, but the warning label below is
		    // shown only while the ping is red.
		    if (m_state != ConnectionState.Good) 
            {
                // From Bad state.
                if (PingColor == m_greenPingColor) 
                {
                    // If we was Bad update time and goto normal perhap.
                    if (m_state == ConnectionState.Bad) 
                    {	
					    m_state = ConnectionState.Normal;
					    m_lastBadPing = DateTime.Now;
				    }
				
			    } 
                else 
                {
				    m_state = ConnectionState.Bad;
			    }

                // From Normal state.
			    if (m_state == ConnectionState.Normal) 
                {
				    // Normal turns into Good only after a full m_desapearTime seconds without
				    // leaving green, counted from the first green refresh after Bad.
				    if ((DateTime.Now - m_lastBadPing).TotalSeconds >= m_desapearTime) 
                    {
					    m_state = ConnectionState.Good;
                        m_pingLabel.SetVisible(false);
				    }
			    }
			
			    m_badConnectionLabel.SetVisible(PingColor == m_redPingColor);
            }
        }
    }


    public void Draw() 
    {
        m_badConnectionLabel.Draw();
        m_pingLabel.Draw();
	}

	/// <summary>
	/// PingValue is read again on every access, so the checks within one Tick may see different
	/// pings.
	/// </summary>
	private Color PingColor 
    {
		get 
        {
		    if (PingValue < m_yellowPingBounce) 
            {
			    return m_greenPingColor;
		    } 
            else if (PingValue < m_redPingBounce) 
            {
			    return m_yellowPingColor;
		    } 
            else 
            {
			    return m_redPingColor;
		    }
		}
	}

    private int PingValue 
    { 
        get 
        { 
            return MultiPlayerManager.Instance.Connection.Ping; 
        }
    }
}
