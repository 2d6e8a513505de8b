/*
 * Runs a match HUD that shows both sides' names, avatars, scores, a timer and an enemy health bar.
 * Depending on mode it adds a between-waves label (survival), a knockdown countdown while the
 * player is fainted, and a multiplier gauge (glory). Init sets up the widgets and subscribes
 * handlers to session, timeline, timer, opponent and faint events. DeInit removes the same
 * subscriptions, checking the game mode the same way, so the two form a pair. Tick and Draw
 * advance and render the widgets and return early while paused. PrepareGameEnd freezes the score
 * labels, and SetActiveInGameEnd releases them with the last recorded scores.
 */
#define MP_CLIENT

using System.Diagnostics;
using System;
using UnityEngine;

using ConditionalAttribute = System.Diagnostics.ConditionalAttribute;

[Serializable]
public class HUDSurvivalMode
{

    [SerializeField]
	private HUDLabel			m_playerName;
    [SerializeField]
	private HUDLabel			m_enemyName;
    [SerializeField]
	private HUDLabel			m_playerPoints;
    [SerializeField]
	private HUDLabel			m_enemyPoints;
    [SerializeField]
	private SurvivalTimer		m_timer;

    [SerializeField]
	private HUDSurvivalMode.BackgroundsSetup m_backgroundsSetup;
    [SerializeField]
	private HUDSurvivalMode.BetweenWavesLabelSetup m_betweenWavesLabelSetup;
    [SerializeField]
	private HUDSurvivalMode.KnockdownSetup m_knockdownSetup;
    [SerializeField]
	private HUDSurvivalMode.MultiCoefHUDFieldSetup m_multiCoefHUDFieldSetup;

    [SerializeField]
	private HUDTextureWH		m_lightning;

    [SerializeField]
	private SurvivalEnemyHealthBar m_survivalEnemyHealshBar;

    [SerializeField]
	private HUDAvatar m_playerAvatar;
    [SerializeField]
	private HUDAvatar m_enemyAvatar;
	
	/// <summary>
	/// While true, the score handlers still record incoming points but leave the labels unchanged.
	/// </summary>
	private bool				  m_isPrepareGameEnd;
	/// <summary>
	/// Gates DrawGameEnd; PrepareGameEnd sets it and SetActiveInGameEnd sets it to the caller's
	/// value.
	/// </summary>
	private bool				  m_isNeedDrawGameEnd;
	/// <summary>
	/// Latest player score from the timeline event, kept even while labels are frozen so
	/// SetActiveInGameEnd can replay it.
	/// </summary>
	private int					m_playerGameEndPoints;
	private int					m_enemyGameEndPoints;

    /// <summary>
    /// Default instance used as the enemy bar outside survival mode.
    /// </summary>
    [SerializeField]
	private EnemyHealthBar m_gloryEnemyHealthBar = new EnemyHealthBar();
	/// <summary>
	/// Points at either the survival bar or the glory bar, chosen in Init; Draw, Tick and DeInit
	/// call through it, so Init must run first.
	/// </summary>
	private HealthBar m_enemyHealthBar;

	/// <summary>
	/// Assigned only in glory mode, and only dereferenced by code paths that run in that mode.
	/// </summary>
	private TimeShiftSessionGlory m_glorySession;

    /// <summary>
    /// Calls to Log are removed at compile time unless DEBUG_LOG_HUDSURVIVAL is defined.
    /// </summary>
    [Conditional("DEBUG_LOG_HUDSURVIVAL")]
    private void Log(string message)
    {
    }

