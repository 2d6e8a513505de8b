/*
 * Completes a tutorial step on a swipe whose Angle lies within -22.5 to 22.5, or on a fresh press
 * of the joystick up attack. Unlike the other slide tasks, IsDone sets m_done itself and no Tick
 * override is defined. So there is no slow-motion reset or forced action here. SetActive changes
 * no time scale, and Init sets no action or clip length, only an empty animation name.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class TutorialTaskSlideUp : TutorialTask
{
	/// <summary>
	/// Last up-attack reading; only the change to pressed completes the task.
	/// </summary>
	bool m_isJoystickBePressed;
	
	public TutorialTaskSlideUp()
	{}

	public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init(hands, TaskName.TN_up, joystickAtlas, keyboardAtlas);
	}

	protected override void Init(TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		base.Init(hands, name, joystickAtlas, keyboardAtlas);

		m_animationName = string.Empty;
	}

	protected override bool IsDone()
	{
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{}
			else if (touch.phase == TouchPhase.Moved)
			{
				// Record the growing peak delta and its direction.
				if (Helper.deltaPosition(touch).magnitude > m_magnitude)
				{
					m_magnitude = Helper.deltaPosition(touch).magnitude;
					m_deltaPosition = Helper.deltaPosition(touch);
				}
				else // can attack
				{
					// When the delta shrinks, a peak beyond m_attackDelta of the width that lies
					// outside ±22.5 flags the swipe as wrong.
					float angle = Angle(m_deltaPosition);
					if (m_deltaPosition.magnitude / m_resolution.width > m_attackDelta)
					{
						if (angle > 22.5f || angle < -22.5f)
						{
							m_errorInput = true;
						}
					}

					if (angle <= 22.5f && angle >= -22.5f)
					{
						// Peaks sum against height/4. For example, a height of 1080 needs 270, so
						// peaks of 150 and 130 give 280.
						m_offsetSlide += m_magnitude;
						if (m_offsetSlide >= m_resolution.height / 4.0f && m_errorInput == false)
						{
							m_done = true;
							return true;
						}
					}

					// Start a new peak from the current frame.
					m_magnitude = Helper.deltaPosition(touch).magnitude;
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{	
				// On release, size and angle alone decide completion; otherwise the state is
				// wiped.
				if (m_deltaPosition.magnitude / m_resolution.width > m_attackDelta)
				{
					float angle = Angle(m_deltaPosition);
					if (angle <= 22.5f && angle >= -22.5f)
					{
						m_done = true;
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

		// Press edge on the up attack also sets m_done directly.
		if (m_isJoystickBePressed != true && CharacterStateControllerPlayer.IsJoystickRawUpAttackPressed())
		{
			m_errorInput = false;
			m_done = true;
			return true;
		}
		
		m_isJoystickBePressed = CharacterStateControllerPlayer.IsJoystickRawUpAttackPressed();
		
		return false;
	}

	public override void SetActive(CursorController.InputType lastInputType)
	{
		base.SetActive(lastInputType);
		m_isJoystickBePressed = CharacterStateControllerPlayer.IsJoystickRawUpAttackPressed();
	}
}
