/*
 * Runs a tutorial step that waits for a vertical fight move. A finger must hold the move control
 * while a second finger swipes close to the 0 or 180 degree direction, or the MoveY joystick axis
 * must be newly pressed. SetActive schedules a pause before the opponent's attack. Tick applies
 * the pause once, animates a guide hand for touch-only input and polls IsDone. On completion it
 * forces MoveY to +1 for an upward swipe and to -1 otherwise.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialTaskFightMove : TutorialTask
{
	Animation m_secondAnimation;
	CharacterStateControllerPlayer m_controller;

	int m_movePressedId = -1;
	int m_moveSlideId = -1;

	bool m_movePressed = false;
	bool m_moveSlide = false;

	Tail2D m_secondTail2D;

	float m_pauseTime;

	float m_secondAnimationLength;
	float m_secondAnimationLengthInvert;
	float m_secondPlayTime;
	float m_secondLastTickTime;

	float m_slowTime;

	bool m_isUpSlide = false;
	bool m_pauseActive = false;
	
	string m_secondAnimationName;
	bool m_leftHanded = false;

	bool m_isJoystickPressed = false;

	public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init(hands, TaskName.TN_fightMove, joystickAtlas, keyboardAtlas);
	}

	protected override void Init(TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		base.Init(hands, name, joystickAtlas, keyboardAtlas);

		// The task drives MoveY, and both the joystick check and the forced state use this axis.
		m_action = CharacterStateControllerHuman.Action.MoveY;

		m_leftHanded = Profile.Instance.GetCurrentSettings().IsLeftHanded();

		// The second animation must be assigned before SetHandeness, which reads its clip length.
		m_secondAnimation = hands.m_secondAnimation;
		m_secondTail2D = hands.m_secondTail2D;

		SetHandeness();

		m_controller = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;
	}

	protected override bool IsDone()
	{
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				if (m_controller.IsMovePressed(touch.position))
				{
					m_movePressed = true;
					m_movePressedId = touch.fingerId;
				}
				else
				{
					m_moveSlide = true;
					m_moveSlideId = touch.fingerId;
				}
			}
			else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
			{
				if (m_movePressed && m_movePressedId == touch.fingerId)
				{
					m_movePressed = false;
					m_movePressedId = -1;
				}

				if (m_moveSlide && touch.fingerId == m_moveSlideId)
				{
					m_moveSlide = false;
					m_moveSlideId = -1;
				}

				m_errorInput = false;
			}

			if (m_movePressed && m_moveSlide && m_moveSlideId == touch.fingerId)
			{
				// Tracks the largest per-frame movement seen. Evaluation happens only on a frame
				// whose movement no longer grows past that peak.
				if (Helper.deltaPosition(touch).magnitude > m_magnitude)
				{
					m_magnitude = Helper.deltaPosition(touch).magnitude;
					m_deltaPosition = Helper.deltaPosition(touch);
				}
				else
				{
					float angle = Angle(m_deltaPosition);

					if ((m_deltaPosition.magnitude / m_resolution.width) > m_attackDelta)
					{
						// A peak swipe past m_attackDelta of the screen width that lies outside
						// both 22.5 degree cones flags the input as wrong until a finger lifts.
						if (!(angle <= 22.5f && angle >= -22.5f) && !(angle >= 157.5f || angle <= -157.5f))
							m_errorInput = true;
					}

					if ((angle <= 22.5f && angle >= -22.5f) || (angle >= 157.5f || angle <= -157.5f))
					{
						m_offsetSlide += m_magnitude;
						// Each evaluated frame adds the peak magnitude. Completion needs a quarter
						// of the screen height; at 800 px high that is 200 px, such as two frames
						// at 110 px.
						if (m_offsetSlide >= 0.25f * m_resolution.height && m_errorInput == false)
						{
							// The direction comes from the sign of the peak delta's y component.
							m_isUpSlide = m_deltaPosition.y > 0.0f;
							m_done = true;
							return true;
						}
					}

					// Resets the peak to the current movement, so the next frame compares against
					// it rather than against the old peak.
					m_magnitude = Helper.deltaPosition(touch).magnitude;
				}
			}
		}

		int joystickAxisRaw = InputUtils.GetAxisRawInt(CharacterStateControllerHuman.Action.MoveY.ToString());
		if (!m_isJoystickPressed && joystickAxisRaw != 0)
		{
			// The joystick axis sign decides the forced MoveY direction.
			m_isUpSlide = joystickAxisRaw > 0;

			return true;
		}
		m_isJoystickPressed = joystickAxisRaw != 0;

		return false;
	}

	public override void Tick()
	{
		base.Tick();

		if (m_active == true)
		{
			// The pause is requested only once per activation.
			if (Time.time >= m_pauseTime && !m_pauseActive)
			{
				SingletonManual<SlowmotionManager>.Instance.SetTimeScale(0.0f, m_slowTime);
				m_pauseActive = true;
			}

			if (!IsJoystickAvailable && !IsKeyboardAvailable)
			{
				// The guide hand advances by real time because the pause may set the time scale to
				// zero; it rewinds and clears its trail at the end of the clip.
				if (m_secondAnimation.Play(m_secondAnimationName) == true)
				{
					m_secondAnimation[m_secondAnimationName].normalizedTime = m_secondPlayTime * m_secondAnimationLengthInvert;
					m_secondPlayTime += Time.realtimeSinceStartup - m_secondLastTickTime;
					m_secondLastTickTime = Time.realtimeSinceStartup;

					if (m_secondPlayTime >= m_secondAnimation[m_secondAnimationName].length)
					{
						m_secondPlayTime = 0.0f;
						m_secondAnimation[m_secondAnimationName].normalizedTime = m_secondPlayTime * m_secondAnimationLengthInvert;
						m_secondTail2D.Clear();
					}
				}

				m_secondAnimation.Sample();
			}

			if (IsDone() || m_forceDone)
			{
				m_active = false;
				m_done = true;
				StopDisableAnimation();
				m_secondAnimation.Stop();
				m_secondAnimation.gameObject.SetActive(false);

				SingletonManual<SlowmotionManager>.Instance.Reset();
				SingletonGameObject<MessageManager>.Instance.SetActive(true);

				// Positive MoveY for an upward swipe or joystick input, negative otherwise.
				if (m_isUpSlide)
					SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState(m_action, 1.0f);
				else
					SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState(m_action, -1.0f);
			}

			// A handedness change during the task swaps both the block and the swipe animations.
			if (m_leftHanded != Profile.Instance.GetCurrentSettings().IsLeftHanded())
			{
				m_leftHanded = !m_leftHanded;
				SetHandeness();
			}
		}
	}

	public override void SetActive(CursorController.InputType lastInputType)
	{
		base.SetActive(lastInputType);

		Character opponent = SingletonManual<CharacterManager>.Instance.GetPlayer().GetOpponent().GetCharacter();
		if (opponent.IsLion() == true)
		{
			m_slowTime = 0.05f;
			// The pause lands a margin before the attack start: a lion with a 1.0 s attack start
			// pauses 0.85 s from now, any other opponent 0.6 s from now.
			m_pauseTime = Time.time + opponent.GetAttackTimeStart() - 0.1f - m_slowTime;
		}
		else
		{
			m_slowTime = 0.2f;
			m_pauseTime = Time.time + opponent.GetAttackTimeStart() - 0.2f - m_slowTime;
		}

		if (!IsJoystickAvailable && !IsKeyboardAvailable)
		{
			m_secondAnimation.gameObject.SetActive(true);
			m_secondAnimation.Play(m_secondAnimationName);
		}

		m_secondTail2D.Clear();
		m_tail2D.enabled = false;

		// Seeds the MoveY axis state so a stick held at activation does not count.
		m_isJoystickPressed = InputUtils.GetAxisRawInt(CharacterStateControllerHuman.Action.MoveY.ToString()) != 0;
	}

	public void SetHandeness()
	{
		if (m_leftHanded)
		{
			m_animationName = "Hand_block_long_left";
			m_secondAnimationName = "Hand_updown_left";
		}
		else
		{
			m_animationName = "Hand_block_long";
			m_secondAnimationName = "Hand_updown";
		}

		m_animationLength = m_animation[m_animationName].clip.length;
		m_animationLengthInvert = 1.0f / m_animationLength;

		// Recomputed here because the swipe animation name depends on handedness.
		m_secondAnimationLength = m_secondAnimation[m_secondAnimationName].clip.length;
		m_secondAnimationLengthInvert = 1.0f / m_secondAnimationLength;
	}
}