	/// <summary>
	/// Each widget's Init runs before its text is set. The handlers subscribed here are removed in
	/// DeInit, and the mode checks there match the ones here.
	/// </summary>
	public void Init(Atlas atlas)
	{
		OnlineSettings settings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();

        m_playerName.Init();
        m_playerName.CalcFixedFont("8");
        m_playerName.SetText(settings.PlayerName, true);

        m_playerPoints.Init();
        m_playerPoints.CalcFixedFont("8");

        // The avatar is keyed by the online player id, with an empty second argument.
        m_playerAvatar.Init(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId, string.Empty);

        m_enemyName.Init();
        m_enemyName.CalcFixedFont("8");

        m_enemyPoints.Init();
        m_enemyName.CalcFixedFont("8");

        // Fills the enemy name and avatar now if the opponent is already loaded, otherwise later
        // from the load event.
        InitOpponentInfo();

        m_lightning.Init(atlas);
        m_backgroundsSetup.Init(atlas);

        // Starting scores are written with plain ToString, so they have no digit grouping; later
        // updates go through GetFormattedPoints.
        m_playerPoints.SetText(SingletonGameObject<TimeShiftManager>.Instance.CurSession.PlayerTimeLine.CurScore.ToString(), true);
        m_enemyPoints.SetText(SingletonGameObject<TimeShiftManager>.Instance.CurSession.OpponentTimeLine.CurScore.ToString(), true);

        // From here on, score changes on either timeline refresh the point labels and the cached
        // end-of-game values.
        SingletonGameObject<TimeShiftManager>.Instance.CurSession.OpponentTimeLine.EventScoreChanged += OnEnemyPointsChanged;
        SingletonGameObject<TimeShiftManager>.Instance.CurSession.PlayerTimeLine.EventScoreChanged += OnPlayerPointsChanged;

        m_timer.Init();

        m_betweenWavesLabelSetup.Init();
        m_knockdownSetup.Init();

        m_multiCoefHUDFieldSetup.Init(atlas);

        m_timer.EventTimerStart += OnTimerStart;

        // Only survival sessions raise the wave events, and only survival uses the dedicated
        // survival health bar.
        if (EnumHelpers.IsSurvival(SingletonGameObject<TimeShiftManager>.Instance.GetGameMode()))
        {
            SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().EventStartGame += OnStartGame;
            SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().EventWaveEnded += OnWaveEnded;

            m_enemyHealthBar = m_survivalEnemyHealshBar;
        }
        else
        {
            // Every non-survival mode, glory included, falls back to the serialized default bar.
            m_enemyHealthBar = m_gloryEnemyHealthBar;

        }

        m_enemyHealthBar.Init(atlas);

        // Shows and hides the knockdown overlay as the local player's faint mode toggles.
        SingletonManual<CharacterManager>.Instance.GetPlayer().GetLocomotion().GetModeFaint().EventFaintActiveChange += OnFaintActiveChange;

        if (EnumHelpers.IsGlory(SingletonGameObject<TimeShiftManager>.Instance.GetGameMode()))
        {
            m_glorySession = SingletonGameObject<TimeShiftManager>.Instance.GetSessionGlory();

            // The cast assumes a glory session's player timeline is the glory collector; any other
            // type throws InvalidCastException here.
            TimeShiftTimeLineCollectorGlory timeLine = (TimeShiftTimeLineCollectorGlory)m_glorySession.PlayerTimeLine;

            timeLine.EventMultiplierUpdated += OnMultiplierUpdated;
            timeLine.EventCurrentBorderPointsUpdated += OnCurrentBorderPointsUpdated;

            m_glorySession.EventSessionEnded += OnSessionEnded;
        }
	}

	public void InitSelectableItems(UIJoystickProcessor processor)
	{
	}
	
	public void DeInitSelectableItems(UIJoystickProcessor processor)
	{
	}

    /// <summary>
    /// When the glory session ends, the gauge stops listening to the timeline; the
    /// EventSessionEnded subscription itself is removed only in DeInit.
    /// </summary>
    public void OnSessionEnded()
    {
        TimeShiftTimeLineCollectorGlory timeLine = (TimeShiftTimeLineCollectorGlory)m_glorySession.PlayerTimeLine;

        timeLine.EventMultiplierUpdated -= OnMultiplierUpdated;
        timeLine.EventCurrentBorderPointsUpdated -= OnCurrentBorderPointsUpdated;
    }

    /// <summary>
    /// The current border points are passed through as the gauge's filled segment count.
    /// </summary>
    public void OnCurrentBorderPointsUpdated(int points)
    {
        m_multiCoefHUDFieldSetup.Refresh(points);
    }

    /// <summary>
    /// Handles a new multiplier level: the gauge gets a new segment count, and its fill restarts
    /// from empty or, on a drop, from half the previous fill.
    /// </summary>
    public void OnMultiplierUpdated(int multiplier, float border, bool isLastLevel)
    {
        // Must be read before the setter below overwrites the stored multiplier.
        bool isLow = multiplier < m_multiCoefHUDFieldSetup.Multiplier;
        m_multiCoefHUDFieldSetup.Multiplier = multiplier;
        // The border is truncated to a whole segment count, e.g. 12.7 gives 12. On a drop, Reset
        // keeps the old fill state.
        m_multiCoefHUDFieldSetup.Reset((int)border, isLastLevel, isLow);
        // Trace for a drop with 6 filled segments: the forced refresh halves 6 to 3 and, because
        // the setter flagged a low level, redraws the fill at 3 segments at once. On a rise Reset
        // zeroed the segments, so the gauge ends empty.
        m_multiCoefHUDFieldSetup.Refresh(0, true);
    }

    /// <summary>
    /// The between-waves label is shown when the timer start is flagged as an editor activation,
    /// and only in survival.
    /// </summary>
    private void OnTimerStart(bool isEditorActivation)
    {
        if (isEditorActivation && SingletonGameObject<GameManager>.Instance.IsSurvival())
        {
            m_betweenWavesLabelSetup.IsActivated = true;
        }
    }

