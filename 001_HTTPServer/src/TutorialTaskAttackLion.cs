/*
 * Tutorial step that waits for one directional attack, from either a touch swipe or a newly
 * pressed joystick attack button. SetActive runs the base reset, asks SlowmotionManager for a time
 * scale of 0 with 0.2, and records whether a button is already held. Each Tick first advances the
 * base hand demo, then polls IsDone. On success it hides the hand, forces the player's state
 * controller into the chosen attack, resets slow motion and shows messages again.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskAttackLion : TutorialTask
{
	private CharacterStateControllerPlayer m_playerController;

	/// <summary>
	/// Button state from the previous poll, so only a press that starts during the task counts.
	/// </summary>
	private bool m_joystickPressed = false;

	public TutorialTaskAttackLion()
	{}

	public override void Init ( TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init ( hands, TaskName.TN_attackLion, joystickAtlas, keyboardAtlas);
	}

	/// <summary>
	/// Needs hands with a Hand_combo clip; the inverse length turns play time in seconds into
	/// normalizedTime.
	/// </summary>
	protected override void Init ( TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{		
		base.Init ( hands, name, joystickAtlas, keyboardAtlas);

		m_animationName = "Hand_combo";
		
		m_animationLength = m_animation[m_animationName].clip.length;
		
		m_animationLengthInvert = 1.0f / m_animationLength;

	}
	
	/// <summary>
	/// While a touch moves, the largest per-frame delta seen so far is kept as the swipe. The first
	/// frame whose delta is not larger ends the swipe, and it is judged from that peak. A peak
	/// shorter than m_attackDelta of screen width only lowers m_magnitude, so a later, bigger delta
	/// can replace it. Example: width 1000 and peak (30, 0) give 0.03 &gt; 0.02, Angle returns -90
	/// and the action is AttackR.
	/// </summary>
	protected override bool IsDone()
	{	
		foreach (Touch touch in Input.touches) 
		{
			if ( touch.phase == TouchPhase.Moved ) 
			{
				if ( touch.deltaPosition.magnitude > m_magnitude )
				{
					m_magnitude = touch.deltaPosition.magnitude;
					m_deltaPosition = touch.deltaPosition;
				}
				else
				{
					if ( m_deltaPosition.magnitude / m_resolution.width > m_attackDelta ) 
					{
						float angle = Angle ( m_deltaPosition);
						
						// Eight 45-degree sectors around the Angle result, centered on 0 for up,
						// 90 for left, -90 for right and 180 for down. A value exactly on a border
						// takes the first matching branch, so 22.5 gives AttackUL.
						if ( angle >= 157.5f || angle <= -157.5f)
							m_action = CharacterStateControllerHuman.Action.AttackD;
						else if ( angle >= 112.5f && angle <= 157.5f)
							m_action = CharacterStateControllerHuman.Action.AttackDL;
						else if ( angle >= 67.5f && angle <= 112.5f)
							m_action = CharacterStateControllerHuman.Action.AttackL;
						else if ( angle >= 22.5f && angle <= 67.5f)
							m_action = CharacterStateControllerHuman.Action.AttackUL;
						else if ( angle <= 22.5f && angle >= -22.5f)
							m_action = CharacterStateControllerHuman.Action.AttackU;
						else if ( angle >= -67.5f && angle <= -22.5f)
							m_action = CharacterStateControllerHuman.Action.AttackUR;
						else if ( angle >= -112.5f && angle <= -67.5f)
							m_action = CharacterStateControllerHuman.Action.AttackR;
						else if ( angle >= -157.5f && angle <= -112.5f)
							m_action = CharacterStateControllerHuman.Action.AttackDR;
						
						return true;
					}
					else
					{
						m_magnitude = touch.deltaPosition.magnitude;
					}
				}
			}
			else if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ) 
			{
				// A lifted or canceled touch is judged the same way; a swipe that is too short
				// clears the stored peak for the next touch.
				if ( m_deltaPosition.magnitude / m_resolution.width > m_attackDelta ) 
				{
					float angle = Angle ( m_deltaPosition);
					
					if ( angle >= 157.5f || angle <= -157.5f)
						m_action = CharacterStateControllerHuman.Action.AttackD;
					else if ( angle >= 112.5f && angle <= 157.5f)
						m_action = CharacterStateControllerHuman.Action.AttackDL;
					else if ( angle >= 67.5f && angle <= 112.5f)
						m_action = CharacterStateControllerHuman.Action.AttackL;
					else if ( angle >= 22.5f && angle <= 67.5f)
						m_action = CharacterStateControllerHuman.Action.AttackUL;
					else if ( angle <= 22.5f && angle >= -22.5f)
						m_action = CharacterStateControllerHuman.Action.AttackU;
					else if ( angle >= -67.5f && angle <= -22.5f)
						m_action = CharacterStateControllerHuman.Action.AttackUR;
					else if ( angle >= -112.5f && angle <= -67.5f)
						m_action = CharacterStateControllerHuman.Action.AttackR;
					else if ( angle >= -157.5f && angle <= -112.5f)
						m_action = CharacterStateControllerHuman.Action.AttackDR;
					
					return true;
				}
				else
				{
					m_deltaPosition = Vector2.zero;
					m_magnitude = 0.0f;
				}

			}
		}

		// Joystick input counts only on the frame a button goes from released to pressed.
		if ( !m_joystickPressed && IsSomeJoystickButtonPressed())
		{
			m_action = GetCurrentJoystickPressedAction();
			return true;
		}
		m_joystickPressed = IsSomeJoystickButtonPressed();

		return false;
	}

	public override void Tick()
	{
				
		base.Tick ();
		
		if ( m_active && IsDone () )
		{
			m_active = false;
			m_done = true;
			StopDisableAnimation ();
			SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState( m_action, true);
			SingletonManual<SlowmotionManager>.Instance.Reset ();
			
			SingletonGameObject<MessageManager>.Instance.SetActive ( true );
		}
	}

	private bool IsSomeJoystickButtonPressed()
	{
		return (GetCurrentJoystickPressedAction () != CharacterStateControllerHuman.Action.Number);
	}

	/// <summary>
	/// Checks the buttons in a fixed order and returns the first match. The diagonal and horizontal
	/// buttons both give AttackDL, and Number means no button is pressed.
	/// </summary>
	private CharacterStateControllerHuman.Action GetCurrentJoystickPressedAction ()
	{
		if ( CharacterStateControllerPlayer.IsJoystickRawDiagonalAttackPressed () )
		{
			return CharacterStateControllerHuman.Action.AttackDL;
		}

		if ( CharacterStateControllerPlayer.IsJoystickRawHorizontalAttackPressed () )
		{
			return CharacterStateControllerHuman.Action.AttackDL;
		}

		if ( CharacterStateControllerPlayer.IsJoystickRawDownAttackPressed () )
		{
			return CharacterStateControllerHuman.Action.AttackD;
		}

		if ( CharacterStateControllerPlayer.IsJoystickRawUpAttackPressed () )
		{
			return CharacterStateControllerHuman.Action.AttackU;
		}

		return CharacterStateControllerHuman.Action.Number;

	}
	
	public override void SetActive ( CursorController.InputType lastInputType )
	{
		base.SetActive(lastInputType);

		SingletonManual<SlowmotionManager>.Instance.SetTimeScale ( 0.0f, 0.2f);
		m_playerController = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;

		// Seeds the edge detector so a button held at activation is not taken as an attack.
		m_joystickPressed = IsSomeJoystickButtonPressed();
	}
}
