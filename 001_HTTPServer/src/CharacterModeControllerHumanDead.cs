using System;
using UnityEngine;

#region Fighters Controller :: Human View

[Serializable]
public class CharacterModeControllerHumanDead : CharacterModeControllerHuman
{
    public enum DeadState
    {
        Wait = 0,
        Playing = 1,
        Lying = 2,
        MovingDown = 3,
        Number = 4,
    }

    #region Fields

    private int                     m_deadTasksID           = -1;
    private DeadState               m_state                 = DeadState.Wait;
    private float                   m_detachWeaponFrame     = -1.0f;
    private bool                    m_isGore                = false;
    private Vector3                 m_startPos              = new Vector3(0f, 0f, 0f);
    private float                   m_onGroundTime          = 0f;

    private Transform               m_meshPrecut            = null;
    private Transform               m_meshCutoff            = null;
    private GeometrySwitchingOptions m_LODSwitcher          = null;

    public float                    m_deadTime;
    public float                    m_stakeTime;

    private bool m_firstTickAfterActivate = false;
    public event Action<CharacterHuman> EventCharacterMoveDownComplete;

    #endregion

    public CharacterModeControllerHumanDead()
        : base(CharacterModeControllerHuman.Type.Dead)
    {
    }

    public bool IsAlreadyFallDown()
    {
        return m_ls.m_mrkDustFallDown < 0.0f;
    }

    public bool IsWaitOrPlaying()
    {
        return (m_state == DeadState.Wait) || (m_state == DeadState.Playing);
    }

    public bool IsLying()
    {
        return (m_state == DeadState.Lying);
    }


    public override void Tick()
    {
        Punchable.PunchInfo receivePunch = GetCharacter().GetReceivePunch();

        if (m_firstTickAfterActivate)
        {
            m_firstTickAfterActivate = false;
            return;
        }

        base.Tick();

        if (receivePunch.m_valid)
        {
            if (receivePunch.m_type == PunchType.StakeTrap)
            {
                OnActivate();
            }
            else if (receivePunch.IsMasterHit())
            {
                OnActivate();
            }
        }

        switch (m_state)
        {
            case DeadState.Wait:
            {
                if (m_curID == m_deadTasksID)
                {
                    m_state = DeadState.Playing;
                }
                break;
            }

            case DeadState.Playing:
            {
                if (m_detachWeaponFrame >= 0f)
                {
                    if (m_curTask.GetCurrentTime() > m_detachWeaponFrame)
                    {
                        GetCharacter().GetLocomotion().GetCharacterController().enabled = false;
                        m_detachWeaponFrame = -1.0f;

                        Weapon leftWeapon = GetCharacter().GetWeaponLeft();
                        if (leftWeapon != null)
                        {
                            GetCharacter().DetachWeapon(leftWeapon);
                            SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod(new Action<IWeaponDropListener>(listener => listener.OnWeaponDropOnDeath(leftWeapon)));
                        }

                        Weapon rightWeapon = GetCharacter().GetWeaponRight();
                        if (rightWeapon != null)
                        {
                            GetCharacter().DetachWeapon(rightWeapon);
                            SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod(new Action<IWeaponDropListener>(listener => listener.OnWeaponDropOnDeath(rightWeapon)));
                        }
                    }
                }

                if (m_ls.m_mrkDustFallDown >= 0.0f)
                {
                    if (m_curTask.GetCurrentTime() > m_ls.m_mrkDustFallDown)
                    {
                        m_ls.m_mrkDustFallDown = -1.0f;
                        if (GetCharacter().IsPlayer())
                            SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.FallDown);
                        SingletonGameObject<EffectManager>.Instance.PlayEffect(m_ls.m_fallEffectId, GetCharacter().GetTransform());
                        GetCharacter().GetSounds().PlaySound(SoundController.SoundType.fallOnGround);
                    }
                }
                if (m_curTask.IsFinished())
                {
                    GetCharacter().GetMeshController().FinishGore();

                    m_startPos = GetCharacter().GetPosition();
                    m_onGroundTime = Time.time;

                    m_state = DeadState.Lying;
                }
                break;
            }

            case DeadState.Lying:
                {
                    if ( GetCharacter().IsMPPlayer() == true )
                    {
#if MP_CLIENT
                        if (        SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode()
                               &&   SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().CanKillHuman(GetCharacter()) )
                            m_state = DeadState.MovingDown;
#endif
                    }
                    else
                    {
                        if (GetCharacter().GetQTELion() != null)
                        {
                            m_onGroundTime = Time.time;                            
                        }
                        else
                        {
                            if (receivePunch.m_type == PunchType.StakeTrap && Time.time - m_onGroundTime > m_stakeTime)
                            {
                                m_state = DeadState.MovingDown;
                            }
                            else if (Time.time - m_onGroundTime > m_deadTime)
                            {
                                m_state = DeadState.MovingDown;
                            }
                        }
                    }
                    break;
                }

            case DeadState.MovingDown:
                {
                    if (receivePunch.m_type == PunchType.StakeTrap)
                    {
                        if (SingletonManual<CameraManager>.Instance.ObjectIsInvisible(GetCharacter().GetPosition()) == true)
                        {
                            SingletonManual<TrapManager>.Instance.Unbind(receivePunch.m_trap, GetCharacter(), false);
                            GetCharacter().gameObject.SetActive(false);
                            m_state = DeadState.Number;
                        }
                    }
                    else
                    {
                        GetCharacter().SetPosition(GetCharacter().GetPosition() - new Vector3(0f, 0.5f * Time.deltaTime, 0f));

                        if (m_startPos.y - GetCharacter().GetPosition().y > 1.0f)
                        {
                            EventCharacterMoveDownComplete.SafeInvoke(GetCharacter());
                            GetCharacter().gameObject.SetActive(false);
                            m_state = DeadState.Number;
                        }
                    }

                    break;
                }
        }

