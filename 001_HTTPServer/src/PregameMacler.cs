/*
 * Shows a sequence of pre-level pages (MaclerMessage objects from a ScreenContainer picked by
 * level and game mode) and starts loading the level once the last page is reached. SetLevel loads
 * and clones the pages; each OnStart shows page m_nextMessage, which button presses and
 * ClickContinue advance. On the last page OnStart stops the music, and one real second later Tick
 * frees the earlier pages and starts loading. OnLevelLoad re-enables continuing, and one more
 * advance past the last page makes Tick restore the game state and tear the panel down.
 */
#define MP_CLIENT

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class PregameMacler : FrontendPanel
{
	#region SINGLEPLAYER
	GUIStyle m_style = new GUIStyle();
	Rect m_rect = new Rect();
	[SerializeField]
	private QualityManager.TexturePreference m_texturePreference;
	[SerializeField]
	private int m_indexForTrialButtonChangeText;
	[SerializeField]
	private string m_trialTextAvailableLvl;
	[SerializeField]
	private string m_trialTextInNotAvailableLvl;
	
	/// <summary>
	/// Hand-fight choice (button 4 sets it, button 5 clears it), passed on when loading starts.
	/// </summary>
	private bool  m_handfight	= false;
	private bool  m_canShowContinueButton	= true;
	private int   m_level					= -1;
	private int   m_currentMessage			= 0;
	private GameManager.State m_gameMode		= GameManager.State.Number ;
	private string m_scene;
	private ScreenContainer m_container;
	/// <summary>
	/// Page index OnStart will show next, while m_currentMessage is the page drawn and ticked now;
	/// reaching Count - 1 triggers loading and reaching Count triggers teardown in Tick.
	/// </summary>
	private int				m_nextMessage = 0;
	private float			m_prevTime = -1.0f;
	private bool			m_isNeedStartLoad = false;
	private bool			m_loadingStarted = false;
	/// <summary>
	/// Real time at which the last page was reached and the music stop requested; -1 means no wait
	/// is running.
	/// </summary>
	private float			m_timeFadeMusic = -1.0f;
	
	/// <summary>
	/// Variant index for each message info's ';'-separated text, drawn once in SetLevel so the same
	/// variant shows every frame.
	/// </summary>
	private Dictionary<MaclerMessage.MessageInfo, int> m_randomMessages = new Dictionary<MaclerMessage.MessageInfo, int>();
	
	private int m_screenWidth;
	private int m_screenHeight;
	
	#endregion//SINGLEPLAYER

	public PregameMacler() : base() {}
	
	/// <summary>
	/// Caches the screen size for the full-screen background rect; OnResolutionChange refreshes it.
	/// </summary>
	public override void Init( Atlas atlas )
	{
		base.Init(atlas);
		m_screenWidth = Screen.width;
		m_screenHeight = Screen.height;
		m_rect.Set( 0, 0, m_screenWidth, m_screenHeight );
		Screen.EventResolutionChange += OnResolutionChange;
	}
	
	public override void DeInit()
	{
		base.DeInit();
		// Once loading has started, the teardown branch of Tick removes this handler itself, so
		// here it is removed only when loading never began.
		if (!m_loadingStarted)
		{
			Screen.EventResolutionChange -= OnResolutionChange;
		}
		if (m_container == null) { return;}
		for (int i = 0;i< m_container.GetMaclerMessages().Count;++i)
		{
			MaclerMessage msg = m_container.GetMaclerMessages()[i];
			msg.DeInit();
		}
	}
	
	/// <summary>
	/// Button 3 is the one whose action ClickContinue repeats.
	/// </summary>
	public override ISelectableItem GetStartSelectableItem()
	{
		return m_buttons.GetButtons()[3];
	}
	
	public override ISelectableItem GetItemForButtonStart()
	{
		return m_buttons.GetButtons()[3];
	}

	/// <summary>
	/// Resets paging, frees the previous container's assets and loads the new container. Each page
	/// is replaced by an Instantiate clone before Init, so later changes act on the copy, and every
	/// text gets a random variant index: "a;b;c" gets 0, 1 or 2, since integer Random.Range
	/// excludes its upper bound.
	/// </summary>
	public void SetLevel( int level, GameManager.State gameMode = GameManager.State.SingleMode )
	{
		m_gameMode = gameMode;
		m_level = level;
		m_nextMessage = 0;
		m_handfight = false;
		if (m_container != null)
		{
			UnloadUnused();
		}
		m_container = GetMaclerMessage(m_level, m_gameMode);
		
		if (m_container == null) { return;}			
		m_randomMessages.Clear();
		for (int i = 0;i< m_container.GetMaclerMessages().Count;++i)
		{
			m_container.GetMaclerMessages()[i] = UnityEngine.Object.Instantiate(m_container.GetMaclerMessages()[i]);
			MaclerMessage msg = m_container.GetMaclerMessages()[i];
			msg.Init(m_texturePreference);
			foreach (MaclerMessage.MessageInfo info in msg.GetMessages())
			{
				string[] textSplit = info.GetText().Split(';');
				int index = UnityEngine.Random.Range( 0, textSplit.Length);
				m_randomMessages.Add(info, index);
			}
		}
	}
	
	public override void Tick(float delta)
	{
		// While the message board is active it receives the ticks and the pages are frozen.
		if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
		{
			SingletonGameObject<MessageBoardManager>.Instance.Tick();
			return;
		}
		// No pages for this level (level 0 in single mode, for one): the load OnStart asked for
		// starts here, with the splash shown.
		if (m_container == null)
		{
			if (m_isNeedStartLoad)
			{
				m_isNeedStartLoad = false;
				MaclerStartLoading(true);
			}
			return;
		}
		// Real-time delta, unaffected by time scale; gaps over one second, including the first
		// call where m_prevTime is -1, count as zero.
		float deltaTime = Time.realtimeSinceStartup - m_prevTime;
		if (deltaTime > 1.0f)
		{
			deltaTime = 0.0f;
		}
		m_prevTime = Time.realtimeSinceStartup;
		base.Tick(deltaTime);
		// Last page: once the music has had one real second to stop, free each earlier page's
		// background and non-HUD atlases, hide continue and load without the splash; the last page
		// stays drawn but is not ticked.
		if (m_nextMessage == m_container.GetMaclerMessages().Count - 1)
		{
			if(m_timeFadeMusic > 0.0f && Time.realtimeSinceStartup >= m_timeFadeMusic + 1.0f && m_isNeedStartLoad)
			{
				m_isNeedStartLoad = false;
				m_loadingStarted = true;
				m_timeFadeMusic = -1.0f;
				for (int i = 0; i < m_container.GetMaclerMessages().Count - 1; i++) 
				{
					ResourcesProvider.UnloadAsset(m_container.GetMaclerMessages()[i].GetBackground());
					List<Atlas> allAtlases=m_container.GetMaclerMessages()[i].GetAtlases();
					for(int j=0;j<allAtlases.Count;j++)
					{
						if(!allAtlases[j].GetAtlas().name.Contains("HUD_atlas"))
						{
							ResourcesProvider.UnloadAsset(allAtlases[j].GetAtlas());
						}
					}
				}
				// OnLevelLoad unsubscribes itself, so it runs once per load.
				SingletonGameObject<LoadingScreen>.Instance.EventLevelLoad += OnLevelLoad;
				m_canShowContinueButton = false;
				SetButtonsVisibility();
				MaclerStartLoading(false);
			}
			return;
		}
		// Advanced past the last page after loading: free its background, bump the index so this
		// branch runs only once, undo the per-mode pause, half resolution or time scale, then
		// notify the listener and tear the panel down.
		if (m_nextMessage == m_container.GetMaclerMessages().Count)
		{
			ResourcesProvider.UnloadAsset(m_container.GetMaclerMessages()[m_nextMessage - 1].GetBackground());
			m_nextMessage++;
			switch (SingletonGameObject<GameManager>.Instance.GetState())
			{
				case GameManager.State.SingleMode:
				case GameManager.State.MPTimeShiftMode:
					SingletonManual<PauseManager>.Instance.SetPause( false );
					SingletonGameObject<QualityManager>.Instance.ApplyHalfResolution( false );
					break;
				case GameManager.State.MPRealTimeMode:
					SingletonGameObject<QualityManager>.Instance.ApplyHalfResolution( false );
					break;
				case GameManager.State.Cutscene:
					SingletonManual<SlowmotionManager>.Instance.ForceSetTimeScale( 1.0f );
					break;
				default:
					Assert.Throw( "Wrong state! " + SingletonGameObject<GameManager>.Instance.GetState() );
					break;
			}	
			m_listener.CallMethod<IFrontendButtonListener>( (IFrontendButtonListener i) => { i.OnMaclerDestroy();} );
			Screen.EventResolutionChange -= OnResolutionChange;
			FrontendManager.Instance().DeInitPregameMacler();
			return;
		}
		m_container.GetMaclerMessages()[m_currentMessage].Tick();
	}
	
	public override void OnStart()
	{
		FrontendButton btn = m_buttons.GetButtons()[m_indexForTrialButtonChangeText] ;
		// On the trial build, levels past the trial limit get the alternative text on the trial
		// button, which DrawButtons then sends to the banner screen.
		if (TrialApplicationManager.IsOnAppTrial && m_level > Profile.Instance.GetCurrentSettings().TrialVersionAvailableLevels)
		{
			btn.SetText(m_trialTextInNotAvailableLvl.Translate());
		}
		else
		{
			btn.SetText(m_trialTextAvailableLvl.Translate());
		}
		if (m_container == null) 
		{
			m_isNeedStartLoad = true;
			return;
		}
		base.OnStart();

		m_currentMessage = m_nextMessage;
		// The index is clamped to the last page if Assert.Throw returns.
		if (m_currentMessage >= m_container.GetMaclerMessages().Count)
		{
			Assert.Throw("Something wrong with macler messages index");
			m_currentMessage = m_container.GetMaclerMessages().Count - 1;
		}

		// Last page: stop the music and note the time that Tick waits from. Button visibility
		// isn't recomputed; Draw hides the buttons while m_isNeedStartLoad is set.
		if (m_nextMessage == m_container.GetMaclerMessages().Count - 1)
		{
			m_listener.CallMethod<IFrontendButtonListener>((i)=> { i.OnStopMusic(); });
			m_timeFadeMusic = Time.realtimeSinceStartup;
			m_isNeedStartLoad = true;
			return;
		}
		SetButtonsVisibility();
	}

	public override void Draw()
	{
		SingletonGameObject<MessageBoardManager>.Instance.Draw(true);
		if (!m_container)
		{
			return;
		}
		
		MaclerMessage msg = m_container.GetMaclerMessages()[m_currentMessage];
		GUI.DrawTexture( m_rect, msg.GetBackground() );
		foreach (HUDTexture hudTex in msg.GetTextures())
		{
			hudTex.Draw();
		}
		// Buttons stay hidden from the load request until OnLevelLoad shows them again.
		if (!m_isNeedStartLoad && m_canShowContinueButton)
		{
			DrawButtons();
		}
		DrawMessages(msg, m_screenWidth, m_screenHeight, msg.GetFont(), m_scene, m_randomMessages, m_style);
		msg.Avatar.Draw();

       if (m_buttons.GetButtons()[0].IsNormal()
            && !SingletonGameObject<GameManager>.Instance.IsMainMenu()
            && m_canShowContinueButton)
        {
            FrontendManager.Instance().CheckRateMessageShow();
        }

        m_joystickKeyboardHelpButton.DrawWithText();
	}
	
	private void DrawButtons()
	{
		// A result of -1 means nothing was pressed; m_isHiding keeps a press from being handled
		// again while the panel hides.
		int button = m_buttons.Draw(true);
		if (TrialApplicationManager.IsOnAppTrial && m_level > Profile.Instance.GetCurrentSettings().TrialVersionAvailableLevels && button != -1 && !m_isHiding && button == m_indexForTrialButtonChangeText)
		{
			Hide();
			m_listener.CallMethod<IFrontendButtonListener>( (i) => {i.OnButtonPressed(FrontendManager.Panels.BunnerScreenFree,FrontendManager.SoundType.LettersOut );});
		}
		else if (button != -1 && !m_isHiding)
		{
			Hide();
			switch(button)
			{
				case 0:
					Hide();
					m_listener.CallMethod<IFrontendButtonListener>( (i) => {i.OnButtonPressed(FrontendManager.Panels.Workshop,FrontendManager.SoundType.MoveForward );});
					break;
				case 1:
					Hide();
					m_listener.CallMethod<IFrontendButtonListener>( (i) => { i.OnButtonPressed(FrontendManager.Panels.CharacterScreen,FrontendManager.SoundType.MoveForward );});
					break;
				case 2:
					m_listener.CallMethod<IFrontendButtonListener>((i) => { i.OnButtonPressed(m_prevPanel,FrontendManager.SoundType.MoveForward );});
					break;
				// Buttons 3 to 5 advance the page; 4 and 5 also record the hand-fight choice that
				// MaclerStartLoading passes on.
				case 3:
					m_listener.CallMethod<IFrontendButtonListener>((i) => { i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward); });
					m_nextMessage++;
					break;
				case 4:
					m_listener.CallMethod<IFrontendButtonListener>((i) => { i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward); });
					m_nextMessage++;
					m_handfight = true;
					break;
				case 5:
					m_listener.CallMethod<IFrontendButtonListener>((i) => { i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward); });
					m_nextMessage++;
					m_handfight = false;
					break;
			}
		}
	}
	
	/// <summary>
	/// Draws every text of a page. Difficulty keys get the scene name, so "sc_easy" with scene
	/// "Ch_02_B_03" becomes "sc_Ch_02_B_03_easy". Text with a translation is translated; other
	/// non-empty text is split on ';' and the stored variant used, so "a;b;c" with index 1 shows
	/// "b".
	/// </summary>
	public static void DrawMessages(MaclerMessage msg, int screenWidth, int screenHeight, HUDFont font, string scene, Dictionary<MaclerMessage.MessageInfo, int> randomMessages, GUIStyle style)
	{
		foreach (MaclerMessage.MessageInfo info in msg.GetMessages())
		{
			string text = info.GetText();
			if (text == "sc_easy")
			{
				text = "sc_" + scene + "_easy";
			}
			if (text == "sc_medium")
			{
				text = "sc_" + scene + "_medium";
			}
			if (text == "sc_hard")
			{
				text = "sc_" + scene + "_hard";
			}
			if (text.HasTranslate())
			{
				text = text.Translate();
			}
			else
			{
				if (text != string.Empty)
				{
					// Splits the raw text, for which SetLevel drew the index.
					string[] textSplit = info.GetText().Split(';');
					text = textSplit[randomMessages[info]];
					if (text.HasTranslate())
					{
						text = text.Translate();
					}
				}
			}
					
			Vector2 position = info.GetPosition();
			Vector2 size = info.GetSize();
			// Position and size are screen fractions: position (0.1, 0.2) on a 1920x1080 screen
			// places the label at (192, 216).
			Rect rect = new Rect(position.x * screenWidth, position.y * screenHeight, size.x * screenWidth, size.y * screenHeight);
			style.wordWrap = true;
			// The one style object is reused, so its colour and alignment are set again for every
			// text.
			if (info.GetUseDefaultFont())
			{
				style.normal.textColor = msg.GetFont().GetColor();
				style.alignment = msg.GetAlignment();
			}
			else
			{
				style.normal.textColor = info.GetFont().GetColor();
				style.alignment = info.GetAlignment();
			}
			
			font.SetFont(rect, new GUIContent(text), ref style, info.GetMaxLineHeight(), screenWidth, screenHeight);
			GUI.Label(rect, text, style);
		}
	}

	/// <summary>
	/// Builds the resource path and loads a fresh copy of the container. In single mode each
	/// chapter holds 20 levels: level 23 becomes index 22, chapter 22 / 20 + 1 = 2, index 2, scene
	/// "Ch_02_B_03", path "SceneScreens/Ch_02/Ch_02_B_03"; level 30 gives "Ch_02_B_10", as indices
	/// from 9 on drop the zero pad.
	/// </summary>
	private ScreenContainer GetMaclerMessage(int level, GameManager.State gameMode = GameManager.State.SingleMode)
	{
		string path = null;
		if (TrialApplicationManager.IsOnAppTrial && level > Profile.Instance.GetCurrentSettings().TrialVersionAvailableLevels )
		{
			path = "SceneScreens/IsOnAppTrial";
		}
		else if (gameMode == GameManager.State.SingleMode)
		{
			if (level == 0)
			{
				return null;
			}
			level--;
			int chapter = level / 20 + 1;
			level %= 20;
			if (level < 9)
			{
				m_scene = "Ch_0" + chapter + "_B_0" + (level + 1);
			}
			else
			{
				m_scene = "Ch_0" + chapter + "_B_" + (level + 1);
			}
			path = string.Format( "SceneScreens/Ch_0{0}/{1}", chapter,m_scene );
		}
		else if (gameMode == GameManager.State.MPTimeShiftMode)
		{
			path = string.Format("SceneScreens/{0}/{1}/{2}", gameMode.ToString(), SingletonGameObject<TimeShiftManager>.Instance.GetGameMode().ToString(), ((GameManager.LevelType)level).ToString() );
		}
		else if (gameMode == GameManager.State.MPRealTimeMode)
		{
			path = string.Format( "SceneScreens/{0}/{1}/{2}", gameMode.ToString(),SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode().ToString(), ((GameManager.LevelType)level).ToString() );
		}
		else
		{
			path = string.Format( "SceneScreens/{0}/{1}", gameMode.ToString(), ((GameManager.LevelType)level).ToString() );
			
		}
		UnityEngine.Object resource = ResourcesProvider.LoadSync( path );
		ScreenContainer container = null;
		if ( resource != null)
		{	
			container = UnityEngine.Object.Instantiate( resource ) as ScreenContainer;
		}
		else
		{
			// Null is returned if Assert.Throw returns.
			Assert.Throw("Container of MaclerMessages not found at path " + path );
		}
		return container;
	}

	/// <summary>
	/// Level finished loading: continue is shown again except in real-time multiplayer, stale
	/// clicks and input axes are cleared, and the game is held under the last page until the player
	/// continues.
	/// </summary>
	private void OnLevelLoad(string lvlName)
	{
		m_canShowContinueButton = true;
		if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
		{
			m_canShowContinueButton = false;
		}
		SetButtonsVisibility();
		m_buttons.ResetClick();
		Input.ResetInputAxes();
		if (!SingletonGameObject<MessageBoardManager>.Instance.IsActive()) 
		{
			CallEventAppearStart();
		}
		switch (SingletonGameObject<GameManager>.Instance.GetState())
		{
			case GameManager.State.SingleMode:
			case GameManager.State.MPTimeShiftMode:
				SingletonManual<PauseManager>.Instance.SetPause( true );
			break;
			case GameManager.State.MPRealTimeMode:
				// Real-time multiplayer has no continue button, so the page advances to Count here
				// and the next Tick tears down.
				m_nextMessage++;
				break;
			case GameManager.State.Cutscene:
				SingletonManual<SlowmotionManager>.Instance.ForceSetTimeScale(0.0f);
				break;
			default:
				Assert.Throw("Wrong state! " + SingletonGameObject<GameManager>.Instance.GetState());
			break;
		}
		SingletonGameObject<LoadingScreen>.Instance.EventLevelLoad -= OnLevelLoad;
	}

	private void OnResolutionChange(int widht, int height)
	{
		m_screenWidth = Screen.width;
		m_screenHeight = Screen.height;
		m_rect.Set( 0, 0, m_screenWidth, m_screenHeight );
		if (m_container != null)
		{
			MaclerMessage msg = m_container.GetMaclerMessages()[m_currentMessage];
			foreach (HUDTexture hudTex in msg.GetTextures())
			{
				hudTex.OnResolutionChange();
			}
			msg.RecalcOtherTextureRect( widht, height );
		}
	}

	/// <summary>
	/// Buttons 0 to 2 show on main-menu pages, 3 when continuing is allowed and the page isn't a
	/// hand fight, 4 and 5 only on hand-fight pages.
	/// </summary>
	private void SetButtonsVisibility()
	{
		if (m_container == null) { return;}
		MaclerMessage msg = m_container.GetMaclerMessages()[m_currentMessage];
		m_buttons.SetVisible(0, msg.GetIsMainMenuMessage());
		m_buttons.SetVisible(1, msg.GetIsMainMenuMessage());
		m_buttons.SetVisible(2, msg.GetIsMainMenuMessage());
		m_buttons.SetVisible(3, m_canShowContinueButton && !msg.GetIsHandFight());
		m_buttons.SetVisible(4, msg.GetIsHandFight());
		m_buttons.SetVisible(5, msg.GetIsHandFight());
	}
	
	/// <summary>
	/// Frees every page's background and each atlas whose name lacks "HUD_atlas", which stays
	/// loaded. Needs m_container set, as SetLevel checks before calling.
	/// </summary>
	public void UnloadUnused()
	{
		for (int i = 0; i < m_container.GetMaclerMessages().Count; i++)
		{
			ResourcesProvider.UnloadAsset(m_container.GetMaclerMessages()[i].GetBackground());
			List<Atlas> allAtlases=m_container.GetMaclerMessages()[i].GetAtlases();
			for(int j=0;j<allAtlases.Count;j++)
			{
				if(!allAtlases[j].GetAtlas().name.Contains("HUD_atlas"))
				{
					ResourcesProvider.UnloadAsset(allAtlases[j].GetAtlas());
				}
			}
		}
	}

	/// <summary>
	/// In time-shift mode the current page gets the opponent's data now if it is valid, otherwise
	/// when its loaded event fires.
	/// </summary>
	private void MaclerStartLoading(bool showSplash)
	{
		m_listener.CallMethod<IFrontendButtonListener>(i => i.OnMaclerStartLoading(m_level, m_handfight, showSplash, m_gameMode));
		if (m_gameMode == GameManager.State.MPTimeShiftMode)
		{
			TimeShiftOpponent opp = SingletonGameObject<TimeShiftManager>.Instance.Opponent;
			if ( opp.IsValid )
			{
                OnOpponentLoaded(opp);
			}
			else
			{
                opp.EventOpponentLoaded += OnOpponentLoaded;
			}
		}
	}

    /// <summary>
    /// Writes the nickname into the page's first text and the score into the second, so that page
    /// needs at least two texts.
    /// </summary>
    private void OnOpponentLoaded(TimeShiftOpponent opp)
    {
        opp.EventOpponentLoaded -= OnOpponentLoaded;
        MaclerMessage msg = m_container.GetMaclerMessages()[m_currentMessage];
        msg.GetMessages()[0].SetText(opp.NickName);
        msg.GetMessages()[1].SetText(opp.TotalScore + " " + "mm_scores".Translate());
        msg.Avatar.Init(opp.UserID, string.Empty);
    }

	/// <summary>
	/// Same action as button 3; ignored while continue is hidden or the panel is hiding.
	/// </summary>
	public void ClickContinue()
	{
		if (!m_canShowContinueButton)
			return;
		if (m_isHiding)
			return;
		Hide();
		m_listener.CallMethod<IFrontendButtonListener>((i)=>{ i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);});
		m_nextMessage++;
	}

	public bool IsNeedStartLoading()
	{
		return m_isNeedStartLoad;
	}
}
