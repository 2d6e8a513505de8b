/*
 * Shared base for the berserker's fight, dead and QTE mode controllers. DetermineCurrentMode
 * chooses which mode runs. Init ties every controller to the same character, the same state
 * controller and the same locomotion State object, so step markers and the punch-to-hit table are
 * shared across modes. Subclasses override the Is...Task predicates. ProcessHit turns a received
 * punch into a queued hit-reaction task, and ProcessSteps plays footstep sound and dust at the
 * step markers of the current task.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Abstract mode controller for berserkers.
/// </summary>
public abstract class CharacterModeControllerBerserker : CharacterModeController
{
    /// <summary>
    /// Modes of berserker work.
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// The values index the locomotion's controller array, which is sized by Number, so Number
        /// must stay last.
        /// </summary>
        Fight,
        Dead,
        QTE, 
        Number
    }

    #region Token Ids

    protected int m_idDead   = -1;
    protected int m_idFrenzy = -1;
    protected int m_idWarmUp = -1;

    #endregion

    protected CharacterLocomotionBerserker.State  m_ls;
    protected CharacterStateControllerBerserker m_input;

    protected CharacterBerserker m_character;

    public CharacterModeControllerBerserker(Type type)
        : base((int)type)
    {
    }

    /// <summary>
    /// Dead wins over QTE, and QTE wins over Fight, so a dead berserker with a QTE human still
    /// returns Dead. Either a nonzero Special action or any assigned QTE human selects QTE.
    /// </summary>
    public override int DetermineCurrentMode()
    {
        if (GetCharacter().GetHealth().IsDead())
        {
            return (int)Type.Dead;
        }

        if (m_input.State(CharacterStateControllerBerserker.Action.Special) != 0 || GetCharacter().GetQTEHuman())
        {
            return (int)Type.QTE;
        }

        return (int)Type.Fight;
    }

    public CharacterBerserker GetCharacter()
    {
        return m_character;
    }

    protected override Character GetCharacterInside()
    {
        return GetCharacter();
    }

    /// <summary>
    /// The character, the input and the shared State are cached before base.Init, so they are
    /// already set while it runs. Task ids are looked up after it.
    /// </summary>
    public override void Init(CharacterLocomotion locomotion)
    {
        CharacterLocomotionBerserker loc = locomotion as CharacterLocomotionBerserker;

        m_character = loc.GetCharacter();
        m_input     = m_character.GetStateController();
        m_ls        = loc.GetState();

        base.Init(loc);

        m_idDead   = GetTaskID("Dead");
        m_idFrenzy = GetTaskID("Frenzy");
        m_idWarmUp = GetTaskID("WarmUp");
    }

    /// <summary>
    /// These base predicates answer false; each mode overrides the ones that its own tasks match.
    /// </summary>
    public virtual bool IsAttackTask(int taskID)
    {
        return false;
    }

    public virtual bool IsHitTask(int taskID)
    {
        // A hit task is any task listed in the punch-to-hit table loaded for this character type.
        return m_ls.m_punchToHitInfo.GetHitTasks().Contains(taskID);
    }

    public virtual bool IsMoveTask(int taskID)
    {
        return false;
    }

    public virtual bool IsStandTask(int taskID)
    {
        return false;
    }

    public bool IsDeadTask(int taskID)
    {
        return taskID == m_idDead;
    }

    public virtual bool IsFrenzyTask(int taskID)
    {
        return false;
    }

    public virtual bool IsWarmingUpTask(int taskID)
    {
        return false;
    }

    private void PlayStepSound()
    {
        var snd = GetCharacter().GetSounds();
        snd.PlaySound(SoundControllerBoss.SoundType.step);

        int effId = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustFootstep");
        // The dust effect goes on the lower toe; when both toes are at the same height, the right
        // toe is used.
        if (m_ls.m_leftLeg.transform.position.y < m_ls.m_rightLeg.transform.position.y)
        {
            SingletonGameObject<EffectManager>.Instance.PlayEffect(effId, m_ls.m_leftLeg);
        }
        else
        {
            SingletonGameObject<EffectManager>.Instance.PlayEffect(effId, m_ls.m_rightLeg);
        }
    }

    /// <summary>
    /// Returns true only when a hit-reaction task was queued. False means there is no valid punch,
    /// the punch is bleeding, or the punch was absorbed during an attack.
    /// </summary>
    protected virtual bool ProcessHit()
    {
        if (GetCharacter().GetReceivePunch().m_valid)
        {
            if (GetCharacter().GetReceivePunch().IsBleeding())
            {
                return false;
            }

            float breakAttackFrame;

            // Past the mrk_cant_terminate marker of an attack, the hit is ignored when the
            // berserker's summed weapon power beats the attacker's weapon. For example, right 10 +
            // left 5 + handfight 2 = 17 beats 15, so false is returned and the attack continues. A
            // punch without a weapon skips this check and goes on to the reaction.
            if (IsAttackTask(m_curID))
            {
                if (CharacterTaskHelper.GetMarkerFrameTry(m_curTask, "mrk_cant_terminate", out breakAttackFrame) &&
                    m_curTask.GetCurrentTime() > breakAttackFrame)
                {
                    float myPunchPower = 0.0f;

                    if (GetCharacter().GetWeaponRight())
                    {
                        myPunchPower += GetCharacter().GetWeaponRight().GetAttackPower();
                    }

                    if (GetCharacter().GetWeaponLeft())
                    {
                        myPunchPower += GetCharacter().GetWeaponLeft().GetAttackPower();
                    }

                    if (GetCharacter().GetHandfight())
                    {
                        myPunchPower += GetCharacter().GetHandfight().GetAttackPower();
                    }

                    if (GetCharacter().GetReceivePunch().m_weapon &&
                        myPunchPower > GetCharacter().GetReceivePunch().m_weapon.GetAttackPower())
                    {
                            return false;
                    }
                }
            }

            // Blocked, special and super punches turn the berserker to face the attacker on the
            // horizontal plane and keep the front side. Weapon-breaking punches keep the front
            // side without turning. All other punches take the side the attacker stands on.
            int side = 0; //front
            if (GetCharacter().GetReceivePunch().m_beBlocked ||
                GetCharacter().GetReceivePunch().IsSpecial() ||
                GetCharacter().GetReceivePunch().IsSuper())
            {
                Vector3 direction = GetCharacter().GetReceivePunch().m_enemy.GetPosition() - GetCharacter().GetPosition();
                direction.y = 0;
                direction.Normalize();
                GetCharacter().SetDirection(direction);
            }
            else if (!GetCharacter().GetReceivePunch().IsWeaponBreak())
            {
                side = (int)PunchToHitInfo.GetSide(GetCharacter(),
                                                    GetCharacter().GetReceivePunch().m_enemy);
            }

            int taskToExec = m_ls.m_punchToHitInfo.GetTaskToExec(side,
                                                                 GetCharacter().GetReceivePunch().m_type,
                                                                 GetCharacter().GetReceivePunch().m_beBlocked);

            // The reaction restarts from time 0, cannot be broken and runs at AboveNormal
            // priority.
            m_tasks[taskToExec].SetCurrentTime(0);
            m_tasks[taskToExec].SetCanBreak(false);
            m_tasks[taskToExec].SetPriority(CharacterTask.Priority.AboveNormal);
            QueueTask(taskToExec, true);
            return true;
        }

        return false;
    }

    protected virtual bool ProcessHitImmune()
    {
        return false;
    }

    /// <summary>
    /// Plays at most one step per call; m_mrkStepIndex is the next step marker to fire. When the
    /// task time drops below the time of the last played step, as after a restart or loop, the
    /// index goes back to 0. Example with markers 0.2 and 0.6: time 0.3 plays step 0 and stores
    /// 0.3, time 0.4 plays nothing, and time 0.1 resets to step 0.
    /// </summary>
    protected void ProcessSteps()
    {
        if (m_curTask == null)
        {
            return;
        }
        var steps = CharacterTaskHelper.GetSteps(m_curTask);
        float curTime = m_curTask.GetCurrentTime();

        if (curTime < m_ls.m_mrkLastStep)
        {
            m_ls.m_mrkStepIndex = 0;
        }

        for (int i = 0; i < steps.Count; i++)
        {
            if (m_ls.m_mrkStepIndex == i && curTime >= steps[m_ls.m_mrkStepIndex])
            {
                PlayStepSound();
                ++m_ls.m_mrkStepIndex;
                m_ls.m_mrkLastStep = curTime;
                break;
            }
        }
    }
}
