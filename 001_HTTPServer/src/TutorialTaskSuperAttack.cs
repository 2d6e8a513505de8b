/*
 * Completes a tutorial step when a touch is held still for 0.3 seconds, or when both joystick
 * attack inputs become pressed together. Timing uses real time, which keeps counting while
 * SetActive has the time scale at 0. On success Tick resets slow motion, forces AttackHold and
 * passes the recorded finger id to the player controller's SetAttackHold.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class TutorialTaskSuperAttack : TutorialTask
{
	/// <summary>
	/// Result of an `as` cast in Init; it is null if the player's controller is another type.
	/// </summary>
	CharacterStateControllerPlayer m_controller;
	float m_tickedTime;
	float m_tickTime;
	bool m_tick;
	float m_timer = 0.3f;
	/// <summary>
	/// Finger that began the hold, or -1 when no touch has begun or a touch has ended.
	/// </summary>
	int m_attackId = -1;
	bool m_isJoystickPressed;

	public TutorialTaskSuperAttack()
	{}

	public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init(hands, TaskName.TN_superAttack, joystickAtlas, keyboardAtlas);
	}

	protected override void Init(TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		base.Init(hands, name, joystickAtlas, keyboardAtlas);

		m_action = CharacterStateControllerHuman.Action.AttackHold;

		m_animationName = "Hand_super";
		m_animationLength = m_animation[m_animationName].clip.length;
		m_animationLengthInvert = 1.0f / m_animationLength;
		m_controller = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;
	}

	protected override bool IsDone()
	{
		foreach (Touch touch in Input.touches) 
		{
			if (touch.phase == TouchPhase.Began)
			{
				m_tick = true;
				m_tickTime = Time.realtimeSinceStartup;
				m_attackId = touch.fingerId;
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				// A single frame moving at least 2% of the smaller screen side ruins the hold. For
				// example, at 1920x1080 that is 21.6 pixels.
				if (Helper.deltaPosition(touch).magnitude >= 0.02f * Mathf.Min(Screen.width, Screen.height))
				{
					m_errorInput = true;
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				// Lifting the finger discards the elapsed hold time and error, so the next press
				// starts over.
				m_tickedTime = 0;
				m_tick = false;
				m_errorInput = false;
				m_attackId = -1;
			}
		}

		// Press edge on the combined input; joystick completion leaves m_attackId unchanged.
		if (m_isJoystickPressed != true && IsJoystickAttackHoldPressed())
		{
			return true;
		}
		
		m_isJoystickPressed = IsJoystickAttackHoldPressed();

		if (m_tick)
		{
			// Adds the real time elapsed since the last check. For example, checks 0.1 s apart
			// reach 0.3 on the third one.
			m_tickedTime += Time.realtimeSinceStartup - m_tickTime;
			if (m_tickedTime >= m_timer && m_errorInput == false)
			{
				return true;
			}
			m_tickTime = Time.realtimeSinceStartup;
		}
		
		return false;
	}

	bool IsJoystickAttackHoldPressed()
	{
		// True only while both the diagonal and horizontal raw inputs are pressed.
		if (CharacterStateControllerPlayer.IsJoystickRawDiagonalAttackPressed() && CharacterStateControllerPlayer.IsJoystickRawHorizontalAttackPressed())
		{
			return true;
		}

		return false;
	}

	public override void Tick()
	{
		base.Tick();
		if (m_active)
		{
			if (IsDone() || m_forceDone)
			{
				m_active = false;
				m_done = true;
				StopDisableAnimation();
				SingletonManual<SlowmotionManager>.Instance.Reset();
				SingletonGameObject<MessageManager>.Instance.SetActive(true);
				SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState(m_action, true);
				// Passes the finger id recorded at the touch's start, which can still be -1.
				m_controller.SetAttackHold(m_attackId);
			}
		}
	}

	public override void SetActive(CursorController.InputType lastInputType)
	{
		base.SetActive(lastInputType);
		SingletonManual<SlowmotionManager>.Instance.SetTimeScale(0.0f, 0.2f);
		m_isJoystickPressed = IsJoystickAttackHoldPressed();
	}
}