    /// <summary>
    /// The first wave is always shown as 1, e.g. "&lt;translated text&gt; 1/5" with five waves. The
    /// label is only updated here, not activated.
    /// </summary>
    private void OnStartGame(CharacterHuman.ArmingType armnigType, StartWavesAction curWave)
    {
        int startWaveNum = 1;
        int numberOfWaves = curWave.GetQuantityOfWaves();

        m_betweenWavesLabelSetup.BetweenWaveLabel.SetText(m_betweenWavesLabelSetup.BetweenWaveLabel.GetID().Translate() + " " + startWaveNum.ToString() + "/" + numberOfWaves.ToString(), true);
    }

    private void OnFaintActiveChange(bool isFaint)
    {
        m_knockdownSetup.IsActivated = isFaint;
    }

    /// <summary>
    /// Shows the wave count and starts the pause timer before the next wave.
    /// </summary>
    private void OnWaveEnded(int finishedWaveNumber, CharacterHuman.ArmingType nextWaveType, StartWavesAction curWave)
    {
        // The displayed number is one more than the value received, e.g. 2 is shown as 3/5.
        ++finishedWaveNumber;
        int numberOfWaves = curWave.GetQuantityOfWaves();

        m_betweenWavesLabelSetup.BetweenWaveLabel.SetText(m_betweenWavesLabelSetup.BetweenWaveLabel.GetID().Translate() + " " + finishedWaveNumber + "/" + numberOfWaves, true);
        m_betweenWavesLabelSetup.IsActivated = true;

        // The pause length is truncated to whole seconds, e.g. 7.9 becomes 7.
        m_timer.SetInterval((int)curWave.GetSecondsBetwenWaves());
        m_timer.StartTimer();
    }

    /// <summary>
    /// The score is stored before the freeze check so the value survives until SetActiveInGameEnd
    /// replays it.
    /// </summary>
    private void OnPlayerPointsChanged(int points)
    {
        m_playerGameEndPoints = points;

        if (m_isPrepareGameEnd)
        {
            return;
        }
        
        m_playerPoints.SetText(GetFormattedPoints(m_playerGameEndPoints), true);
    }

    private void OnEnemyPointsChanged(int points)
    {
        m_enemyGameEndPoints = points;

        if (m_isPrepareGameEnd)
        {
            return;
        }

        m_enemyPoints.SetText(GetFormattedPoints(m_enemyGameEndPoints), true);
    }

    /// <summary>
    /// Groups digits in threes with spaces, building the string from the lowest digit up. Trace
    /// 1234567: after 567 a space is added because 1234 remains, and after 234 another because 1
    /// remains, giving "1 234 567". For 100, no space is added, since only the digit 1 is left when
    /// the third digit is reached.
    /// </summary>
    public static string GetFormattedPoints(int points)
    {
        // Zero needs its own case because the loop below would produce an empty string. Negative
        // values skip the loop and also return an empty string.
        if (points == 0)
        {
            return "0";
        }

        string _result = string.Empty;
        int _orderCount = 0;

        while (points >= 1)
        {
            _result = (points % 10) + _result;
            _orderCount++;

            if (_orderCount == 3)
            {
                _orderCount = 0;
                // Before the division, points >= 10 means at least one more digit will follow, so
                // a separator goes in only between groups and never leads.
                if (points >= 10)
                {
                    _result = " " + _result;
                }
            }
            points = points / 10;
        }

        return _result;
    }

	/// <summary>
	/// Handles both an opponent already loaded and one still loading.
	/// </summary>
	private void InitOpponentInfo()
	{
		TimeShiftOpponent opp = SingletonGameObject<TimeShiftManager>.Instance.Opponent;
		
		if (opp.IsValid)
		{
			OnOpponentLoaded(opp);
		}
		else
		{
			opp.EventOpponentLoaded += OnOpponentLoaded;
		}
	}

	private void OnOpponentLoaded(TimeShiftOpponent opp)
	{
		// Unsubscribing first makes the handler run once per subscription. It is also harmless on
		// the direct call path, where no subscription exists.
		opp.EventOpponentLoaded -= OnOpponentLoaded;
        m_enemyName.SetText(opp.NickName, true);

        m_enemyAvatar.Init(opp.UserID, string.Empty);
	}
#region NGUI Drawing and Updating

