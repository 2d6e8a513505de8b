/*
 * Completes a tutorial step when a touch swipe has an Angle between 112.5 and 157.5, or when the
 * joystick diagonal attack is newly pressed. SetActive sets a time scale of 0 and records the
 * joystick state. Tick polls IsDone each frame while the task is active. On success Tick resets
 * slow motion, shows messages and forces the player into AttackDL. Swipe progress lives in
 * base-class fields across frames and is cleared when a touch ends.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class TutorialTaskSlideDownLeft : TutorialTask
{
	/// <summary>
	/// Joystick state from the previous IsDone call, or from SetActive, so a button already held at
	/// activation cannot finish the task.
	/// </summary>
	bool m_isJoystickBePressed;

	public TutorialTaskSlideDownLeft()
	{}

	public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init(hands, TaskName.TN_downLeft, joystickAtlas, keyboardAtlas);
	}

	protected override void Init(TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		base.Init(hands, name, joystickAtlas, keyboardAtlas);

		m_action = CharacterStateControllerHuman.Action.AttackDL;

		m_animationName = "Hand_topright_to_left";
		m_animationLength = m_animation[m_animationName].clip.length;
		// Kept as a reciprocal so callers can multiply instead of divide; a zero-length clip would
		// give infinity.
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
				// While the per-frame delta keeps growing, only the largest one is kept; that peak
				// vector is what gets classified once the swipe slows.
				if (Helper.deltaPosition(touch).magnitude > m_magnitude)
				{
					m_magnitude = Helper.deltaPosition(touch).magnitude;
					m_deltaPosition = Helper.deltaPosition(touch);
				}
				else // can attack
				{
					// The delta stopped growing, so the stored peak is judged. A peak larger than
					// m_attackDelta of the screen width but outside the band flags the swipe as
					// wrong until release.
					float angle = Angle(m_deltaPosition);
					if (m_deltaPosition.magnitude / m_resolution.width > m_attackDelta)
					{
						 if (angle < 112.5f || angle > 157.5f)
						{
							m_errorInput = true;
						}
					}
					
					if (angle <= 157.5f && angle >= 112.5f)
					{
						// Each in-band slowdown adds the peak size. With a height of 1080 the goal
						// is 270, so three peaks of 100 reach 300 and finish.
						m_offsetSlide += m_magnitude;
						if (m_offsetSlide >= m_resolution.height / 4.0f && m_errorInput == false)
						{
							return true;
						}
					}
					
					// Lowering the peak to the current delta lets a later speed-up record a fresh
					// peak.
					m_magnitude = Helper.deltaPosition(touch).magnitude;
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				// On release, a large enough in-band peak completes the task without consulting
				// m_errorInput; otherwise every swipe field is cleared for the next touch.
				if (m_deltaPosition.magnitude / m_resolution.width > m_attackDelta)
				{
					float angle = Angle(m_deltaPosition);
					if (angle <= 157.5f && angle >= 112.5f)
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

		// Edge detection: true only when pressed now and not pressed on the last call.
		if (m_isJoystickBePressed != true && CharacterStateControllerPlayer.IsJoystickRawDiagonalAttackPressed())
		{
			m_errorInput = false;
			return true;
		}

		m_isJoystickBePressed = CharacterStateControllerPlayer.IsJoystickRawDiagonalAttackPressed();

		return false;
	}

	public override void Tick()
	{
		base.Tick();
		if (m_active)
		{
			if (IsDone() || m_forceDone)
			{
				// m_active is cleared first so later Ticks skip IsDone entirely.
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
		SingletonManual<SlowmotionManager>.Instance.SetTimeScale(0.0f, 0.2f);
		m_isJoystickBePressed = CharacterStateControllerPlayer.IsJoystickRawDiagonalAttackPressed();
	}
}
