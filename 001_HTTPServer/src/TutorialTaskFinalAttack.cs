/*
 * Waits for a final up or down attack swipe while game time is frozen at zero. IsDone follows one
 * swipe per finger, tracking its peak movement and direction, and rejects swipes that reverse
 * direction. It resolves to AttackUPrioritized for a swipe near 0 degrees and AttackDPrioritized
 * for one near 180 degrees, or to the matching joystick attack when that is freshly pressed. Tick
 * then forces the chosen action on the player.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialTaskFinalAttack : TutorialTask
{
	/// <summary>
	/// Set once a swipe has started accumulating up or down, so that a later move the other way
	/// counts as wrong input.
	/// </summary>
	bool m_up = false;
	bool m_down = false;

	/// <summary>
	/// Previous joystick attack states, used so that only a new press completes the task.
	/// </summary>
	bool m_joystickUpPressed = false;
	bool m_joystickDownPressed = false;

	public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init(hands, TaskName.TN_finalAttack, joystickAtlas, keyboardAtlas);
	}

	protected override void Init(TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		base.Init(hands, name, joystickAtlas, keyboardAtlas);

		m_animationName = "Hand_up_and_down";
		m_animationLength = m_animation[m_animationName].clip.length;
		m_animationLengthInvert = 1.0f / m_animationLength;
	}

	protected override bool IsDone()
	{
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				// Keeps the largest movement seen so far; the direction check runs only when
				// movement stops growing.
				if (Helper.deltaPosition(touch).magnitude > m_magnitude)
				{
					m_magnitude = Helper.deltaPosition(touch).magnitude;
					m_deltaPosition = Helper.deltaPosition(touch);
				}
				else
				{
					float angle = Angle(m_deltaPosition);

					// Any long peak outside both 22.5 degree cones flags the swipe as wrong.
					if ((m_deltaPosition.magnitude / m_resolution.width) > m_attackDelta)
					{
						if (!(angle >= 157.5f || angle <= -157.5f) && !(angle <= 22.5f && angle >= -22.5f))
							m_errorInput = true;
					}

					if (angle >= 157.5f || angle <= -157.5f)
					{
						if (m_up == false)
						{
							m_offsetSlide += m_magnitude;
							// The summed peak magnitudes must reach a quarter of the screen
							// height; at 1000 px high, three frames of 90 px reach 270 and pass
							// 250.
							if (m_offsetSlide >= 0.25f * m_resolution.height && m_errorInput == false)
							{
								m_action = CharacterStateControllerHuman.Action.AttackDPrioritized;
								return true;
							}

							m_down = true;
						}
						else
						{
							// A long move down after the swipe has already gone up marks the input
							// as wrong.
							if ((m_deltaPosition.magnitude / m_resolution.width) > m_attackDelta)
								m_errorInput = true;
						}
					}
					else if (angle <= 22.5f && angle >= -22.5f)
					{
						if (m_down == false)
						{
							m_offsetSlide += m_magnitude;
							if (m_offsetSlide >= 0.25f * m_resolution.height && m_errorInput == false)
							{
								m_action = CharacterStateControllerHuman.Action.AttackUPrioritized;
								return true;
							}

							m_up = true;
						}
						else
						{
							if ((m_deltaPosition.magnitude / m_resolution.width) > m_attackDelta)
								m_errorInput = true;
						}
					}
					
					m_magnitude = Helper.deltaPosition(touch).magnitude;
				}
			}
			else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
			{
				// On release, a long enough last peak can still complete the task even if the
				// running total never reached the quarter-height mark.
				if (m_deltaPosition.magnitude / m_resolution.width > m_attackDelta)
				{
					float angle = Angle(m_deltaPosition);
					if ((angle >= 157.5f || angle <= -157.5f) && m_errorInput == false)
					{
						m_action = CharacterStateControllerHuman.Action.AttackDPrioritized;

						return true;
					}
					else if ((angle <= 22.5f && angle >= -22.5f) && m_errorInput == false)
					{
						m_action = CharacterStateControllerHuman.Action.AttackUPrioritized;

						return true;
					}
				}

				// Clears all swipe state so that each new touch starts from zero.
				m_mousePosition = Vector3.zero;
				m_deltaPosition = Vector2.zero;
				m_magnitude = 0.0f;
				m_offsetSlide = 0.0f;
				m_errorInput = false;
				m_up = false;
				m_down = false;
			}
		}

		// Down is checked before up, so if both are newly pressed on the same frame, the down
		// attack wins.
		if (!m_joystickDownPressed && CharacterStateControllerPlayer.IsJoystickRawDownAttackPressed()) 
		{
			m_action = CharacterStateControllerHuman.Action.AttackDPrioritized;
			return true;
		}
		m_joystickDownPressed = CharacterStateControllerPlayer.IsJoystickRawDownAttackPressed();


		if (!m_joystickUpPressed && CharacterStateControllerPlayer.IsJoystickRawUpAttackPressed()) 
		{
			m_action = CharacterStateControllerHuman.Action.AttackUPrioritized;
			return true;
		}
		m_joystickUpPressed = CharacterStateControllerPlayer.IsJoystickRawUpAttackPressed();


		return false;
	}

	public override void Tick()
	{
		base.Tick();

		if (m_active == true)
		{
			if (IsDone() || m_forceDone)
			{
				m_active = false;
				m_done = true;
				StopDisableAnimation();

				SingletonManual<SlowmotionManager>.Instance.Reset();
				SingletonGameObject<MessageManager>.Instance.SetActive(true);

				// The action chosen in IsDone is forced with a flag rather than an axis value.
				SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState(m_action, true);
			}
		}
	}

	public override void SetActive(CursorController.InputType lastInputType)
	{
		base.SetActive(lastInputType);

		// Game time is stopped at once here, instead of being scheduled like the dodge steps.
		SingletonManual<SlowmotionManager>.Instance.ForceSetTimeScale(0.0f);

		// Seeds the joystick states so attacks already held at activation do not complete the
		// task.
		m_joystickUpPressed = CharacterStateControllerPlayer.IsJoystickRawUpAttackPressed();
		m_joystickDownPressed = CharacterStateControllerPlayer.IsJoystickRawDownAttackPressed();
	}
}