	/// <summary>
	/// Widgets paint in call order, so backgrounds come first and the overlays last, on top.
	/// </summary>
	public void Draw()
	{
		if (SingletonManual<PauseManager>.Instance.IsPause())
		{
            return;
        }

        m_backgroundsSetup.Draw();
        m_playerName.Draw();
		m_playerPoints.Draw();
        m_playerAvatar.Draw();

		m_enemyName.Draw();
		m_enemyPoints.Draw();
        m_enemyAvatar.Draw();

		m_lightning.Draw();

		m_enemyHealthBar.Draw();
		m_timer.Draw();

        // The multiplier gauge is drawn only in glory mode and is hidden while the knockdown
        // overlay is up.
        if (SingletonGameObject<TimeShiftManager>.Instance.GetGameMode() == TimeShiftManager.GameMode.Glory && !m_knockdownSetup.IsActivated)
        {
            m_multiCoefHUDFieldSetup.Draw();
        }

        m_betweenWavesLabelSetup.Draw();
        m_knockdownSetup.Draw();
	}

	/// <summary>
	/// Game-end view: only backgrounds, names, points, avatars and the lightning texture, without
	/// the health bar, timer or overlays.
	/// </summary>
	public void DrawGameEnd()
	{
		if(SingletonManual<PauseManager>.Instance.IsPause() || !m_isNeedDrawGameEnd)
		{
            return;
        }

		m_backgroundsSetup.Draw();

        m_playerName.Draw();
		m_playerPoints.Draw();
        m_playerAvatar.Draw();

		m_enemyName.Draw();
		m_enemyPoints.Draw();
        m_enemyAvatar.Draw();

		m_lightning.Draw();
	}

	/// <summary>
	/// Enemy bar, timer and overlays advance only while unpaused.
	/// </summary>
	public void Tick()
	{
		if(SingletonManual<PauseManager>.Instance.IsPause())
		{
            return;
        }

        m_enemyHealthBar.Tick();
        m_timer.Tick();

        // The gauge's fill and sun animation freeze while knocked down, then resume where they
        // stopped.
        if (SingletonGameObject<TimeShiftManager>.Instance.GetGameMode() == TimeShiftManager.GameMode.Glory && !m_knockdownSetup.IsActivated)
        {
            m_multiCoefHUDFieldSetup.Tick();
        }

        m_betweenWavesLabelSetup.Tick();
        m_knockdownSetup.Tick();
    }

	#endregion NGUI Drawing and Updating
    /// <summary>
    /// Clears the freeze and replays the stored scores through the normal handlers, so the labels
    /// catch up with the scores received while frozen.
    /// </summary>
    public void SetActiveInGameEnd(bool value)
	{
		m_isPrepareGameEnd		= false;
		m_isNeedDrawGameEnd		= value;
		
		// Runs after the flag is cleared, so the handlers pass the freeze check and write the
		// labels.
		OnPlayerPointsChanged(m_playerGameEndPoints);
		OnEnemyPointsChanged(m_enemyGameEndPoints);
	}

	/// <summary>
	/// Draws at game end and freezes the score labels at their current text until
	/// SetActiveInGameEnd.
	/// </summary>
	public void PrepareGameEnd()
	{
		m_isNeedDrawGameEnd		= true;
		m_isPrepareGameEnd		= true;
	}

	/// <summary>
	/// Mirrors Init. The mode checks must give the same answers as they did in Init, or handlers
	/// stay attached or removals miss.
	/// </summary>
	public void DeInit()
	{
		m_enemyHealthBar.DeInit();

		SingletonGameObject<TimeShiftManager>.Instance.CurSession.OpponentTimeLine.EventScoreChanged -= OnEnemyPointsChanged;
		SingletonGameObject<TimeShiftManager>.Instance.CurSession.PlayerTimeLine.EventScoreChanged -= OnPlayerPointsChanged;

		// Matches the survival subscriptions made in Init.
		if(EnumHelpers.IsSurvival(SingletonGameObject<TimeShiftManager>.Instance.GetGameMode()))
		{
			SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().EventStartGame -= OnStartGame;
			SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().EventWaveEnded -= OnWaveEnded;
		}

		SingletonManual<CharacterManager>.Instance.GetPlayer().GetLocomotion().GetModeFaint().EventFaintActiveChange -= OnFaintActiveChange;

		m_timer.EventTimerStart -= OnTimerStart;

		if(EnumHelpers.IsGlory(SingletonGameObject<TimeShiftManager>.Instance.GetGameMode()))
		{
			m_glorySession.EventSessionEnded -= OnSessionEnded;
		}

		m_timer.DeInit();

        m_playerAvatar.DeInit();
        m_enemyAvatar.DeInit();
    }

    public HUDLabel PlayerNameLabel
    {
        get
        {
            return m_playerName;
        }
    }

    public HUDLabel EnemyNameLabel
    {
        get
        {
            return m_enemyName;
        }
    }

    public HUDLabel PlayerPointsLabel
    {
        get
        {
            return m_playerPoints;
        }
    }

    public HUDLabel EnemyPointsLabel
    {
        get
        {
            return m_enemyPoints;
        }
    }