        ProcessBreath();
    }

    public override void OnActivate()
    {
        base.OnActivate();

        Punchable.PunchInfo punchInfo = GetCharacter().GetReceivePunch();

        if (punchInfo.m_valid == false)
        {
            m_state = DeadState.Number;
            return;
        }

        m_state = DeadState.Wait;
        m_firstTickAfterActivate = true;

        if (m_ls.m_stunStarEffect != null)
        {
            m_ls.m_stunStarEffect.SetActive(false);
            m_ls.m_stunStarEffect = null;
        }

        PunchType punchType = PunchType.None;

        if (punchInfo.m_valid)
        {
            punchType = punchInfo.m_type;
            if (!(punchInfo.IsTrap() || punchInfo.m_enemy == GetCharacter()) &&
                 punchInfo.m_enemy != null)
            {
                GetCharacter().SetDirection(-punchInfo.m_enemy.GetDirection());
            }
        }

        if (GetCharacter().GetQTELion() != null)
            punchType = PunchType.Lion;

        m_deadTasksID = m_ls.m_punchToHitInfo.GetDeadTaskId(punchType);
        if (GetCharacter().StateIsTrap() && GetCharacter().GetLastTrap().GetTrapType() == global::Trap.Type.HandsOfFate)
        {
            m_deadTasksID = m_ls.m_idTrapHandsDead;
        }

        m_tasks[m_deadTasksID].SetCurrentTime(0);
        m_tasks[m_deadTasksID].SetCanBreak(false);
        m_tasks[m_deadTasksID].SetPriority(CharacterTask.Priority.Realtime);
        QueueTask(m_deadTasksID, true);

        GetCharacter().GetMeshController().PreparePartByPunchInfo(punchInfo);
        GetCharacter().GetMeshController().Gore();

        if (CharacterTaskHelper.GetMarkerFrameTry(m_tasks[m_deadTasksID], "mrk_dust_fall_down", out m_ls.m_mrkDustFallDown))
        {
            m_detachWeaponFrame = m_ls.m_mrkDustFallDown;
        }
        else
        {
            m_detachWeaponFrame = 0.5f;
        }

        CharacterPart goreFlag = punchInfo.GetSummaryGore();

        SoundController sounds = GetCharacter().GetSounds();
        if (goreFlag.IsNone())
        {
            sounds.PlaySound(SoundController.SoundType.deathYell);
        }
        else if (goreFlag.HasFlag(CharacterPart.Body))
        {
            sounds.PlaySound(SoundController.SoundType.deathGore);
        }
        else
        {
            sounds.PlaySound(SoundController.SoundType.deathYell);
            sounds.PlaySound(SoundController.SoundType.deathGore);
        }

        if (punchInfo.m_enemy != null)
        {
            if ((goreFlag.HasFlag(CharacterPart.Head) || goreFlag.HasFlag(CharacterPart.ArmLeft)) && 
                !goreFlag.HasFlag(CharacterPart.Body) &&
                !GetCharacter().IsPlayer() &&
                !GetCharacter().IsAnimal())
            {
                GetCharacter().PlayVoice(VoiceController.VoiceType.CutOffDeath, punchInfo.m_enemy);
            }
            else
            {
                if (GetCharacter().IsPlayer()
                    && !punchInfo.m_enemy.IsLion() )
                {
                    if (punchInfo.m_enemy.IsBoss())
                    {
                        punchInfo.m_enemy.PlayVoice(VoiceController.VoiceType.TargetDead);
                    }
                    else
                    {
                        punchInfo.m_enemy.PlayVoice(VoiceController.VoiceType.TargetDead, GetCharacter());
                    }
                }
            }
        }
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
    }

    public void ForceHide()
    {
        if (m_state != DeadState.Number)
        {
            if (GetCharacter().GetReceivePunch().m_type == PunchType.StakeTrap)
            {
                SingletonManual<TrapManager>.Instance.Unbind(GetCharacter().GetReceivePunch().m_trap, GetCharacter(), false);
            }

            GetCharacter().GetLocomotion().GetCharacterController().enabled = true;
            GetCharacter().gameObject.SetActive(false);
            m_state = DeadState.Number;
        }

        GetCharacter().GetMeshController().Assemble();
    }
}

#endregion
