/*
 * Tutorial step teaching a four-hit finishing combo. The demo plays Hand_combo4_0 to Hand_combo4_3
 * in turn while the HUD combo counter shows 1 to 4. It restores both healths after each clip and
 * pauses m_pause seconds after the fourth. The opponent stays in god mode until the player's last
 * combo action is ComboFin with enough punches and no penalty; then god mode is lifted, a still
 * living opponent takes an execute hit equal to its maximum health, and the step ends. Player
 * input or an ongoing attack hides the demo and keeps it hidden.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskCombo4 : TutorialTask
{
	private float 	m_timeout			= 0.0f;
	private float 	m_pause				= 2.0f;
	private float 	m_playerHealth		= 0.0f;
	private float 	m_opponentHealth	= 0.0f;
	
	private int  	m_comboCount		= 4;
	
	private bool 	m_isJoystickPressed	= false;
	
	/// <summary>
	/// Cached in SetActive; IsDone and Tick rely on it being set.
	/// </summary>
	private CharacterHuman	m_player;

	/// <summary>
	/// Stage of the demo sequence, 0 to 3 while playing; AnimationName reads it.
	/// </summary>
	private int		m_curAnimationIndex = -1;
	private int		m_animationsCount 	= 4;

	public TutorialTaskCombo4()
	{}

	public override void Init ( TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init ( hands, TaskName.TN_combo4, joystickAtlas, keyboardAtlas);
	}

	protected override void Init ( TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{		
		base.Init ( hands, name, joystickAtlas, keyboardAtlas);

		// Must be 0 before AnimationName is read, since the field starts at -1.
		m_curAnimationIndex = 0;
		m_animationName = AnimationName;
		
		m_animationLength = m_animation[m_animationName].clip.length;
		
		m_animationLengthInvert = 1.0f / m_animationLength;
		
	}
	
	protected override bool IsDone()
	{
		// Any action other than a qualifying ComboFin re-enables god mode on a living opponent, so
		// earlier hits cannot kill it.
		if ( m_player.GetOpponent() != null )
		{
			if ( m_player.GetComboController().GetLastActionType() == CharacterComboControllerDesc.ActionType.ComboFin )
			{
				if (!m_player.GetComboController().IsPenalty () &&
				    m_player.GetComboController().GetPunchCount(m_player.GetOpponent().GetCharacter()) >= m_comboCount)
				{
					m_player.GetOpponent().GetCharacter().GetHealth().SetGodMode ( false );

					if ( ! m_player.GetOpponent().GetCharacter().GetHealth().IsDead() )
					{
						// The hit's damage equals the opponent's maximum health, the cut-off part
						// is PartAll and m_enemy is set to the player.
						Punchable.PunchInfo punchInfo = new Punchable.PunchInfo();
						punchInfo.m_valid = true;
						punchInfo.m_type = PunchType.FHEXECUTE;
						punchInfo.m_enemy = m_player;
						punchInfo.m_damageDone = m_player.GetOpponent().GetCharacter ().GetHealth().GetMaxHealth();
						punchInfo.m_weapon = m_player.GetOpponent().GetCharacter().GetWeaponMain();
						punchInfo.m_partCutoff = CharacterPart.PartAll;
						
						m_player.GetOpponent().GetCharacter().TakeHit ( punchInfo, false );
					}
					return true;
				}
			}
			else
			{
				if ( m_player.GetOpponent().GetCharacter().GetHealth().IsAlive () )
				{
					m_player.GetOpponent().GetCharacter().GetHealth().SetGodMode ( true );
				}
			}
		}
		
		foreach (Touch touch in Input.touches) 
		{
			if ( touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved ) 
			{
				DoAction ();
			}
		}
		
		if ( !m_isJoystickPressed && IsSomeJoystickButtonPressed ())
		{
			DoAction ();
		}
		m_isJoystickPressed = IsSomeJoystickButtonPressed();

		// Each frame the player is attacking pushes the timeout m_pause seconds ahead, so the demo
		// stays hidden until 2 seconds after the last attacking frame.
		if ( m_player.StateIsAttacking () )
		{
			m_timeout = Time.time + m_pause;
		}

		return false;
	}
	
	/// <summary>
	/// Besides hiding and rewinding the demo, it clears the HUD counter and returns to stage 0,
	/// reloading the clip name and length when the stage changed.
	/// </summary>
	private void DoAction()
	{
		if ( m_animation.gameObject.activeInHierarchy )
		{
			SingletonManual<HudManager>.Instance.m_comboCounter.SetCurrentState ( false, -1, CharacterComboControllerDesc.ActionType.Number );
			
			m_animation.gameObject.SetActive( false );
			
			m_playTime = 0.0f;
			m_animation[m_animationName].normalizedTime = m_playTime * m_animationLengthInvert;
			
			m_tail2D.Clear ();
			
			m_timeout = Time.time + m_pause;

			if ( m_curAnimationIndex != 0 )
			{
				m_curAnimationIndex = 0;

				m_animationName = AnimationName;
				
				m_animationLength = m_animation[m_animationName].clip.length;
				
				m_animationLengthInvert = 1.0f / m_animationLength;
			}
			
		}
	}
	
	private bool IsSomeJoystickButtonPressed()
	{
		if ( CharacterStateControllerPlayer.IsJoystickRawDiagonalAttackPressed () )
		{
			return true;
		}
		
		if ( CharacterStateControllerPlayer.IsJoystickRawHorizontalAttackPressed () )
		{
			return true;
		}
		
		if ( CharacterStateControllerPlayer.IsJoystickRawDownAttackPressed () )
		{
			return true;
		}
		
		if ( CharacterStateControllerPlayer.IsJoystickRawUpAttackPressed () )
		{
			return true;
		}
		
		return false;
	}
		
	public override void Tick()
	{
		if ( m_active )
		{
			if (IsDone () || m_forceDone)
			{
				m_active = false;
				m_done = true;
				
				StopDisableAnimation ();
				
				SingletonManual<SlowmotionManager>.Instance.Reset ();
				SingletonGameObject<MessageManager>.Instance.SetActive ( true );

				return;
			}

			//twicks
			if ( IsJoystickAvailable )
			{
				return;
			}
			
			if ( IsKeyboardAvailable)
			{
				return;
			}

			// The short-circuit && delays Play until the timeout, and a reactivated object gets a
			// fresh m_lastTickTime so hidden time is not counted.
			if ( ( Time.time >= m_timeout && m_animation.Play ( m_animationName ) ) )
			{
				if ( ! m_animation.gameObject.activeInHierarchy )
				{
					m_animation.gameObject.SetActive ( true );
					m_lastTickTime = Time.realtimeSinceStartup;
				}
				
				m_animation[m_animationName].normalizedTime = m_playTime * m_animationLengthInvert;

				// The HUD counter mirrors the stage every frame: 1 and 2 Regular, 3 Combo, 4
				// ComboFin.
				switch ( m_curAnimationIndex )
				{
					case 0:
						SingletonManual<HudManager>.Instance.m_comboCounter.SetCurrentState ( true, 1, CharacterComboControllerDesc.ActionType.Regular );
						break;
					case 1:
						SingletonManual<HudManager>.Instance.m_comboCounter.SetCurrentState ( true, 2, CharacterComboControllerDesc.ActionType.Regular );
						break;
					case 2:
						SingletonManual<HudManager>.Instance.m_comboCounter.SetCurrentState ( true, 3, CharacterComboControllerDesc.ActionType.Combo );
						break;
					case 3:
						SingletonManual<HudManager>.Instance.m_comboCounter.SetCurrentState ( true, 4, CharacterComboControllerDesc.ActionType.ComboFin );
						break;
				}

				m_playTime += Time.realtimeSinceStartup - m_lastTickTime;
				m_lastTickTime = Time.realtimeSinceStartup;
				
				if ( m_playTime >= m_animation[m_animationName].length )
				{
					m_playTime = 0.0f;
					
					m_animation[m_animationName].normalizedTime = m_playTime * m_animationLengthInvert;
					
					m_tail2D.Clear ();
					
					m_player.GetHealth().SetCurrentHealth ( m_playerHealth );
					m_player.GetOpponent().GetCharacter().GetHealth().SetCurrentHealth ( m_opponentHealth );

					// Moves to the next clip. No pause is added between stages, so the next clip
					// may start on the next frame. Example: finishing stage 3 makes the index 4,
					// which wraps to 0, clears the counter and waits m_pause seconds.
					++ m_curAnimationIndex;

					if ( m_curAnimationIndex >= m_animationsCount )
					{
						m_timeout = Time.time + m_pause;

						SingletonManual<HudManager>.Instance.m_comboCounter.SetCurrentState ( false, -1, CharacterComboControllerDesc.ActionType.Number );

						m_curAnimationIndex = 0;
					}

					// Hiding here makes the next Play reset the real-time clock; the clip name and
					// length are then reloaded for the new stage.
					m_animation.gameObject.SetActive ( false );

					m_animationName = AnimationName;
					
					m_animationLength = m_animation[m_animationName].clip.length;
					
					m_animationLengthInvert = 1.0f / m_animationLength;
				}
			}
			m_animation.Sample ();

		}
	}
	

	
	public override void SetActive ( CursorController.InputType lastInputType )
	{
		base.SetActive(lastInputType);
		
		m_player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		m_playerHealth = m_player.GetHealth().GetCurrentHealth ();
		// God mode is set at activation, so the opponent is protected from the first frame, before
		// IsDone first runs.
		m_player.GetOpponent().GetCharacter().GetHealth().SetGodMode ( true );
		m_opponentHealth = m_player.GetOpponent().GetCharacter().GetHealth().GetCurrentHealth ();
		m_isJoystickPressed = IsSomeJoystickButtonPressed();
	}

	/// <summary>
	/// Builds the clip name from the stage, e.g. stage 2 gives Hand_combo4_2.
	/// </summary>
	private string AnimationName
	{
		get{ return "Hand_combo4_" + m_curAnimationIndex.ToString();}
	}
}
