/*
 * Animates an experience bar for the current profile. Init and the parameterless UpdateProgressBar
 * load the experience, threshold and level from Profile.Instance, and UpdateProgressBar(addedXp)
 * then moves the shown value, rolling into the next level once the threshold is reached. Draw
 * paints a background, a fill cropped to the current/threshold fraction, an "xp/threshold" label,
 * and a level badge whose number cross-fades with an arrow. Tick runs that cross-fade only after
 * SetActive(true) and a rollover have both happened.
 */
using UnityEngine;

[System.Serializable]
public class FrontendProgressBar
{
#region Fields

    [SerializeField]
    private HUDTextureWH	m_progressBar;

    [SerializeField]
    protected Vector2		m_levelPointPercentRect = new Vector2( 1, 1);

    [SerializeField]
    private float			m_backgroundAlpha;

    [SerializeField]
    private float			m_barAlpha;

    [SerializeField]
    private HUDTextureWH	m_levelRect;

    [SerializeField]
    private HUDFont			m_levelPointFont;

    [SerializeField]
    private HUDLabel		m_xpLabel;

    [SerializeField]
    private HUDTexture		m_levelArrow;

    [SerializeField]
    private float			m_blinkTime;

    private float			m_curArrowAlpha;

    private GUIStyle		m_style = new GUIStyle();

    private Rect			m_levelPointRect = new Rect();

    private Color			m_guiColor;

    private Color			m_tmpColor;


    private int				m_minusXp;

    private int				m_levelUpXp;

    private int				m_currentXp;

    private int				m_startXp;
    
    private int				m_level;

    private bool			m_levelUp;

    private bool			m_wasLevelTransition;

    private Rect			m_progressBarRect;

    private float			m_curTime;

#endregion
#region Methods

    public void Init( Atlas atlas)
    {
        m_progressBar.Init( atlas);
        m_xpLabel.Init();
        m_xpLabel.CalcFixedFont( "8");
        m_levelPointFont.Init();
        m_levelRect.Init( atlas);

        Profile profile = Profile.Instance;
        m_startXp = profile.GetExperience().GetExperience();
        m_levelUpXp = profile.GetExperience().GetExperianceForLevel();
        m_currentXp = m_startXp;

        m_levelArrow.Init( atlas);

        // The level-number style takes its color from the font asset, and SetLevel later fits the
        // font size to m_levelPointRect through this same style.
        m_style.normal.textColor = m_levelPointFont.GetColor();
        m_style.alignment = TextAnchor.MiddleLeft;

        // Draw resets GUI.color to this captured value, and m_tmpColor keeps these RGB values
        // while only its alpha is changed.
        m_guiColor = GUI.color;
        m_tmpColor = GUI.color;

        m_levelPointRect = m_levelRect.GetRect().ScaleCenter( m_levelPointPercentRect);

        SetLevel( profile.GetExperience().GetLevel());
    }

    public void SetActive( bool levelUp)
    {
        Profile profile = Profile.Instance;

        m_levelUp = levelUp;
        // With levelUp set, the threshold is read for one level below the profile's current level
        // rather than through the default overload.
        if ( m_levelUp)
            m_levelUpXp = profile.GetExperience().GetExperianceForLevel( profile.GetExperience().GetLevel() - 1);
        else
            m_levelUpXp = profile.GetExperience().GetExperianceForLevel();

        // With alpha 0 the arrow is hidden and the level number fully shown until Tick starts the
        // blink.
        m_curTime = 0;
        m_curArrowAlpha = 0;
    }

    public void SetLevel( int level)
    {
        m_level = level;

        m_levelPointFont.SetFont( m_levelPointRect, new GUIContent( m_level.ToString()), ref m_style);
    }

    public void Tick()
    {
        if ( m_levelUp && m_wasLevelTransition)
        {
            // Alpha falls from 1 to 0 over the first m_blinkTime, rises from 0 to 1 over the
            // second, then the timer restarts; with m_blinkTime 0.5, both t 0.25 and t 0.75 give
            // 0.5.
            m_curTime += Time.deltaTime;
            if ( m_curTime > m_blinkTime * 2)
                m_curTime = 0;
            else
            if ( m_curTime > m_blinkTime)
                m_curArrowAlpha = ( m_curTime - m_blinkTime) / m_blinkTime;
            else
                m_curArrowAlpha = 1 - m_curTime / m_blinkTime;
        }
    }

    public void UpdateProgressBar( int addedXp)
    {
        Profile profile = Profile.Instance;

        // Example: start 80, threshold 100 and addedXp 30 give 110, a rollover, with m_minusXp =
        // 30 - 10 = 20; a later call with addedXp 35 then gives 0 + 35 - 20 = 15 into the new
        // level.
        m_currentXp = m_startXp + addedXp - m_minusXp;
        if ( m_currentXp >= m_levelUpXp)
        {
            m_wasLevelTransition = true;

            SetLevel( m_level + 1);

            m_startXp = 0;

            m_minusXp = addedXp - ( m_currentXp - m_levelUpXp);

            // At most one level is crossed per call; anything still above the new threshold is
            // checked again on the next call.
            m_levelUpXp = profile.GetExperience().GetExperianceForLevel();
        }
    }

    public void UpdateProgressBar()
    {
        Profile profile = Profile.Instance;

        m_startXp = profile.GetExperience().GetExperience();
        m_levelUpXp = profile.GetExperience().GetExperianceForLevel();
        m_currentXp = m_startXp;
        m_minusXp = 0;
        m_wasLevelTransition = false;
        m_curTime = 0;
        m_curArrowAlpha = 0;

        SetLevel( profile.GetExperience().GetLevel());
    }

    public void Draw()
    {
        //back
        m_tmpColor.a = m_backgroundAlpha;
        GUI.color = m_tmpColor;

        m_progressBar.Draw();

        //bar
        m_tmpColor.a = m_barAlpha;
        GUI.color = m_tmpColor;

        Rect rect = m_progressBar.GetRect();
        // BeginGroup clips to the filled width, and the texture is then drawn at its full width
        // from the group's origin, so the fill is cropped instead of squashed.
        rect.width *= (float)m_currentXp / m_levelUpXp;

        GUI.BeginGroup( rect);

        rect.x = rect.y = 0;
        rect.width = m_progressBar.GetRect().width;

        m_progressBar.Draw( rect);

        GUI.color = m_guiColor;
        GUI.EndGroup();

        //label
        m_xpLabel.Draw( m_currentXp + "/" + m_levelUpXp, false);

        //arrow level
        m_levelRect.Draw();

        m_tmpColor.a = m_curArrowAlpha;
        GUI.color = m_tmpColor;
        m_levelArrow.Draw();

        //label level
        m_tmpColor.a = 1 - m_curArrowAlpha;
        GUI.color = m_tmpColor;

        GUI.Label( m_levelPointRect, m_level.ToString(), m_style);
        
        GUI.color = m_guiColor;
    }

#endregion
}
