/*
 * Runs the end-of-match sequence once the game reports an end. OnGameEnded stores the
 * GameEndOptions, works out the win or defeat type, freezes every character and starts a timed
 * state machine that Tick advances each frame. Punch, death and trap callbacks on the player
 * record the defeat type and killer beforehand, and OnButtonPressed turns result-screen choices
 * into flags that the tick states poll. Tick picks one of five tick methods from victory, boss
 * flow, killer presence and player health; each moves through camera, result screen, optional
 * bribe and fade states, with m_timeToAction as the shared deadline. Init must run before the game
 * begins so OnGameBegin fires.
 */
using UnityEngine;
using System.Diagnostics;

//! Class which determine game process when game is end
[System.Serializable]
public class GameOverManager : SingletonManual<GameOverManager>,
	ICharacterTrapListener, IExperienceListener
{
	//======================================================
	// DATA MEMBERS
	//======================================================

	//! sets from the outside
	//--------------------------------------------------------------------------

	// victory
	[SerializeField] private float m_timeToWaitCollectAllStats = 2.0f;

	//! death
	[SerializeField] private float m_timeToResultScreen = 3.0f;

	// bribe 
	[SerializeField] private float m_timeToBlackScreen = 1.0f;
	/// <summary>
	/// Delay after the black screen starts fading in before the bribe scene is set up behind it.
	/// </summary>
	[SerializeField] private float m_timeToBribeScene = 1.0f;
	/// <summary>
	/// Delay after the execution animations start before the screen fades to black.
	/// </summary>
	[SerializeField] private float m_timeToDeathScreen = 0.5f;
	/// <summary>
	/// Length of both the black-screen sound fade and the wait before OnExecutionEnd loads the next
	/// scene after an execution.
	/// </summary>
	[SerializeField] private float m_timeToStartLoading = 2.0f;
	/// <summary>
	/// Delay after the spare animations start before GetBribe charges the bribe and shows the
	/// result screen again.
	/// </summary>
	[SerializeField] private float m_timeToSpareResultScreen = 1.5f;

	//! commons
	[SerializeField] private float m_timeToFadeSound = 1.0f;
	[SerializeField] private float m_timeToFadeSoundWithBribe = 3.0f;

	/// <summary>
	/// The "Player" range sets how long the senators camera is held before switching to the player
	/// camera, and the "Senator" range sets the reverse (see the BribeScene state).
	/// </summary>
	[SerializeField] private float m_minTimeCameraPlayer = 3.0f;
	[SerializeField] private float m_maxTimeCameraPlayer = 4.0f;
	[SerializeField] private float m_minTimeCameraSenator = 3.0f;
	[SerializeField] private float m_maxTimeCameraSenator = 4.0f;

	/// <summary>
	/// Speeds passed to the HUD black screen's Enable and Disable calls.
	/// </summary>
	[SerializeField] private float m_blackScreenInSpeed = 2.5f;
	[SerializeField] private float m_blackScreenOutSpeed = 2.5f;

	//! local data members
	//--------------------------------------------------------------------------

	//! time to need action in update
	private float m_timeToAction = -1.0f;

	// bribe
	private Transform m_tagBribe = null;

	//! senator with player scene
	private SenatorController m_senators = null;

	//! game end container with result information
	private GameEndOptions m_gameEndOptions = null;

	//! handles
	private CharacterHuman m_player = null;
	/// <summary>
	/// A non-null killer sends Tick into TickDefeatWithKiller; it is set by the punch and death
	/// callbacks and reassigned or cleared in OnGameEnded per defeat type.
	/// </summary>
	private CharacterHuman m_killer = null;
	/// <summary>
	/// Set only when a lion lands the lethal punch; hidden after a bribe in the killer-less dead
	/// path.
	/// </summary>
	private CharacterLion m_lion = null;

	//! bools
	private bool m_playerWasGivenBribe = false;
	/// <summary>
	/// Set by every result-screen button except Bribe and cleared only by OnExecutionEnd.
	/// </summary>
	private bool m_playerExecution = false;
	/// <summary>
	/// Copied from GameOptions at game begin; cleared by GetBribe, by a victory that had bribe
	/// allowed, and by a gore trap death.
	/// </summary>
	private bool m_allowBribe = false;
	/// <summary>
	/// The sign says which camera comes next in the bribe scene: positive is the time to show the
	/// senators camera, negative is the negated time to show the player camera.
	/// </summary>
	private float m_timeToChangeBribeCamera = 0.0f;

	// bool resultScreen
	private bool m_levelUp = false;

	//! bool defeat with virtual lion scene
	private bool m_bossBattle = false;

	/// <summary>
	/// Makes the boss victory path show credits before the result screen.
	/// </summary>
	private bool m_isLastBattle = false;

	//! sunshafts
	private Color m_sunshaftColor;
	/// <summary>
	/// Read by LoadSenators for every bribe-scene camera, so OnGameBegin stores both before it
	/// loads the scene.
	/// </summary>
	private Transform m_sunshaftCaster = null;

	/// <summary>
	/// Remembered for OnExecutionEnd; it stays Number until a button is pressed, and OnExecutionEnd
	/// asserts on Number.
	/// </summary>
	private ResultScreen.Buttons m_actionAfterExecution = ResultScreen.Buttons.Number;

	//! defeat type
	private DefeatType m_defeatType = DefeatType.Number;
		
	//! win type
	private WinType m_winType = WinType.Number;

	//! states
	//--------------------------------------------------------------------------

	public enum WinType
	{
		/// <summary>
		/// Chosen in OnGameEnded only when at least one Death_Cutter_B_ event exists and every such
		/// event is finished.
		/// </summary>
		DestroyedAllCutters = 0,

		KilledAllEnemies,

		/// <summary>
		/// Number acts as "not set" in each enum here.
		/// </summary>
		Number
	}

	public enum DefeatType
	{
		CutterDestroyed = 0, // cutter is destroy enemies, TimeEnded

		DeathFromBoss, // last level, large heroes

		DeathFromBossBleeding, // krovopeyca battle

		DeathFromHuman, // human in fighting ring

		DeathFromHumanBleeding, // getten wounds from Killer(human)

		DeathFromLion, 

		DeathFromTrap, // napr, pendulumtrap

		DeathFromTrapWithGore, // napr, napalmtrap

		/// <summary>
		/// Chosen when no callback set a type and a shown timer condition of the ending incident
		/// has finished.
		/// </summary>
		TimeEnded,

		Number
	}

	/// <summary>
	/// States are shared by the five tick methods. Each method handles only its own subset and
	/// asserts on any other state.
	/// </summary>
	public enum State
	{		
		WaitForCollectStatistic = 0,
		WaitForRunCamera,

		CameraWin,
		CameraDeath,
		Credits,

		ResultScreen,

		BlackScreen,
		BribeScene,
		ThumbUp,
		Spare,

		ThumbDown,
		Execution,

		DeathScreen,

		WaitForFade,

		/// <summary>
		/// Number means no sequence is running; Tick then only checks for a pending scene change.
		/// </summary>
		Number
	}

	//! current state 
	private State m_state = State.Number;

	//======================================================
	// FUNCTIONS
	//======================================================

	//! debug functions
	//--------------------------------------------------------------------------

	[Conditional("DEBUG_GAME_OVER_MANAGER")]
	void Log(string msg)
	{
	}

	//! init-deinit functions
	//--------------------------------------------------------------------------

	//! inits manager
	public void Init()
	{
		// The player is captured once, and DeInit unsubscribes from the same reference, so Init
		// must run before DeInit.
		m_player = CharacterManager.Instance.GetPlayer();
		m_player.EventCharacterPunched += OnCharacterPunched;
		m_player.EventCharacterDead += OnCharacterDead;
		m_player.GetTrapListeners().AddListener(this);

		Profile.Instance.GetExperience().GetListeners().AddListener(this);

		// OnGameBegin removes itself from this event, so each Init call handles a single game
		// begin.
		GameManager.Instance.EventGameBegin += OnGameBegin;
	}

	//! deinits manager
	public void DeInit()
	{
		// Undoes the player and experience subscriptions made in Init.
		m_player.EventCharacterPunched -= OnCharacterPunched;
		m_player.EventCharacterDead -= OnCharacterDead;
		m_player.GetTrapListeners().RemoveListener(this);

		Profile.Instance.GetExperience().GetListeners().RemoveListener(this);
	}

	//! update functions
	//--------------------------------------------------------------------------

	//! updates states
	public void Tick()
	{
		// Idle or finished sequence: a pending button press is still turned into a scene change
		// here.
		if (m_state == State.Number)
		{
			if (m_playerExecution)
				OnExecutionEnd();

			return;
		}

		// Tells the message manager every tick whether the result screen state is active.
		MessageManager.Instance.OnResultScreen(m_state == State.ResultScreen);

		// IsVictory reads m_gameEndOptions, which is only set by OnGameEnded, the same call that
		// moves the state off Number.
		if (IsVictory())
		{
			// killed player when create ResultScreen
			if (m_bossBattle)
				TickVictoryBoss();
			else
				TickVictory();
		}
		else
		{
			// The branch is re-chosen every tick, so a change to m_killer or player health during
			// the sequence moves it to another tick method.
			if (m_killer != null)
				TickDefeatWithKiller();
			else
			{
				// Example: a trap death leaves the killer null and the player dead, so the Dead
				// method runs; a time-out leaves the player alive, so the Alive method runs.
				if (m_player.GetHealth().IsDead())
					TickDefeatWithoutKillerDead();
				else
					TickDefeatWithoutKillerAlive();
			}
		}
	}

	//! update victory state
	public void TickVictory()
	{
		switch (m_state)
		{
			// wait data to result screen
			case State.WaitForCollectStatistic:
			{
				// Waits out the statistics delay set in OnGameEnded (2 s by default).
				if (Time.time <= m_timeToAction)
					break;

				// Example: an end at t=10 passes this check after t=12 and shows the result screen
				// after t=15 with the default 3 s.
				m_timeToAction = Time.time + m_timeToResultScreen;

				// HUD wreath and survival elements depend on the game mode.
				if (GameManager.Instance.IsSingleMode())
                {
                    HudManager.Instance.m_wreath.ActivateSingle();
                }
				else if (GameManager.Instance.IsMPTimeShiftMode())
				{
					HudManager.Instance.HUDMultiPlayerElement.HUDSurvivalMode.SetActiveInGameEnd(true);
					HudManager.Instance.m_healthEffect.SetActive(true);
					HudManager.Instance.m_wreath.ActivateTimeShift();
				}

				CameraManager.Instance.SetCamera("CameraWin");

				m_state = State.CameraWin;
			}
			break;
			
			// wait changing camera to camera win
			case State.CameraWin:
			{
				if (Time.time <= m_timeToAction)
					break;

				// turn off healthEffect when victory
				if (GameManager.Instance.IsMPTimeShiftMode())
				{
					HudManager.Instance.HUDMultiPlayerElement.HUDSurvivalMode.SetActiveInGameEnd(false);
					HudManager.Instance.m_healthEffect.SetActive(false);
				}

				HudManager.Instance.m_wreath.SetActiveInGameEnd(false);
				// On victory EndGame is called only after the win camera phase; the defeat paths
				// call it when they switch to the death camera.
				GameManager.Instance.EndGame(m_gameEndOptions);

				// Other modes still enter ResultScreen and wait there for a button flag, without
				// showing the screen.
				if (GameManager.Instance.IsSingleMode() || GameManager.Instance.IsMPTimeShiftMode())
					HudManager.Instance.SetActiveResultScreen(true, m_gameEndOptions);

				m_state = State.ResultScreen;
			}
			break;

			// wait input from result screen
			case State.ResultScreen:
			{
				// Only an ending button moves on; a Bribe press sets a flag this path never reads.
				if (m_playerExecution)
				{
					SoundManager.Instance.SetAllFade(false, m_timeToFadeSound);

					m_timeToAction = Time.time + m_timeToFadeSound;

					HudManager.Instance.SetActiveResultScreen(false, m_gameEndOptions);

					m_state = State.WaitForFade;
				}
			}
			break;

			// wait fading
			case State.WaitForFade:
			{
				// OnExecutionEnd clears m_playerExecution before the state goes back to Number, so
				// Tick's idle branch does not repeat the scene change.
				if (Time.time > m_timeToAction)
				{
					OnExecutionEnd();

					m_state = State.Number;
				}
			}
			break;

			default:
			{
				// Any state not handled above is treated as a programming error.
				Assert.Throw("Wrong state of GameOverManager '" + m_state + "'!");
			}
			break;
		}
	}

	//! update victory boss battle state
	public void TickVictoryBoss()
	{
		switch (m_state)
		{
			// wait data to result screen
			case State.WaitForCollectStatistic:
			{
				// Boss victories skip the win camera and end the game right after the statistics
				// delay.
				if (Time.time <= m_timeToAction)
					break;

				GameManager.Instance.EndGame(m_gameEndOptions);

				// The final battle plays credits first, then the result screen.
				if (m_isLastBattle)
				{
					HudManager.Instance.SetActiveCredits();
					m_state = State.Credits;
				}
				else
				{
					HudManager.Instance.SetActiveResultScreen(true, m_gameEndOptions);
					m_state = State.ResultScreen;
				}
			}
			break;

			case State.Credits:
			{
				// Polled every tick until the HUD reports the credits closed.
				if (HudManager.Instance.IsNotActiveCredits())
				{
					HudManager.Instance.SetActiveResultScreen(true, m_gameEndOptions);
					m_state = State.ResultScreen;
				}
			}
			break;

			// wait input from result screen
			case State.ResultScreen:
			{
				// Same button wait and sound fade as in TickVictory.
				if (m_playerExecution)
				{
					SoundManager.Instance.SetAllFade(false, m_timeToFadeSound);

					m_timeToAction = Time.time + m_timeToFadeSound;

					HudManager.Instance.SetActiveResultScreen(false, m_gameEndOptions);

					m_state = State.WaitForFade;
				}
			}
			break;

			// wait fading
			case State.WaitForFade:
			{
				if (Time.time > m_timeToAction)
				{
					OnExecutionEnd();

					m_state = State.Number;
				}
			}
			break;

			default:
			{
				Assert.Throw("Wrong state of GameOverManager '" + m_state + "'!");
			}
			break;
		}
	}
	
	//! update defeat state when killer is exist
	public void TickDefeatWithKiller()
	{
		switch (m_state)
		{
			// wait data to result screen
			case State.WaitForCollectStatistic:
			{
				if (Time.time <= m_timeToAction)
					break;

				// The death camera is shown for m_timeToResultScreen seconds before the result
				// screen appears.
				m_timeToAction = Time.time + m_timeToResultScreen;

				CameraManager.Instance.SetCamera("CameraDeath");

				GameManager.Instance.EndGame(m_gameEndOptions);

				m_state = State.CameraDeath;
			}
			break;
			
			// wait changing camera to camera death
			case State.CameraDeath:
			{
				if (Time.time <= m_timeToAction)
					break;

				// The result screen appears whether or not a bribe is offered.
				HudManager.Instance.SetActiveResultScreen(true, m_gameEndOptions);

				// With a bribe allowed, ResultScreen here is a timed pause of m_timeToBlackScreen
				// rather than a wait for input; without one, WaitForFade waits for a button.
				if (IsAllowBribe())
				{
					m_timeToAction = Time.time + m_timeToBlackScreen;
					m_state = State.ResultScreen;
				}
				else
				{
					m_state = State.WaitForFade;
				}
			}
			break;

			// wait input from result screen
			case State.ResultScreen:
			{
				if (Time.time <= m_timeToAction)
					break;

				// The black screen fades in, and m_timeToBribeScene seconds later the scene is
				// swapped behind it.
				HudManager.Instance.GetBlackScreen().Enable(m_blackScreenInSpeed);

				m_timeToAction = Time.time + m_timeToBribeScene;

				m_state = State.BlackScreen;
			}
			break;

			// sameness with black screen begin
			case State.BlackScreen:
			{
				if (Time.time <= m_timeToAction)
					break;

				// m_senators is only assigned by LoadSenators when a bribe is allowed, which this
				// state depends on.
				m_senators.OnBribeStarted();

				HudManager.Instance.GetBlackScreen().Disable(m_blackScreenOutSpeed);

				// Setting the switch time to now makes the first BribeScene tick show the senators
				// camera at once.
				m_timeToChangeBribeCamera = Time.time;

				m_player.SetGameOver(true);
				m_killer.SetGameOver(true);

				// Hides every character except the player and the killer for the bribe scene.
				CharacterHelper.HideAllCharacters(m_player, m_killer);

				m_state = State.BribeScene;
			}
			break;

			// wait need action to scene bribe
			case State.BribeScene:
			{
				// check time to change camera
				if (m_timeToChangeBribeCamera > 0.0f)
				{
					if (Time.time >= m_timeToChangeBribeCamera)
					{
						CameraManager.Instance.SetCamera("CameraBribeSenators", true);

						m_timeToChangeBribeCamera = -(Time.time + Random.Range(m_minTimeCameraPlayer, m_maxTimeCameraPlayer));
					}
				}
				else
				{
					if (Time.time >= -m_timeToChangeBribeCamera)
					{
						CameraManager.Instance.SetCamera("CameraBribePlayer", true);

						m_timeToChangeBribeCamera = Time.time + Random.Range(m_minTimeCameraSenator, m_maxTimeCameraSenator);
					}
				}

				// senators work
				if (m_playerWasGivenBribe)
				{
					m_senators.PlayThumbUp();

					HudManager.Instance.SetActiveResultScreen(false);

					CameraManager.Instance.SetCamera("CameraBribeSenatorsDecision", true);

					m_state = State.ThumbUp;
				}
				else if (m_playerExecution)
				{
					m_senators.PlayThumbDown();

					HudManager.Instance.SetActiveResultScreen(false);

					CameraManager.Instance.SetCamera("CameraBribeSenatorsDecision", true);

					m_state = State.ThumbDown;
				}
			}
			break;

			// player get bribe
			case State.ThumbUp:
			{
				// Waits for the senators' thumb-up animation to finish.
				if (!m_senators.IsPlayingThumbUp())
				{
					m_timeToAction = Time.time + m_timeToSpareResultScreen;

					// Both characters start their spare animations; the player's is given the
					// killer.
					m_killer.GetLocomotion().GetModeGameOver().StartSpare();
					m_player.GetLocomotion().GetModeGameOver().StartSpare(m_killer);
					
					CameraManager.Instance.SetCamera("CameraBribePlayer", true);

					m_state = State.Spare;
				}
			}
			break;

			// player get execute
			case State.ThumbDown:
			{
				if (!m_senators.IsPlayingThumbDown())
				{
					m_timeToAction = Time.time + m_timeToDeathScreen;

					m_killer.GetLocomotion().GetModeGameOver().StartExecution();
					m_player.GetLocomotion().GetModeGameOver().StartExecution(m_killer);

					CameraManager.Instance.SetCamera("CameraBribePlayer", true);

					m_state = State.Execution;
				}
			}
			break;

			// wait spare animation end
			case State.Spare:
			{
				// After the spare delay GetBribe re-shows the result screen, and WaitForFade then
				// waits for an ending button.
				if (Time.time > m_timeToAction)
				{
					GetBribe();

					m_state = State.WaitForFade;
				}
			}
			break;

			// wait execution animation end
			case State.Execution:
			{
				if (Time.time > m_timeToAction)
				{
					// Black screen and sound fade run together over m_timeToStartLoading before
					// the scene change.
					HudManager.Instance.GetBlackScreen().Enable(m_blackScreenInSpeed);

					SoundManager.Instance.SetAllFade(false, m_timeToStartLoading);

					m_timeToAction = Time.time + m_timeToStartLoading;

					m_state = State.DeathScreen;
				}
			}
			break;
			
			// wait fading
			case State.DeathScreen:
			{
				if (Time.time > m_timeToAction)
				{
					OnExecutionEnd();

					m_state = State.Number;
				}
			}
			break;
			
			// wait fading
			case State.WaitForFade:
			{
				// Here WaitForFade waits for input, not a timer; the fade deadline is set on the
				// press and DeathScreen waits it out.
				if (m_playerExecution)
				{
					m_timeToAction = Time.time + m_timeToFadeSound;
					SoundManager.Instance.SetAllFade(false, m_timeToFadeSound);

					HudManager.Instance.SetActiveResultScreen(false);

					m_state = State.DeathScreen;
				}
			}
			break;

			default:
			{
				Assert.Throw("Wrong state of GameOverManager '" + m_state + "'!");
			}
			break;
		}
	}

	//! update defeat state when killer isn't exist
	public void TickDefeatWithoutKillerDead()
	{
		switch (m_state)
		{
			// wait data to result screen
			case State.WaitForCollectStatistic:
			{
				if (Time.time <= m_timeToAction)
					break;

				m_timeToAction = Time.time + m_timeToResultScreen;

				CameraManager.Instance.SetCamera("CameraDeath");

				GameManager.Instance.EndGame(m_gameEndOptions);

				m_state = State.CameraDeath;
			}
			break;
			
			// wait changing camera to camera death
			case State.CameraDeath:
			{
				if (Time.time <= m_timeToAction)
					break;

				HudManager.Instance.SetActiveResultScreen(true, m_gameEndOptions);
				
				m_state = State.ResultScreen;
			}
			break;
			
			// wait input from result screen
			case State.ResultScreen:
			{
				// Without a killer there is no black screen or camera alternation; the senators
				// scene starts straight from the result screen.
				if (m_playerWasGivenBribe)
				{
					m_senators.OnBribeStarted();

					m_senators.PlayThumbUp();

					CameraManager.Instance.SetCamera("CameraBribeSenatorsDecision", true);

					HudManager.Instance.SetActiveResultScreen(false);

					m_state = State.ThumbUp;
				}
				else if (m_playerExecution)
				{
					SoundManager.Instance.SetAllFade(false, m_timeToFadeSound);

					m_timeToAction = Time.time + m_timeToFadeSound;

					HudManager.Instance.SetActiveResultScreen(false, m_gameEndOptions);

					m_state = State.WaitForFade;
				}
			}
			break;

			// player get bribe
			case State.ThumbUp:
			{
				// After the thumb-up, the lion (if any) is hidden, the death camera returns and
				// GetBribe shows the result screen again.
				if (!m_senators.IsPlayingThumbUp())
				{
					if (m_lion)
						m_lion.GetMeshController().SetVisible(false);

					CameraManager.Instance.SetCamera("CameraDeath");

					m_timeToAction = Time.time + m_timeToFadeSoundWithBribe;
				
					GetBribe();

					// Clearing the flag makes the ResultScreen state wait again, this time for an
					// ending button.
					m_playerWasGivenBribe = false;

					m_state = State.ResultScreen;
				}
			} 
			break;

			// wait fading
			case State.WaitForFade:
			{
				// Uses >= here, where the victory paths use >; either way the change happens on
				// the first tick at or after the deadline.
				if (Time.time >= m_timeToAction)
				{
					OnExecutionEnd();

					m_state = State.Number;
				}
			}
			break;

			default:
			{
				Assert.Throw("Wrong state of GameOverManager '" + m_state + "'!");
			}
			break;
		}
	}

	//! update defeat state when killer isn't exist
	public void TickDefeatWithoutKillerAlive()
	{
		switch (m_state)
		{
			// wait data to result screen
			case State.WaitForCollectStatistic:
			{
				if (Time.time <= m_timeToAction)
					break;

				m_timeToAction = Time.time + m_timeToResultScreen;

				CameraManager.Instance.SetCamera("CameraDeath");

				GameManager.Instance.EndGame(m_gameEndOptions);

				m_state = State.CameraDeath;
			}
			break;
			
			// wait changing camera to camera death
			case State.CameraDeath:
			{
				if (Time.time <= m_timeToAction)
					break;

				HudManager.Instance.SetActiveResultScreen(true, m_gameEndOptions);
				
				m_state = State.ResultScreen;
			}
			break;
			
			// wait input from result screen
			case State.ResultScreen:
			{
				if (m_playerWasGivenBribe)
				{
					m_senators.OnBribeStarted();

					m_senators.PlayThumbUp();

					CameraManager.Instance.SetCamera("CameraBribeSenatorsDecision", true);

					HudManager.Instance.SetActiveResultScreen(false);

					m_state = State.ThumbUp;
				}
				else if (m_playerExecution)
				{
					SoundManager.Instance.SetAllFade(false, m_timeToFadeSound);

					m_timeToAction = Time.time + m_timeToFadeSound;

					HudManager.Instance.SetActiveResultScreen(false, m_gameEndOptions);

					m_state = State.WaitForFade;
				}
			}
			break;

			// player get bribe
			case State.ThumbUp:
			{
				if (!m_senators.IsPlayingThumbUp())
				{
					// Differs from the dead variant: the player is alive, so the win camera is
					// used and the player plays a spare animation.
					CameraManager.Instance.SetCamera("CameraWin");

					m_player.GetLocomotion().GetModeGameOver().StartSpare();

					m_timeToAction = Time.time + m_timeToFadeSoundWithBribe;
				
					GetBribe();

					m_playerWasGivenBribe = false;

					m_state = State.ResultScreen;
				}
			}
			break;

			// wait fading
			case State.WaitForFade:
			{
				if (Time.time >= m_timeToAction)
				{
					OnExecutionEnd();

					m_state = State.Number;
				}
			}
			break;

			default:
			{
				Assert.Throw("Wrong state of GameOverManager '" + m_state + "'!");
			}
			break;
		}
	}

	//! help functions
	//--------------------------------------------------------------------------

	//! helps get bribe
	private void GetBribe()
	{
		// Prevents a second bribe in this match.
		m_allowBribe = false;

		// The end type becomes Spare before the result screen is shown again with these options.
		m_gameEndOptions.SetEndType(GameEndOptions.EndType.Spare);

		// Deducts the bribery amount reported by the money profile.
		Profile.Instance.GetMoney().RemoveGold(Profile.Instance.GetMoney().GetGoldBribery());

		// statistic
		StarCollector.Instance().OnBribe();
		GameManager.Instance.GetExperienceCollector().OnBribe();

		// Counts bribes in the general statistics.
		++Profile.Instance.GetStatistics().GetGeneral().GetValues()[StGeneral.Key.st_remit];

		// Star totals grow only when new stars were earned; the treble counter grows only when all
		// stars were achieved.
		if (StarCollector.Instance().GetNewStarsCount() > 0)
		{
			if (StarCollector.Instance().IsAchievedAllStars())
				++Profile.Instance.GetStatistics().GetGeneral().GetValues()[StGeneral.Key.st_treble_stars_count];

			Profile.Instance.GetStatistics().GetGeneral().GetValues()[StGeneral.Key.st_stars_count] += StarCollector.Instance().GetNewStarsCount();
		}
		// ------------------

		if (GameManager.Instance.GetCurrentLevel() == Profile.Instance.GetStoryProgress().GetCurrentLevel())
			Profile.Instance.GetStoryProgress().UpdateNextLevel();

		// Saves after money, statistics and story progress have all changed.
		Profile.Instance.SaveAll();

		AchievementManager.Instance.OnBribe();

		HudManager.Instance.SetActiveResultScreen(true, m_gameEndOptions);
	}

	//! first search data
	//--------------------------------------------------------------------------

	//! @returns nearest enemy
	public CharacterHuman GetNearestAliveHuman(Character character)
	{
		// Scans every human; the first one seeds the minimum, and ties keep the earlier entry.
		// Example: distances 5, 2, 2 return the second human. An empty list returns null.
		CharacterHuman human = null;
		float min = 0.0f;
		foreach (CharacterHuman h in CharacterManager.Instance.GetHumans())
		{
			float dist = CharacterHelper.Distance(h, character);

			if (human == null || dist < min)
			{
				human = h;
				min = dist;
			}
		}

		return human;
	}

	//! external data
	//--------------------------------------------------------------------------

	//! @returns defeat type
	public DefeatType GetDefeatType()
	{
		return m_defeatType;
	}	
	
	//! @returns tag for bribe
	public Transform GetTagBribe()
	{
		return m_tagBribe;
	}

	//! @returns win type
	public WinType GetWinType()
	{
		return m_winType;
	}

	//! @returns true if allow bribe
	public bool IsAllowBribe()
	{
		return m_allowBribe;
	}

	//! @returns true if game is over
	public bool IsGameOver()
	{
		// True once OnGameEnded has stored the end options.
		return m_gameEndOptions != null;
	}

	//! @returns true if victory result
	public bool IsVictory()
	{
		// Requires OnGameEnded to have run, since the options are null until then.
		return m_gameEndOptions.IsVictory();
	}

	//! sets from outside
	//--------------------------------------------------------------------------
	
	//! invokes when button pressed
	public void OnButtonPressed(ResultScreen.Buttons button)
	{
		// In single mode an analytics event is logged that names the button and the level's scene.
		if (GameManager.Instance.IsSingleMode())
		{
			string levelName = GameManager.Instance.GetScenes()[GameManager.Instance.GetCurrentLevel()];
			Flurry.LogEvent("On" + button.ToString() + "Pressed_OnArena_" + levelName);
		}

		switch (button)
		{
			// These four buttons end the match; the tick states react to m_playerExecution and
			// OnExecutionEnd reads the stored button.
			case ResultScreen.Buttons.MainMenu:
			case ResultScreen.Buttons.Restart:
			case ResultScreen.Buttons.Continue:
			case ResultScreen.Buttons.BloodSkillPoint:
			{
				m_actionAfterExecution = button;
				m_playerExecution = true;
			}
			break;

			case ResultScreen.Buttons.Bribe:
			{
				// Only raises the flag; the bribe tick states act on it.
				m_playerWasGivenBribe = true;
			}
			break;

			default:
			{
				Assert.Throw("Unknown button type '" + button + "'");
			}
			break;
		}
	}

	//! invokes when player was killed
	public void OnCharacterDead(Character target, CharacterDeadInfo deadInfo)
	{
		// Only bleeding deaths are classified here; other deaths are typed by the punch and trap
		// callbacks.
		Punchable.PunchInfo info = deadInfo.m_punchInfo;

		if (info.IsBleeding())
		{
			// The first enemy in the punch info decides; a human becomes the killer.
			if (info.m_enemies[0].IsHuman())
			{
				m_killer = info.m_enemies[0] as CharacterHuman;
				m_defeatType = DefeatType.DeathFromHumanBleeding;
			}
			else
				m_defeatType = DefeatType.DeathFromBossBleeding;
		}
	}

	//! invokes when player was punched
	public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		// Only a lethal punch is recorded.
		if (current.GetHealth().IsDead())
		{
			if (attacker.IsBoss())
			{
				m_defeatType = DefeatType.DeathFromBoss;
				m_killer = null;
			}
			else if (attacker.IsLion())
			{
				m_defeatType = DefeatType.DeathFromLion;
				m_killer = null;
				m_lion = attacker as CharacterLion;
			}
			else
			{
				m_defeatType = DefeatType.DeathFromHuman;
				m_killer = attacker as CharacterHuman;
			}
		}
	}	
	
	//! invokes in Tick() when running change scene command
	void OnExecutionEnd()
	{
		// Cleared first so Tick's idle branch cannot call this again.
		m_playerExecution = false;

		GameManager gm = GameManager.Instance;

		switch (m_actionAfterExecution)
		{
			// Order matters: time-shift mode, then defeat on the current story level, then the
			// last scene, then the trial limit, then the next level.
			case ResultScreen.Buttons.Continue:
				// If current game mode is multi player and player won game
				if (gm.IsMPTimeShiftMode())
				{
					gm.PlayMainMenu(FrontendManager.Panels.EquipmentMenu);
				}
				// If current level isn't last level restart it
				else if (m_gameEndOptions.IsDefeat()
					&& gm.GetCurrentLevel() == Profile.Instance.GetStoryProgress().GetCurrentLevel())
				{
					// Example: a defeat on the level that matches story progress restarts it and
					// passes m_levelUp on.
					gm.RestartCurrentLevel(true, m_levelUp, true);
				}
				// If player win last level and we play it again go to credits.
				else if (gm.GetCurrentLevel() == gm.GetScenes().Count - 1)
				{
					if (m_gameEndOptions.IsDefeat())
						gm.RestartCurrentLevel(true, m_levelUp, true);
					else
						gm.PlayMainMenu(FrontendManager.Panels.Credits);
				}
				//gored in free version
				else if (TrialApplicationManager.IsOnAppTrial &&
					SingletonGameObject<GameManager>.Instance.GetCurrentLevel() >=
					Profile.Instance.GetCurrentSettings().TrialVersionAvailableLevels)
					gm.PlayMainMenu(FrontendManager.Panels.BunnerScreenFree);
				else
					gm.PlayNextLevel(m_levelUp);

				break;

			case ResultScreen.Buttons.Restart:
				// Restart uses the call's default arguments.
				gm.RestartCurrentLevel();
				break;

			case ResultScreen.Buttons.MainMenu:
				// If player is in quick join multiplayer mode go to multiplayer screen
				if (gm.IsMPTimeShiftMode())
				{
					gm.PlayMainMenu(FrontendManager.Panels.TimeshiftScreen);
				}
				// If player is in tournament go to Tournament Menu
				else if (gm.IsTournament())
				{
					if (TrialApplicationManager.IsOnAppTrial &&
						SingletonGameObject<GameManager>.Instance.GetCurrentLevel() >=
						Profile.Instance.GetCurrentSettings().TrialVersionAvailableLevels)
						gm.PlayMainMenu(FrontendManager.Panels.BunnerScreenFree);
					else
						gm.PlayMainMenu(FrontendManager.Panels.Single);
				}
				else
				{
					gm.PlayMainMenu(FrontendManager.Panels.MainMenu);
				}

				break;

			case ResultScreen.Buttons.BloodSkillPoint:
				// Opens the in-game character screen from the main menu flow.
				gm.PlayMainMenu(FrontendManager.Panels.IngameCharacterScreen);
				break;

			default:
				Assert.Throw("Unknown button type '" + m_actionAfterExecution + "'");
				break;
		}
	}

	//! invokes when game begins
	public void OnGameBegin(GameOptions options)
	{
		// Unsubscribes at once so the setup runs for a single game begin.
		SingletonGameObject<GameManager>.Instance.EventGameBegin -= OnGameBegin;

		// Bribe permission and sunshaft settings are stored before LoadSenators reads them.
		m_allowBribe = options.GetAllowBribe();
		m_sunshaftColor = options.GetSunshaftColour();
		m_sunshaftCaster = options.GetSunshaftCaster();

		// scene Bribe
		if (SingletonGameObject<QualityManager>.Instance.GetQuality().m_sceneQualityType != QualityManager.QualityType.Low)
		{
			LoadSenators();
		}
	}	
	
	public void LoadSenators()
	{
		// The prefab path is built from the current level type's name.
		string path =
			"Prefabs/Locations/Bribe/SceneBribe" + GameManager.Instance.GetLevelType().ToString();

		Object prefab = ResourcesProvider.LoadSync (path);
		GameObject bribeScene = Object.Instantiate(prefab) as GameObject;

		// cameras
		Camera[] cameras = bribeScene.GetComponentsInChildren<Camera>();
		// Each camera is registered, has its SunShafts component given the stored color and
		// caster, and gets post-processing; each camera is expected to carry SunShafts.
		for(int i=0; i<cameras.Length; ++i)
		{
			CameraManager.Instance.AddCamera(cameras[i]);

			// set sun shafts caster and color
			SunShafts shaft = cameras[i].GetComponent<SunShafts>();
			shaft.sunColor = m_sunshaftColor;
			shaft.sunTransform = m_sunshaftCaster;

			SingletonGameObject<QualityManager>.Instance.ApplyPostprocessingEffects(cameras[i]);
		}

		// set LODs
		GeometrySwitchingOptions[] m_LODSettings =
			bribeScene.GetComponentsInChildren<GeometrySwitchingOptions>();
		// Only LOD options not yet registered are added to the LOD manager.
		for (int i = 0; i < m_LODSettings.Length; ++i)
			if (!m_LODSettings[i].IsRegistered())
				SingletonManual<LODManager>.Instance.Register(m_LODSettings[i]);

		// The true argument includes inactive renderers, so hidden parts of the scene get the
		// quality settings too.
		SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(
			bribeScene.GetComponentsInChildren<Renderer>(true));
		SingletonGameObject<QualityManager>.Instance.ApplySkinnedMeshRendererQuality(
			bribeScene.GetComponentsInChildren<SkinnedMeshRenderer>(true));

		// The bribe tag and senator controller are looked up by object name only when a bribe is
		// allowed; otherwise m_senators stays null.
		if (IsAllowBribe())
		{
			GameObject tag= GameObject.Find("tag_bribe");
			m_tagBribe = tag.transform;

			GameObject senators = GameObject.Find("CharacterSenators");
			m_senators = senators.GetComponent<SenatorController>();
			m_senators.Init();
		}
	}

	//! invokes when game ends by something reason
	public void OnGameEnded(GameEndOptions e)
	{
		// Storing the options makes IsGameOver true and lets Tick leave its idle branch once the
		// state is set below.
		m_gameEndOptions = e; 

		if (!HudManager.Instance.m_enabled)
		{
			HudManager.Instance.Enable();
		}

		BoosterManager.Instance.EndGame();

		if (m_gameEndOptions.IsVictory())
		{
			// event Death_Cutter only for last level
			bool currCutterEvent = false;
			// The flag ends true only if at least one Death_Cutter_B_ event exists and all are
			// finished. Example: B_1 finished and B_2 unfinished gives false, so KilledAllEnemies.
			foreach (CharacterDeathEvent death_cutter in
					    SingletonManual<ScenarioManager>.Instance.Events.GetEvents<CharacterDeathEvent>())
			{
				 if (death_cutter.GetName().Contains("Death_Cutter_B_"))
				 {
					 if (death_cutter.IsFinished())
						 currCutterEvent = true;
					 else 
					 {
						 currCutterEvent = false;
						 break;
					 }
				 }
			}

			if (currCutterEvent)
				m_winType = WinType.DestroyedAllCutters;
			else
				m_winType = WinType.KilledAllEnemies;

			// if victory by time
			if (m_allowBribe)
				// turn off invulnerable player
			{
				m_player.SetGameOver(true);
				m_allowBribe = false;
			}
			else if (!GameManager.Instance.IsTutorial())
				m_bossBattle = true;

			// Clearing the killer keeps Tick's defeat branches independent of a stale attacker.
			m_killer = null;

			m_isLastBattle = GameManager.Instance.IsFinalBattle();

			// scene wreath
			HudManager.Instance.m_wreath.SetActiveInGameEnd(
				!m_bossBattle && (GameManager.Instance.IsSingleMode() || GameManager.Instance.IsMPTimeShiftMode()));

			if (GameManager.Instance.IsMPTimeShiftMode())
			{
				HudManager.Instance.HUDMultiPlayerElement.HUDSurvivalMode.PrepareGameEnd();
				HudManager.Instance.m_healthEffect.PrepareInGameEnd();
				HudManager.Instance.m_wreath.PrepareActivateTimeShift();
			}

			// Starts the sequence after m_timeToWaitCollectAllStats seconds.
			m_timeToAction = Time.time + m_timeToWaitCollectAllStats;
			m_state = State.WaitForCollectStatistic;


			CharacterHelper.FrezzeAllCharacters();

			if (!GameManager.Instance.IsTutorial())
			{
				// Records the win in the settings and saves them, except in the tutorial.
				Profile.Instance.GetCurrentSettings().SetWinLastButtle(true);
				Profile.Instance.SaveAll();
			}
		}
		else if (m_gameEndOptions.IsDefeat())
		{
			// init scene if not exist when defeat
			if (QualityManager.Instance.GetQuality().m_sceneQualityType == QualityManager.QualityType.Low && IsAllowBribe())
			{
				LoadSenators();
			}

			// Still Number means no callback typed the death, so the incident's timers are checked
			// next.
			if (m_defeatType == DefeatType.Number)
			{
				foreach (TimerEvent time in e.GetIncident().GetConditions<TimerEvent>())
				{
					if (time.NeedShow && time.IsFinished())
					{
						m_defeatType = DefeatType.TimeEnded;
						break;
					}
				}
			}

			// Then cutters: any finished Death_Cutter_E_ event gives CutterDestroyed. If none is
			// finished the type stays Number and the switch below asserts.
			if (m_defeatType == DefeatType.Number)
			{
				// deactivate cutters check only last cutters event
				bool cutterWithouEnergy = false;
				foreach (CharacterDeathEvent event_cutter in 
					SingletonManual<ScenarioManager>.Instance.Events.GetEvents<CharacterDeathEvent>())
				{
					if (event_cutter.GetName().Contains("Death_Cutter_E_"))
					{
						cutterWithouEnergy = cutterWithouEnergy || event_cutter.IsFinished();
					}
				}

				if (cutterWithouEnergy)
					m_defeatType = DefeatType.CutterDestroyed;
			}

			switch (m_defeatType)
			{
				// nothing 
				case DefeatType.DeathFromHuman:
				break;

				case DefeatType.DeathFromHumanBleeding:
				{
					// A bleeding killer that has died is replaced by the nearest human.
					if (m_killer.GetHealth().IsDead())
						m_killer = GetNearestAliveHuman(m_player);
				}
				break;

				case DefeatType.DeathFromBoss:
				case DefeatType.DeathFromBossBleeding:
				{
					m_killer = null;
				}
				break;

				case DefeatType.DeathFromLion:
				{
					// The nearest human stands in as killer so the killer sequence plays; with no
					// humans it stays null and a killer-less path runs.
					m_killer = GetNearestAliveHuman(m_player);
				}
				break;

				case DefeatType.CutterDestroyed:
				case DefeatType.TimeEnded:
				{
					m_killer = null;

					// A running lion QTE is force-stopped and collision between player and lion is
					// turned back on before the player is marked game over.
					if (m_player.GetQTELion() != null)
					{
						CharacterLion characterLion = m_player.GetQTELion();
						(characterLion.GetLocomotion().GetActiveModeController() as CharacterModeControllerLionQTE)
							.ForceStopQTE();
						Physics.IgnoreCollision(
							m_player.GetLocomotion().GetCharacterController(),
							characterLion.GetLocomotion().GetCharacterController(), false);
					}

					m_player.SetGameOver(true);
				}
				break;

				case DefeatType.DeathFromTrap:
				{
					m_killer = null;
				}
				break;

				case DefeatType.DeathFromTrapWithGore:
				{
					m_killer = null;
					// A gore death rules out a bribe.
					m_allowBribe = false;
				}
				break;

				default:
				{
					Assert.Throw("Wrong DefeatType '" + m_defeatType + "'");
				}
				break;
			}

			// Same statistics delay and freeze as the victory branch.
			m_timeToAction = Time.time + m_timeToWaitCollectAllStats;
			m_state = State.WaitForCollectStatistic;
			
			CharacterHelper.FrezzeAllCharacters();

			// In single or tutorial mode a defeat on a level's first launch logs an analytics
			// event with the level index.
			if (GameManager.Instance.IsSingleMode() || GameManager.Instance.IsTutorial())
			{
				// Send metrica for lust when on a mission after your very first launch defeat
				if (Profile.Instance.GetStoryProgress().IsFirstLaunch(GameManager.Instance.GetCurrentLevel()))
				{
					Flurry.LogEvent("Defeat on level " +
						GameManager.Instance.GetCurrentLevel());
				}
			}

			// Records the loss in the settings and saves them.
			Profile.Instance.GetCurrentSettings().SetWinLastButtle(false);
			Profile.Instance.SaveAll();
		}
		else if (!m_gameEndOptions.IsMainMenu() && !m_gameEndOptions.IsRestart())
		{
			// Main-menu and restart ends only store the options; the state is left as it is.
			Assert.Throw("Unknown game end type " + m_gameEndOptions.GetEndType());
		}
	}

	//! invokes when player was damaged by trap
	public void OnTrapDamaged(Character current, Trap trap, Punchable.PunchInfo punchInfo)
	{
		// Only lethal trap damage is recorded; a severed body part marks a gore death, which later
		// disables the bribe.
		if (current.GetHealth().IsDead())
		{
			if (punchInfo.m_partCutoff != CharacterPart.None)
				m_defeatType = DefeatType.DeathFromTrapWithGore;
			else
				m_defeatType = DefeatType.DeathFromTrap;
		}
	}

	//! invokes when player up level in game
	public void OnLevelUp(int level)
	{
		// Passed to RestartCurrentLevel and PlayNextLevel in OnExecutionEnd.
		m_levelUp = true;
	}

	//! this action does not required
	public void OnTrapHandsOfFateSent()
	{
	}
}
