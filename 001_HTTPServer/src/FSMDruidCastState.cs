/*
 * Casts one druid spell, whose kind is chosen with SetCastType before the state starts. The start
 * issues the speed or healing cast and plays its voice line. For the first second of active time
 * the state stays unfinished; after that it finishes when the character's matching cast state is
 * off.
 */
using UnityEngine;

public class FSMDruidCastState : FSMState
{
    public enum CastType
    {
        AttackSpeed,
        Healing
    }

    private bool m_finished;
    /// <summary>
    /// Holds AttackSpeed, the first enum value, until SetCastType changes it.
    /// </summary>
    private CastType m_type;

    public FSMDruidCastState(string name)
        : base(name)
    { }

    public override bool IsFinished()
    {
        return m_finished;
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        if (GetActiveTime() > 1.0f)
        {
            if (m_type == CastType.AttackSpeed)
            {
                m_finished = !GetCallback().GetChar().StateIsCastSpeed();
            }
            else
            {
                m_finished = !GetCallback().GetChar().StateIsCastHealing();
            }
        }
        else
        {
            m_finished = false;
        }
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        if (m_type == CastType.AttackSpeed)
        {
            GetCallback().GetController().CastSpeed();
            GetCallback().GetChar().PlayVoice(VoiceController.VoiceType.AttackSpeedCast);
        }
        else if (m_type == CastType.Healing)
        {
            GetCallback().GetController().CastHealth();
            GetCallback().GetChar().PlayVoice(VoiceController.VoiceType.HealingCast);
        }
        else
        {
            Assert.Throw("Error!");
        }

        // Cleared on start so that a finished flag left over from an earlier run cannot end the
        // new cast.
        m_finished = false;
    }

    public void SetCastType(CastType type)
    {
        m_type = type;
    }
}
