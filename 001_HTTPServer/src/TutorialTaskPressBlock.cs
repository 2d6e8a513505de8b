/*
 * A tutorial step that finishes when the player's EventCharacterPunched reports a blocked punch.
 * Init subscribes the handler, and Tick unsubscribes it on completion. SetActive saves both
 * fighters' health on the first run and restores it on later runs. UpdateTask then schedules a
 * pause 0.4 before the opponent's attack start. A block press, by touch or by the Block axis, ends
 * that pause, re-enables the player and hides the hint.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskPressBlock : TutorialTask
{
    private CharacterStateControllerPlayer m_controller;
    private Character m_opponent;
    /// <summary>
    /// Health of both fighters, saved at the first activation and restored on each later one so
    /// that a retry starts from the same state.
    /// </summary>
    float m_playerHealth;
    float m_opponentHealth;
    private bool m_beBlocked;
    private float m_pauseTime;
    private bool m_pauseActive;
    bool m_firstStart = true;
    private bool m_leftHanded = false;
    private bool m_isJoystickBePressed;

    public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        Init(hands, TutorialTask.TaskName.TN_pressBlock_1, joystickAtlas, keyboardAtlas);
    }

    protected override void Init(TutorialManager.TutorialHands hands, TutorialTask.TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        base.Init(hands, name, joystickAtlas, keyboardAtlas);

        if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLeftHanded())
        {
            m_leftHanded = true;
        }

        SetHandeness();

        m_controller = (SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer);

        SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterPunched += OnCharacterPunched;
    }

    protected override bool IsDone()
    {
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                if (m_controller.IsMovePressed(touch.position))
                {
                    // A touch that begins where IsMovePressed reports true triggers the same
                    // action as the Block axis.
                    DoAction();
                }
            }
        }

        // Only a rising edge on the Block axis calls DoAction, so a held button acts once.
        if (!m_isJoystickBePressed && IsPressed())
        {
            DoAction();
        }
        m_isJoystickBePressed = IsPressed();

        // Completion depends only on OnCharacterPunched having seen a blocked punch, not on the
        // press itself.
        if (m_beBlocked)
        {
            SingletonManual<CharacterManager>.Instance.GetPlayer().Enable();
            return true;
        }
        return false;
    }

    private bool IsPressed()
    {
        // With a gamepad only a positive Block value counts; otherwise any non-zero value counts.
        if (SingletonGameObject<CursorController>.Instance.IsGamepadPresent())
        {
            return InputUtils.GetAxisRawInt("Block") > 0;
        }

        return InputUtils.GetAxisRawInt("Block") != 0;
    }

    private void DoAction()
    {
        // Ends the pause, turns the player on if disabled and hides the hint animation.
        SingletonManual<SlowmotionManager>.Instance.Reset();

        CharacterHuman character = SingletonManual<CharacterManager>.Instance.GetPlayer();
        if (!character.IsEnabled())
        {
            character.Enable();
        }
        if (Helper.activeInHierarchy(m_animation.gameObject))
        {
            m_animation.gameObject.SetActive(false);
        }
    }

    public override void Tick()
    {
        base.Tick();

        if (m_active)
        {
            // Pauses once per attempt when game time reaches m_pauseTime; m_pauseActive stops
            // repeats until UpdateTask clears it.
            if (Time.time >= m_pauseTime && !m_pauseActive)
            {
                SingletonManual<SlowmotionManager>.Instance.SetTimeScale(0.0f, 0.2f);
                m_pauseActive = true;
            }

            if (IsDone() || m_forceDone)
            {
                m_active = false;
                m_done = true;

                StopDisableAnimation();

                // The handler is removed only on completion, so it stays attached across retries.
                SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterPunched -= OnCharacterPunched;

                SingletonManual<SlowmotionManager>.Instance.Reset();
                SingletonGameObject<MessageManager>.Instance.SetActive(true);
            }

            if (m_leftHanded != SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLeftHanded())
            {
                m_leftHanded = !m_leftHanded;
                SetHandeness();
            }
        }
    }

    public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
    {
        if (sendPunchInfo.m_beBlocked)
        {
            m_beBlocked = true;
        }
        else
        {
            // An unblocked hit marks the attempt as wrong input and does not finish the step.
            m_errorInput = true;
        }
    }

    public override void SetActive(CursorController.InputType lastInputType)
    {
        base.SetActive(lastInputType);

        m_opponent = SingletonManual<CharacterManager>.Instance.GetPlayer().GetOpponent().GetCharacter();

        if (m_firstStart)
        {
            m_firstStart = false;

            m_playerHealth = SingletonManual<CharacterManager>.Instance.GetPlayer().GetHealth().GetCurrentHealth();
            m_opponentHealth = m_opponent.GetHealth().GetCurrentHealth();

            UpdateTask();
        }
        else
        {
            SingletonManual<CharacterManager>.Instance.GetPlayer().GetHealth().SetCurrentHealth(m_playerHealth);
            m_opponent.GetHealth().SetCurrentHealth(m_opponentHealth);

            UpdateTask();
        }

        m_tail2D.enabled = false;


        // Samples the Block axis so that a press held at activation is not read as a new one.
        m_isJoystickBePressed = InputUtils.GetAxisRawInt("Block") > 0;
    }

    public void SetHandeness()
    {
        if (m_leftHanded)
        {
            m_animationName = "Hand_block_left";
        }
        else
        {
            m_animationName = "Hand_block";
        }

        m_animationLength = m_animation[m_animationName].clip.length;
        m_animationLengthInvert = 1.0f / m_animationLength;
    }

    private void UpdateTask()
    {
        // The pause time is the attack start minus 0.4, counted from now. For example, an attack
        // start of 1.5 puts the pause 1.1 after activation.
        m_pauseTime = Time.time + m_opponent.GetAttackTimeStart() - 0.4f;
        if (!IsJoystickAvailable && !IsKeyboardAvailable)
        {
            m_animation.gameObject.SetActive(true);
        }

        SingletonManual<SlowmotionManager>.Instance.Reset();
        m_pauseActive = false;
    }
};