    public HUDAvatar PlayerAvatar
    {
        get
        {
            return m_playerAvatar;
        }
        set
        {
            m_playerAvatar = value;
        }
    }

    public HUDAvatar EnemyAvatar
    {
        get
        {
            return m_enemyAvatar;
        }
        set
        {
            m_enemyAvatar = value;
        }
    }

    /// <summary>
    /// Always returns the survival bar, even when another mode's bar is in use.
    /// </summary>
    public SurvivalEnemyHealthBar EnemyHealthBar
    {
        get
        {
            return m_survivalEnemyHealshBar;
        }
    }

    /// <summary>
    /// Two side backgrounds, with the side that has more points tinted.
    /// </summary>
    [Serializable]
    private class BackgroundsSetup
    {
        [SerializeField]
        private HUDTextureWH m_enemyBackground;
        [SerializeField]
        private HUDTextureWH m_playerBackground;

        [SerializeField]
        private Color m_playerMorePointsColor;
        [SerializeField]
        private Color m_enemyMorePointsColor;

        public void Init(Atlas atlas)
        {
            m_enemyBackground.Init(atlas);
            m_playerBackground.Init(atlas);
        }

        /// <summary>
        /// Scores are read live from the session on every draw, so the tint keeps following the
        /// real scores even while the labels are frozen.
        /// </summary>
        public void Draw()
        {
            int enemyPoints = SingletonGameObject<TimeShiftManager>.Instance.CurSession.OpponentTimeLine.CurScore;
            int playerPoints = SingletonGameObject<TimeShiftManager>.Instance.CurSession.PlayerTimeLine.CurScore;

            // GUI.color is global state, so it is saved and restored before the trailing side
            // draws, keeping the tint to one background.
            Color defaultColor = GUI.color;

            if (playerPoints > enemyPoints)
            {
                GUI.color = m_playerMorePointsColor;
                m_playerBackground.Draw();
                GUI.color = defaultColor;
                m_enemyBackground.Draw();
            }
            else if (playerPoints < enemyPoints)
            {
                GUI.color = m_enemyMorePointsColor;
                m_enemyBackground.Draw();
                GUI.color = defaultColor;
                m_playerBackground.Draw();
            }
            else
            {
                // On a tie both backgrounds use whatever GUI.color is current.
                m_playerBackground.Draw();
                m_enemyBackground.Draw();
            }
        }
    }

    /// <summary>
    /// A label with a drop shadow that fades in, holds, fades out and then hides itself, timed from
    /// the moment IsActivated is set.
    /// </summary>
    [Serializable]
    private class BetweenWavesLabelSetup
    {
        [SerializeField]
        private HUDLabel m_betweenWaveLabel;
        [SerializeField]
        private float m_fadeInTime;
        [SerializeField]
        private float m_fadeOuTime;
        [SerializeField]
        private float m_totalViewTime;

        [SerializeField]
        private Color m_shadowColor;
        [SerializeField]
        private Vector2 m_shadowOffset;

        /// <summary>
        /// Positions are fractions of the screen size, converted to pixels on every draw so they
        /// follow resolution changes.
        /// </summary>
        private Vector2 m_mainLabelPositions;
        private Vector2 m_shadowPositions;
        private bool m_isActivated;
        private float m_startTime;

        private Color m_normalColor;
        private Color m_currentColor;

        /// <summary>
        /// The designed position is captured before the label's Init, and the shadow position is
        /// that position shifted by the offset, in the same fractional units.
        /// </summary>
        public void Init()
        {
            m_mainLabelPositions = m_betweenWaveLabel.GetPos();
            m_shadowPositions = m_mainLabelPositions;
            m_shadowPositions.x += m_shadowOffset.x;
            m_shadowPositions.y += m_shadowOffset.y;

            m_betweenWaveLabel.Init();
        }

        /// <summary>
        /// Draws the shadow pass first and then the main pass, moving the one label between them,
        /// and leaves GUI.color at the color captured on activation.
        /// </summary>
        public void Draw()
        {
            if (!m_isActivated)
            {
                return;
            }

            // The shadow uses its serialized color with the base color's alpha, not the faded
            // alpha of the main pass.
            m_shadowColor.a = m_normalColor.a;
            GUI.color = m_shadowColor;

            m_betweenWaveLabel.SetPos(m_shadowPositions.x * Screen.width, m_shadowPositions.y * Screen.height);
            m_betweenWaveLabel.Draw();

            GUI.color = m_currentColor;

            m_betweenWaveLabel.SetPos(m_mainLabelPositions.x * Screen.width, m_mainLabelPositions.y * Screen.height);
            m_betweenWaveLabel.Draw();

            GUI.color = m_normalColor;
        }

