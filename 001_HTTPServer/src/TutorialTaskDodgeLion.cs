/*
 * Runs the lion-variant dodge step, registered as TN_dodgeLion. SetActive times a pause just
 * before the opponent's attack. Tick triggers that pause once, animates a guide hand for
 * touch-only input and calls IsDone each frame. IsDone completes on a sideways slide made while
 * another finger holds the move control, or on a new MoveX joystick press. When the step ends,
 * Tick clears the slowmotion, re-enables messages and forces MoveX to +1 for a rightward dodge or
 * to -1 for a leftward one.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialTaskDodgeLion : TutorialTask
{
	Animation m_secondAnimation;
	CharacterStateControllerPlayer m_controller;

	/// <summary>
	/// Tracked finger ids for the held move control and the slide; -1 when nothing is tracked.
	/// </summary>
	int m_movePressedId = -1;
	int m_moveSlideId = -1;

	bool m_movePressed = false;
	bool m_moveSlide = false;

	Vector2 m_moveSlideStartPos;
	/// <summary>
	/// Most recent step over the threshold. It keeps being added to the slide total each frame
	/// until a larger move replaces it or the finger lifts.
	/// </summary>
	Vector2 m_moveSlideDeltaPos = Vector2.zero;
	Tail2D m_secondTail2D;

	float m_pauseTime;

	float m_secondAnimationLength;
	float m_secondAnimationLengthInvert;
	float m_secondPlayTime;
	float m_secondLastTickTime;

	/// <summary>
	/// A step must exceed this share of the screen width; 0.05 of 1000 px is 50 px.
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
		Init(hands, TaskName.TN_dodgeLion, joystickAtlas, keyboardAtlas);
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
		// Stored as a reciprocal so normalized time is play time times this value; a 4 s clip
		// gives 0.25.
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
				// Touches starting on the move control count as the hold; all others start a new
				// slide from their own position.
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

				// Any finger lifting resets the wrong-direction flag, allowing a fresh attempt.
				m_errorInput = false;
			}

			// Evaluated only while the hold is down and only for the tracked slide finger.
			if (m_movePressed && m_moveSlide && m_moveSlideId == touch.fingerId)
			{
				Vector3 deltaPos = touch.position - m_moveSlideStartPos;
				// Short moves under the threshold leave the stored step and start point unchanged.
				if ((deltaPos.magnitude / m_resolution.width) > m_moveDelta)
				{
					m_moveSlideStartPos = touch.position;
					m_moveSlideDeltaPos = deltaPos;
				}

				float angle = Angle(m_moveSlideDeltaPos);

				if ((m_moveSlideDeltaPos.magnitude / m_resolution.width) > m_moveDelta)
				{
					// A long step outside both vertical bands flags the input as wrong, and no
					// slide can finish until a finger lifts.
					if (!(angle >= 45.0f && angle <= 135.0f) && !(angle >= -135.0f && angle <= -45.0f))
						m_errorInput = true;
				}

				if (angle >= 45.0f && angle <= 135.0f)
				{
					m_offsetSlide += m_moveSlideDeltaPos.magnitude;
					// Finishes once the accumulated steps reach 25% of the screen width and
					// nothing was flagged; at 800 px wide that is 200 px, for example four frames
					// of a 50.1 px step.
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
		// Fires only on the frame the MoveX axis leaves zero, not while it stays held.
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
			// The pause is requested a single time per activation.
			if (Time.time >= m_pauseTime && !m_pauseActive)
			{
				SingletonManual<SlowmotionManager>.Instance.SetTimeScale(0.0f, m_slowTime);
				m_pauseActive = true;
			}

			if (!IsJoystickAvailable && !IsKeyboardAvailable)
			{
				// The hand is advanced by real elapsed time because game time can be stopped by
				// the pause. At the end of the clip the time rewinds and the trail is emptied.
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

				// The sign of the forced MoveX follows the finishing direction.
				if (m_left == false)
					SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState(m_action, 1.0f);
				else
					SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState(m_action, -1.0f);
			}

			// Reacts to a handedness setting changed mid-task by swapping the block animation.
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
			// A lion opponent gets a 0.05 s slow time and a 0.1 s margin; others get 0.2 s and 0.2
			// s. With a 0.5 s attack start, a lion pauses 0.35 s ahead and others 0.1 s ahead.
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

		// Records the current axis state so that holding the stick through activation does not
		// count as a press.
		m_isJoystickPressed = InputUtils.GetAxisRawInt(CharacterStateControllerHuman.Action.MoveX.ToString()) != 0;
	}

	public void SetHandeness()
	{
		if (m_leftHanded)
			m_animationName = "Hand_block_long_left";
		else
			m_animationName = "Hand_block_long";

		// Refreshes the cached clip length and reciprocal for the selected block animation.
		m_animationLength = m_animation[m_animationName].clip.length;
		m_animationLengthInvert = 1.0f / m_animationLength;
	}
}
