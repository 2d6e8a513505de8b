/*
 * Runs the tapping side of a berserk quick-time fight. OnActivate resets the shared tap counter in
 * m_ls, turns off the character's input and enters Idle; OnDeactivate sets the state back to
 * Number and turns input on again. While Idle, the berserk idle loop stays queued until the tap
 * count passes m_needTapCount. At that point the opponent's QTE mode is told it lost and the
 * character switches to a win animation, with or without a shield. Once that animation passes its
 * damage marker, a hit is sent to the opponent and the opponent's QTE mode is detached.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterModeControllerHumanQTEBerserk : CharacterModeControllerHuman
{
    public enum State
    {
        Idle = 0,
        Win,
        WinShield,
        Number,
    }

    /// <summary>
    /// The tap count must exceed this value: with the default of 5, the sixth tap wins.
    /// </summary>
    [SerializeField]
    private int m_needTapCount = 5;

    private Punchable.PunchInfo m_punchInfo = new Punchable.PunchInfo();

    /// <summary>
    /// Number marks the mode as inactive; OnActivate moves it to Idle.
    /// </summary>
    private State m_state = State.Number;

    private bool m_defeat = false;


    public CharacterModeControllerHumanQTEBerserk()
        : base(CharacterModeControllerHuman.Type.QTEBerserker)
    {
    }

    /// <summary>
    /// True only while an opponent exists, this side is not defeated and the opponent's QTE mode
    /// reports that it is fighting.
    /// </summary>
    public bool NeedShowTapButton()
    {
        if (GetCharacter().GetQTEBerserker() && !m_defeat)
        {
            return GetCharacter().GetQTEBerserker().GetLocomotion().GetModeQTE().StateIsFiting();
        }
        return false;
    }

    public void SetDefeat(bool defeat)
    {
        m_defeat = defeat;
    }

    /// <summary>
    /// Sets the idle berserk playback time to the given time so both fighters' loops line up;
    /// ignored while any other task is current.
    /// </summary>
    public void SyncFight(float time)
    {
        if (m_curID == m_ls.m_idIdleBerserk)
        {
            m_curTask.SetCurrentTime(time);
        }
    }

    public override void Tick()
    {
        base.Tick();

        switch (m_state)
        {
            case State.Idle:
                // Queued only when it is neither current nor next, so the loop is not restarted
                // every tick.
                if (m_curID != m_ls.m_idIdleBerserk && m_nextID != m_ls.m_idIdleBerserk)
                {
                    QueueTask(m_ls.m_idIdleBerserk, true);
                }

                if (m_ls.m_qteTapCount > m_needTapCount && !m_defeat)
                {
                    // A left-hand weapon selects the shield variant of the win animation.
                    if (GetCharacter().GetWeaponLeft())
                    {
                        m_state = State.WinShield;
                    }
                    else
                    {
                        m_state = State.Win;
                    }
                    GetCharacter().GetQTEBerserker().GetLocomotion().GetModeQTE().SetMagnet(false);
                    GetCharacter().GetQTEBerserker().GetLocomotion().GetModeQTE().SetDefeat(true);
                }
                break;
            case State.Win:
                if (m_curID != m_ls.m_idWinBerserk && m_nextID != m_ls.m_idWinBerserk)
                {
                    QueueTask(m_ls.m_idWinBerserk, true);
                }

                if (m_curID == m_ls.m_idWinBerserk && m_curTask.GetCurrentTime() > CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_do_damage"))
                {
                    DoDamage(GetCharacter().GetQTEBerserker(), 0);
                    GetCharacter().GetQTEBerserker().GetLocomotion().GetModeQTE().Detach();
                }
                break;
            case State.WinShield:
                if (m_curID != m_ls.m_idWinShieldBerserk && m_nextID != m_ls.m_idWinShieldBerserk)
                {
                    QueueTask(m_ls.m_idWinShieldBerserk, true);
                }

                if (m_curID == m_ls.m_idWinShieldBerserk && m_curTask.GetCurrentTime() > CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_do_damage"))
                {
                    DoDamage(GetCharacter().GetQTEBerserker(), 0);
                    GetCharacter().GetQTEBerserker().GetLocomotion().GetModeQTE().Detach();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reuses the punch info prepared in Init and changes only its damage; Tick sends the hit with
    /// zero damage.
    /// </summary>
    private void DoDamage(Character target, float damage)
    {
        m_punchInfo.m_damageDone = damage;
        target.TakeHit(m_punchInfo, false);
    }

    public override void Init(CharacterLocomotion locomotion)
    {
        base.Init(locomotion);

        m_punchInfo.m_valid = true;
        m_punchInfo.m_enemy = GetCharacter();
        m_punchInfo.m_weapon = GetCharacter().GetHandfight();
        m_punchInfo.m_type = PunchType.BERSERK_QTE_FIGHT_HIT;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        m_state = State.Idle;
        m_ls.m_qteTapCount = 0;
        CharacterHelper.DisableInput(GetCharacter());
        m_defeat = false;
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();

        m_state = State.Number;
        CharacterHelper.EnableInput(GetCharacter());
    }
}
