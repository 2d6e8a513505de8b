/*
 * Runs a tutorial step that waits for a sideways dodge. SetActive schedules a pause just before
 * the opponent's attack begins. Tick applies that pause once, drives a guide hand animation when
 * neither joystick nor keyboard is available, and polls IsDone every frame. IsDone accepts two
 * kinds of input: a finger held on the move control while a second finger slides within the 45 to
 * 135 or -135 to -45 degree bands, or a fresh MoveX joystick press. On success Tick resets the
 * slowmotion, shows messages again and forces the player's MoveX to +1, or to -1 for the left band
 * or a negative axis.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialTaskDodge : TutorialTask
{
	Animation m_secondAnimation;
	CharacterStateControllerPlayer m_controller;

	/// <summary>
	/// Finger ids of the touch on the move control and of the sliding touch; -1 means no finger is
	/// tracked.
	/// </summary>
	int m_movePressedId = -1;
	int m_moveSlideId = -1;

	bool m_movePressed = false;
	bool m_moveSlide = false;

	Vector2 m_moveSlideStartPos;
	/// <summary>
	/// Last slide step longer than m_moveDelta of the screen width. IsDone adds it to the slide
	/// total on every frame the finger stays tracked, even when no new step was taken.
	/// </summary>
	Vector2 m_moveSlideDeltaPos = Vector2.zero;
	Tail2D m_secondTail2D;

	float m_pauseTime;

	float m_secondAnimationLength;
	float m_secondAnimationLengthInvert;
	float m_secondPlayTime;
	float m_secondLastTickTime;

	/// <summary>
	/// Fraction of the screen width a slide must pass to count as a step; on a 1000 px wide screen
	/// that is 50 px.
	/// </summary>
	float m_moveDelta = 0.05f;

	float m_slowTime;

	bool m_left = false;
	bool m_pauseActive = false;

	string m_secondAnimationName;
	bool m_leftHanded = false;

	bool m_isJoystickPressed = false;

	public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init(hands, TaskName.TN_dodge, joystickAtlas, keyboardAtlas);
	}

	protected override void Init(TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		base.Init(hands, name, joystickAtlas, keyboardAtlas);

		m_action = CharacterStateControllerHuman.Action.MoveX;

		if (Profile.Instance.GetCurrentSettings().IsLeftHanded())
			m_leftHanded = true;

		SetHandeness();

		m_secondAnimationName = "Hand_right_left_right";
		m_secondAnimation = hands.m_secondAnimation;
		m_secondAnimationLength = m_secondAnimation[m_secondAnimationName].clip.length;
		// The reciprocal lets Tick turn seconds played into normalized time with a multiply; a 2 s
		// clip gives 0.5, so 0.5 s played becomes 0.25.
		m_secondAnimationLengthInvert = 1.0f / m_secondAnimationLength;
		m_secondTail2D = hands.m_secondTail2D;
		m_controller = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;
	}

	protected override bool IsDone()
	{
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				// A new touch on the move control arms the hold; any other new touch becomes the
				// slide finger and restarts its start point and step.
				if (m_controller.IsMovePressed(touch.position))
				{
					m_movePressed = true;
					m_movePressedId = touch.fingerId;
				}
				else
				{
					m_moveSlide = true;
					m_moveSlideId = touch.fingerId;
					m_moveSlideStartPos = touch.position;
					m_moveSlideDeltaPos = Vector2.zero;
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
					m_moveSlideDeltaPos = Vector2.zero;
				}

				// Lifting any finger clears the wrong-direction flag, so a rejected swipe can be
				// tried again.
				m_errorInput = false;
			}

			// Slide handling needs both fingers down and reacts only to the tracked slide finger.
			if (m_movePressed && m_moveSlide && m_moveSlideId == touch.fingerId)
			{
				Vector3 deltaPos = touch.position - m_moveSlideStartPos;
				// Only a move past the threshold records a new step and start point; smaller
				// jitter keeps the previous step.
				if ((deltaPos.magnitude / m_resolution.width) > m_moveDelta)
				{
					m_moveSlideStartPos = touch.position;
					m_moveSlideDeltaPos = deltaPos;
				}

				float angle = Angle(m_moveSlideDeltaPos);

				if ((m_moveSlideDeltaPos.magnitude / m_resolution.width) > m_moveDelta)
				{
					// A step outside both accepted bands marks the input as wrong, which blocks
					// completion until a finger lifts.
					if (!(angle >= 45.0f && angle <= 135.0f) && !(angle >= -135.0f && angle <= -45.0f))
						m_errorInput = true;
				}

				if (angle >= 45.0f && angle <= 135.0f)
				{
					m_offsetSlide += m_moveSlideDeltaPos.magnitude;
					// Completion needs the summed steps to reach a quarter of the screen width; on
					// a 1000 px screen a stored 60 px step adds 60 per frame and passes 250 on the
					// fifth frame.
					if (m_offsetSlide >= 0.25f * m_resolution.width && m_errorInput == false)
					{
						m_left = true;
						return true;
					}
				}
				else if (angle >= -135.0f && angle <= -45.0f)
				{
					m_offsetSlide += m_moveSlideDeltaPos.magnitude;
					if (m_offsetSlide >= 0.25f * m_resolution.width && m_errorInput == false)
						return true;
				}
			}
		}

		int joystickAxisRaw = InputUtils.GetAxisRawInt(CharacterStateControllerHuman.Action.MoveX.ToString());
		// Edge-triggered: only a change from a zero axis to a non-zero axis completes the task, so
		// a stick held since SetActive is ignored.
		if (!m_isJoystickPressed && joystickAxisRaw != 0)
		{
			m_left = joystickAxisRaw < 0;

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
			// The pause is requested once per activation; m_pauseActive stops later frames from
			// repeating it.
			if (Time.time >= m_pauseTime && !m_pauseActive)
			{
				SingletonManual<SlowmotionManager>.Instance.SetTimeScale(0.0f, m_slowTime);
				m_pauseActive = true;
			}

			if (!IsJoystickAvailable && !IsKeyboardAvailable)
			{
				// The guide animation is advanced by real time, not game time, because the pause
				// can set the time scale to zero. When the clip ends, the play time wraps to zero
				// and the trail is cleared.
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

				// +1 for a right dodge, -1 when the left band or a negative axis completed the
				// task.
				if (m_left == false)
					SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState(m_action, 1.0f);
				else
					SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState(m_action, -1.0f);
			}

			// Picks up a handedness change made while the task is active and swaps the hand
			// animation.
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
			// Schedules the pause a margin before the opponent's attack starts, less the slow
			// time. With an attack start of 1.0 s, a lion opponent pauses 0.85 s from now and any
			// other opponent 0.6 s from now.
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

		// Seeds the axis state so IsDone ignores a stick that is already pushed at activation.
		m_isJoystickPressed = InputUtils.GetAxisRawInt(CharacterStateControllerHuman.Action.MoveX.ToString()) != 0;
	}

	public void SetHandeness()
	{
		if (m_leftHanded)
			m_animationName = "Hand_block_long_left";
		else
			m_animationName = "Hand_block_long";

		// Caches the length and reciprocal of the chosen clip so that a handedness swap keeps the
		// timing values in step with the new animation.
		m_animationLength = m_animation[m_animationName].clip.length;
		m_animationLengthInvert = 1.0f / m_animationLength;
	}
}
