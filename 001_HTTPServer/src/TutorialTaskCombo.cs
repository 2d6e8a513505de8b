/*
 * Tutorial step that ends once the player lands at least m_comboCount punches on the opponent
 * without a combo penalty. SetActive records both characters' health. The hand demo then loops,
 * and after each full loop both healths are restored to those values. Any touch, or a newly
 * pressed joystick attack, hides the demo and delays its next showing by m_pause seconds.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskCombo : TutorialTask
{
	/// <summary>
	/// Time.time at which the demo may show again; this is game time, unlike the real-time play
	/// clock.
	/// </summary>
	private float 	m_timeout			= 0.0f;
	private float 	m_pause				= 4.0f;
	private float 	m_playerHealth		= 0.0f;
	private float 	m_opponentHealth	= 0.0f;
	
	private int  	m_comboCount		= 4;
	
	private bool 	m_isJoystickPressed	= false;

	public TutorialTaskCombo()
	{}

	public override void Init ( TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init ( hands, TaskName.TN_combo, joystickAtlas, keyboardAtlas);
	}

	protected override void Init ( TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{		
		base.Init ( hands, name, joystickAtlas, keyboardAtlas);

		m_animationName = "Hand_combo";
		
		m_animationLength = m_animation[m_animationName].clip.length;
		
		m_animationLengthInvert = 1.0f / m_animationLength;
		
	}
	
	/// <summary>
	/// Disable is called on the opponent's character on every check while an opponent exists; with
	/// no opponent only input handling runs.
	/// </summary>
	protected override bool IsDone()
	{
		if ( SingletonManual<CharacterManager>.Instance.GetPlayer().GetOpponent() != null )
		{
			SingletonManual<CharacterManager>.Instance.GetPlayer().GetOpponent().GetCharacter().Disable();
			
			if ( !SingletonManual<CharacterManager>.Instance.GetPlayer().GetComboController().IsPenalty() &&
			    SingletonManual<CharacterManager>.Instance.GetPlayer().GetComboController().GetPunchCount(SingletonManual<CharacterManager>.Instance.GetPlayer().GetOpponent().GetCharacter()) >= m_comboCount)
			{
				return true;
			}
		}
		
		foreach (Touch touch in Input.touches) 
		{
			if ( touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved ) 
			{
				DoAction ();
			}
		}
		
		// Rising edge only: a held button triggers DoAction once.
		if ( !m_isJoystickPressed && IsSomeJoystickButtonPressed ())
		{
			DoAction ();
		}
		m_isJoystickPressed = IsSomeJoystickButtonPressed();
		
		return false;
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
	
	/// <summary>
	/// Acts only while the demo is visible: it hides the demo, rewinds it, clears the trail and
	/// sets the timeout to now plus m_pause, here 4 seconds.
	/// </summary>
	private void DoAction()
	{
		if ( m_animation.gameObject.activeInHierarchy )
		{
			m_animation.gameObject.SetActive( false );
			
			m_playTime = 0.0f;
			m_animation[m_animationName].normalizedTime = m_playTime * m_animationLengthInvert;
			
			m_tail2D.Clear ();
			
			m_timeout = Time.time + m_pause;
		}
	}

	public override void Tick()
	{
		if ( m_active )
		{
			// A forced finish ends the step even without the combo.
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
			
			// Because of the short-circuit &&, Play is called only after the timeout.
			if ( ( Time.time >= m_timeout && m_animation.Play ( m_animationName ) ) )
			{
				// Reactivating resets m_lastTickTime so the time spent hidden is not added to play
				// time.
				if ( ! m_animation.gameObject.activeInHierarchy )
				{
					m_animation.gameObject.SetActive ( true );
					m_lastTickTime = Time.realtimeSinceStartup;
				}

				m_animation[m_animationName].normalizedTime = m_playTime * m_animationLengthInvert;
				
				m_playTime += Time.realtimeSinceStartup - m_lastTickTime;
				m_lastTickTime = Time.realtimeSinceStartup;
				
				if ( m_playTime >= m_animation[m_animationName].length )
				{
					m_playTime = 0.0f;
					
					m_animation[m_animationName].normalizedTime = m_playTime * m_animationLengthInvert;
					
					m_tail2D.Clear ();
					
					m_timeout = Time.time + m_pause;
					
					// After each full demo loop both healths return to the values taken at
					// activation, and the demo hides for m_pause seconds.
					CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
					player.GetHealth().SetCurrentHealth ( m_playerHealth );
					player.GetOpponent().GetCharacter().GetHealth().SetCurrentHealth ( m_opponentHealth );

					m_animation.gameObject.SetActive ( false );
				}
			}
			m_animation.Sample ();
		}
	}


	
	public override void SetActive ( CursorController.InputType lastInputType )
	{
		base.SetActive(lastInputType);
		
		CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		m_playerHealth = player.GetHealth().GetCurrentHealth ();
		m_opponentHealth = player.GetOpponent().GetCharacter().GetHealth().GetCurrentHealth ();
		
		// Seeds the edge detector with the button state at activation.
		m_isJoystickPressed = IsSomeJoystickButtonPressed();
	}
}
