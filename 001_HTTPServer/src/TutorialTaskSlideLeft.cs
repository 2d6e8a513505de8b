/*
 * Completes a tutorial step on a swipe whose Angle is within 57.5 to 122.5, or on a fresh press of
 * the joystick horizontal attack. Unlike the diagonal tasks, this band is 65 degrees wide and
 * slide distance is measured against a quarter of the screen width. SetActive calls
 * ForceSetTimeScale(0) and snapshots the joystick. Tick polls IsDone while the task is active. On
 * success Tick resets slow motion, shows messages and forces AttackL. Swipe fields persist across
 * frames until a touch ends.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class TutorialTaskSlideLeft : TutorialTask
{
	/// <summary>
	/// Previous horizontal-attack reading, used to detect a new press rather than a held button.
	/// </summary>
	bool m_isJoystickBePressed;

	public TutorialTaskSlideLeft()
	{}

	public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init(hands, TaskName.TN_left, joystickAtlas, keyboardAtlas);
	}

	protected override void Init(TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		base.Init(hands, name, joystickAtlas, keyboardAtlas);

		m_action = CharacterStateControllerHuman.Action.AttackL;

		m_animationName = "Hand_right_to_left";
		m_animationLength = m_animation[m_animationName].clip.length;
		// Cached inverse of the clip length.
		m_animationLengthInvert = 1.0f / m_animationLength;
	}

	protected override bool IsDone()
	{
		foreach (Touch touch in Input.touches) 
		{
			if (touch.phase == TouchPhase.Began)
			{}
			else if (touch.phase == TouchPhase.Moved)
			{
				// Track the peak per-frame delta and its direction while the finger accelerates.
				if (Helper.deltaPosition(touch).magnitude > m_magnitude)
				{
					m_magnitude = Helper.deltaPosition(touch).magnitude;
					m_deltaPosition = Helper.deltaPosition(touch);
				}
				else // can attack
				{
					// Once the delta stops growing, an oversized peak outside 57.5 to 122.5 flags
					// the swipe as wrong until the touch ends.
					float angle = Angle(m_deltaPosition);
					if (m_deltaPosition.magnitude / m_resolution.width > m_attackDelta)
					{
						 if (angle < 57.5f || angle > 122.5f)
						{
							m_errorInput = true;
						}
					}

					if (angle <= 122.5f && angle >= 57.5f)
					{
						// Peaks accumulate against width/4. For example, a width of 1920 needs
						// 480, so four in-band peaks of 125 give 500.
						m_offsetSlide += m_magnitude;
						if (m_offsetSlide >= m_resolution.width / 4.0f && m_errorInput == false)
						{
							return true;
						}
					}
					
					// Dropping to the current delta allows a new peak to be recorded.
					m_magnitude = Helper.deltaPosition(touch).magnitude;
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{	
				// A release can complete on the stored peak's size and angle, without checking
				// m_errorInput; otherwise all swipe state is cleared.
				if (m_deltaPosition.magnitude / m_resolution.width > m_attackDelta)
				{
					float angle = Angle(m_deltaPosition);
					if (angle <= 122.5f && angle >= 57.5f)
					{
						return true;
					}
				}
				m_mousePosition = Vector3.zero;
				m_deltaPosition = Vector2.zero;
				m_magnitude = 0.0f;
				m_offsetSlide = 0.0f;
				m_errorInput = false;
			}
		}

		// Completion by joystick requires a press edge on the horizontal attack input.
		if (m_isJoystickBePressed != true && CharacterStateControllerPlayer.IsJoystickRawHorizontalAttackPressed())
		{
			m_errorInput = false;
			return true;
		}

		m_isJoystickBePressed = CharacterStateControllerPlayer.IsJoystickRawHorizontalAttackPressed();

		return false;
	}

	public override void Tick()
	{
		base.Tick();
		if (m_active)
		{
			if (IsDone() || m_forceDone)
			{
				// Clearing m_active first stops Tick from rerunning IsDone on later frames.
				m_active = false;
				m_done = true;
				StopDisableAnimation();
				SingletonManual<SlowmotionManager>.Instance.Reset();
				SingletonGameObject<MessageManager>.Instance.SetActive(true);
				SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState(m_action, true);
			}
		}
	}

	public override void SetActive(CursorController.InputType lastInputType)
	{
		base.SetActive(lastInputType);
		// Sets the time scale through ForceSetTimeScale with only the value 0, where the other
		// slide tasks use SetTimeScale.
		SingletonManual<SlowmotionManager>.Instance.ForceSetTimeScale(0.0f);
		m_isJoystickBePressed = CharacterStateControllerPlayer.IsJoystickRawHorizontalAttackPressed();
	}
}