        /// <summary>
        /// Sets the main pass's alpha from the time since activation; between the fade windows it
        /// keeps its last value.
        /// </summary>
        public void Tick()
        {
            if (!m_isActivated)
            {
                return;
            }

            float timeElapsed = Time.time - m_startTime;

            // The label is hidden only once the elapsed time passes the total view time.
            if (timeElapsed > m_totalViewTime)
            {
                m_isActivated = false;
            }

            // Fade-in alpha is linear, e.g. fade-in 0.5 s and 0.25 s elapsed gives alpha 0.5.
            if (timeElapsed < m_fadeInTime)
            {
                float alfa = timeElapsed / m_fadeInTime;
                m_currentColor.a = alfa;

            }
            // In the final fade-out window, alpha is the time remaining, e.g. total 3 s and 2.6 s
            // elapsed gives 0.4.
            if (m_totalViewTime - m_fadeOuTime <= timeElapsed && timeElapsed <= m_totalViewTime)
            {
                float alfa = m_totalViewTime - timeElapsed;
                m_currentColor.a = alfa;
            }
        }

        public HUDLabel BetweenWaveLabel
        {
            get
            {
                return m_betweenWaveLabel;
            }
        }

        /// <summary>
        /// Any assignment, even false, restarts the clock and takes the current GUI.color as both
        /// base and current color.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                return m_isActivated;
            }
            set
            {
                m_startTime = Time.time;
                m_isActivated = value;
                m_normalColor = m_currentColor = GUI.color;
            }
        }
    }

    /// <summary>
    /// Knockdown label and seconds-only countdown, both with a drop shadow, active from faint start
    /// until the timer ends or faint clears.
    /// </summary>
    [Serializable]
    private class KnockdownSetup
    {
        [SerializeField]
        private HUDLabel m_knockdownLabel;
        [SerializeField]
        private SurvivalTimer m_timer;
        [SerializeField]
        private TextAnchor m_timerAlignment = TextAnchor.MiddleCenter;

        [SerializeField]
        private Color m_shadowColor;
        [SerializeField]
        private Vector2 m_shadowOffset;

        private bool m_IsActivated;
        private Vector2 m_mainLabelPositions;
        private Vector2 m_mainTimerPositions;
        private Vector2 m_shadowLabelPositions;
        private Vector2 m_shadowTimerPositions;
        private Color m_normalColor;

        /// <summary>
        /// Positions are captured before the widgets' Init. This timer is separate from the outer
        /// HUD timer and has editor events turned off.
        /// </summary>
        public void Init()
        {
            m_mainLabelPositions = m_knockdownLabel.GetPos();
            m_mainTimerPositions = m_timer.GetPos();

            m_shadowLabelPositions = m_mainLabelPositions;
            m_shadowLabelPositions.x += m_shadowOffset.x;
            m_shadowLabelPositions.y += m_shadowOffset.y;

            m_shadowTimerPositions = m_mainTimerPositions;
            m_shadowTimerPositions.x += m_shadowOffset.x;
            m_shadowTimerPositions.y += m_shadowOffset.y;

            m_knockdownLabel.Init();
            m_timer.IsUseEditorEvents = false;
            m_timer.Init();
            m_timer.IsShowMinutes = false;
            m_timer.SetTimerAlignment(m_timerAlignment);

            // When the countdown reaches its end, the overlay turns itself off without resetting
            // the timer.
            m_timer.EventTimeEnd += OnTimeEnd;
        }

        public void OnTimeEnd()
        {
            m_IsActivated = false;
        }

        /// <summary>
        /// Draws the shadow pass, then the main pass with the color captured on activation. The
        /// timer takes fractional positions through SetPercentPos.
        /// </summary>
        public void Draw()
        {
            if (!m_IsActivated)
            {
                return;
            }

            GUI.color = m_shadowColor;

            m_knockdownLabel.SetPos(m_shadowLabelPositions.x * Screen.width, m_shadowLabelPositions.y * Screen.height);
            m_knockdownLabel.Draw();

            m_timer.SetPercentPos(m_shadowTimerPositions);
            m_timer.Draw();

            GUI.color = m_normalColor;
            
            m_knockdownLabel.SetPos(m_mainLabelPositions.x * Screen.width, m_mainLabelPositions.y * Screen.height);
            m_knockdownLabel.Draw();

            m_timer.SetPercentPos(m_mainTimerPositions);
            m_timer.Draw();
        }

        public void Tick()
        {
            if (!m_IsActivated)
            {
                return;
            }

            m_timer.Tick();
        }

        /// <summary>
        /// Turning on captures GUI.color and starts the countdown, and turning off resets it. The
        /// flag is stored after the timer call.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                return m_IsActivated;
            }
            set
            {
                if (value)
                {
                    m_normalColor = GUI.color;
                    m_timer.StartTimer();
                }
                else
                {
                    m_timer.ResetTimer();
                }

                m_IsActivated = value;
            }
        }
    }

    /// <summary>
    /// Vertical multiplier gauge: a frame texture and a filling texture clipped by a GUI group
    /// whose top edge moves up as segments fill, plus a sun animation when the multiplier rises.
    /// </summary>
    [Serializable]
    private class MultiCoefHUDFieldSetup
    {
        [SerializeField]
        private HUDLabel m_multiplierLabel = new HUDLabel();
        [SerializeField]
        private HUDLabel m_XLabel = new HUDLabel();
        [SerializeField]
        private HUDTexture m_frameTexture = new HUDTexture();
        [SerializeField]
        private HUDTexture m_fillingTexture = new HUDTexture();
        [SerializeField]
        private float m_borderCoef;
        [SerializeField]
        private float m_sunAnimationSpeed = 0.02f;
        [SerializeField]
        private float m_delayFillingSegmentTime;
        [SerializeField]
        private float m_FVDelaySegmentTimeCoef = 0.1f;
        [SerializeField]
        private HudAnimation m_sun;
        private bool m_isLastLevel;
        private bool m_isLowLevel;

        //Filling
        private float m_currentYOffSet;
        /// <summary>
        /// m_yOffset is the committed fill height in pixels and m_currentYOffSet the part of the
        /// running animation already shown.
        /// </summary>
        private float m_yOffset;
        private int m_currentSegments;

        /// <summary>
        /// Height and duration queued for the running fill animation; both return to zero when it
        /// finishes.
        /// </summary>
        private float m_fillingHeight;

        private float m_currentFillingTime;
        private float m_fillingTime;
        private bool m_isFilling;

        private int m_quantityOfSegments;

        private Rect m_groupRect;

        private bool m_isSunAnimationPlaying;
        private int m_multiplier;
        private Vector2 m_fillingTextureCoord;
        private float m_startFillingSegmentTime;
        private float m_borderHeight;
        private int m_sunAnimFrame;
        private float m_sunAnimationTime;

        public void Init(Atlas atlas)
        {
            Multiplier = 1;
            m_fillingTexture.Init(atlas);
            m_frameTexture.Init(atlas);

            m_XLabel.Init();
            m_XLabel.SetText("x", true);
            m_multiplierLabel.Init();
            m_multiplierLabel.CalcFixedFont("8");

            m_sun.Init(atlas);

            // Inset at the top and bottom of the frame, scaled with screen width, e.g. coefficient
            // 0.01, width 1280 and size coefficient 2 give 6.4 px.
            m_borderHeight = m_borderCoef * Screen.width / m_frameTexture.GetSizeCoef();

            m_fillingTextureCoord = Vector2.zero;
        }

        /// <summary>
        /// Inside GUI.BeginGroup, the filling texture is positioned relative to m_groupRect and
        /// clipped to it, so moving the group's top reveals more or less of the fill.
        /// </summary>
        public void Draw()
        {
            m_frameTexture.Draw();

            GUI.BeginGroup(m_groupRect);
            m_fillingTexture.Draw();
            GUI.EndGroup();

            m_XLabel.Draw();
            m_multiplierLabel.Draw();

            if (m_isSunAnimationPlaying)
            {
                m_sun.Draw(m_sunAnimFrame);
            }
        }

        /// <summary>
        /// Advances the sun animation and eases the fill toward its target height.
        /// </summary>
        public void Tick()
        {
            if (m_isSunAnimationPlaying)
            {
                m_sunAnimationTime += Time.deltaTime;
                // m_sunAnimationSpeed is seconds per frame; the leftover time is dropped when a
                // frame advances.
                if (m_sunAnimationTime > m_sunAnimationSpeed)
                {
                    m_sunAnimFrame++;
                    m_sunAnimationTime = 0f;

                    if (m_sunAnimFrame == m_sun.GetFrameCount())
                    {
                        m_isSunAnimationPlaying = false;

                        // After the last level's sun animation the clip group covers the whole
                        // frame with the texture at its origin, so the gauge shows full.
                        if (m_isLastLevel)
                        {
                            m_groupRect = m_frameTexture.GetRect();
                            m_fillingTexture.SetPosCoord(Vector2.zero);
                        }
                    }
                }
            }

            // The fill is rebuilt from scratch each tick: Clear, then Fill with the committed plus
            // in-progress height.
            if (m_isFilling)
            {
                Clear();
                m_currentFillingTime += Time.deltaTime;

                // The end is judged by wall time since the start, while progress uses accumulated
                // deltaTime. On finishing, the queued height is committed to m_yOffset.
                if (Time.time > m_startFillingSegmentTime + m_fillingTime)
                {
                    m_isFilling = false;
                    m_yOffset += m_fillingHeight;
                    m_currentYOffSet = 0f;

                    m_fillingTime = m_fillingHeight = m_currentFillingTime = 0f;
                }
                else
                {
                    // Linear progress, e.g. 40 px queued over 0.5 s with 0.25 s gone gives 20 px.
                    m_currentYOffSet = m_fillingHeight * (m_currentFillingTime / m_fillingTime);
                }

                Fill((int)(m_yOffset + m_currentYOffSet));
            }
        }

        public void StartSunAnimation()
        {
            m_isSunAnimationPlaying = true;
            m_sunAnimFrame = 0;
        }

        /// <summary>
        /// Drops the group's top to the frame bottom minus the border and offsets the texture up by
        /// the same amount, so the texture stays aligned with the frame and only the bottom border
        /// strip shows.
        /// </summary>
        private void Clear()
        {
            m_groupRect = m_frameTexture.GetRect();
            m_groupRect.y += m_frameTexture.GetRect().height - m_borderHeight;
            m_fillingTextureCoord.Set(0f, -m_frameTexture.GetRect().height + m_borderHeight);
            m_fillingTexture.SetPos(m_fillingTextureCoord);
        }

        /// <summary>
        /// Raises the group's top by yOffset and shifts the texture down by as much, so its
        /// on-screen position stays fixed. The shift is added to the stored offset, so each call
        /// must follow a Clear.
        /// </summary>
        private void Fill(int yOffset)
        {
            float y = m_frameTexture.GetRect().y + m_frameTexture.GetRect().height - yOffset - m_borderHeight;
            // Offsets that would lift the top above the frame's top are ignored, leaving the
            // previous clip.
            if (y >= m_frameTexture.GetRect().y)
            {
                m_groupRect.y = y;
                m_fillingTextureCoord.y += yOffset;
                m_fillingTexture.SetPos(m_fillingTextureCoord);
            }
        }

        /// <summary>
        /// Segment count and last-level flag are always updated. On a drop, the existing fill state
        /// is kept for the next Refresh.
        /// </summary>
        public void Reset(int totalQuantityFrames, bool isLastLevel, bool isLow = false)
        {
            m_quantityOfSegments = totalQuantityFrames;
            m_isLastLevel = isLastLevel;

            if (isLow)
            {
                return;
            }

            m_fillingTime = m_fillingHeight = m_currentFillingTime = m_currentSegments = 0;
            m_yOffset = 0f;
        }

        /// <summary>
        /// Turns a new filled-segment count into an instant redraw or a queued fill animation.
        /// </summary>
        public void Refresh(int currentQuantityOfSegments, bool isForce = false)
        {
            if (currentQuantityOfSegments == 0)
            {
                Clear();
            }

            if (m_isLastLevel)
            {
                return;
            }

            if (isForce)
            {
                // A forced refresh replaces the count with half the stored one using integer
                // division, e.g. 7 gives 3.
                currentQuantityOfSegments = m_currentSegments / 2;
            }

            // Usable height over segment count, e.g. frame 200 px, border 10 px and 9 segments
            // give 20 px per segment.
            float segmentHeight = (m_frameTexture.GetRect().height - 2 * m_borderHeight) / m_quantityOfSegments;

            int quantityOfSegmentsStep = currentQuantityOfSegments - m_currentSegments;
            m_currentSegments = currentQuantityOfSegments;

            // After a multiplier drop, the fill jumps straight to the new height without
            // animating, and the flag is consumed.
            if (m_isLowLevel)
            {
                m_isLowLevel = false;
                Clear();
                m_yOffset = (int)(segmentHeight * currentQuantityOfSegments);
                Fill((int)m_yOffset);
                return;
            }

            // Queued amounts add up. If a fill is already running, its start time is kept, so
            // going from 2 to 5 segments with a 0.1 s delay adds 0.3 s and 60 px to that
            // animation.
            if (!isForce)
            {
                if (!m_isFilling)
                {
                    m_startFillingSegmentTime = Time.time;
                }

                m_isFilling = true;
                m_fillingTime += m_delayFillingSegmentTime * Math.Abs(quantityOfSegmentsStep);
                m_fillingHeight += segmentHeight * quantityOfSegmentsStep;
            }
        }

        /// <summary>
        /// The setter compares against the previous value, so the initial set to 1 in Init starts
        /// the sun animation.
        /// </summary>
        public int Multiplier
        {
            get
            {
                return m_multiplier;
            }
            set
            {
                // An equal or higher value starts the sun animation; a lower one flags the next
                // Refresh to redraw the fill at once.
                m_isLowLevel = m_multiplier > value;

                if (!m_isLowLevel)
                {
                    StartSunAnimation();
                }

                m_multiplier = value;
                m_multiplierLabel.SetText(m_multiplier.ToString(), false);
            }
        }
    }
}
