/*
 * Combo state for a CharacterKolhid. Each time the state starts it moves to the next combo step.
 * On every tick where the combo controller has no queued next action, it asks the controller for
 * that step's attack. It finishes once the combo controller reports a penalty. The step in m_combo
 * is not reset on start, so consecutive entries walk through the sequence.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class FSMKolhidComboState : FSMState
{
    enum Combo
    {
        Unknown = 0,
        Combo1 = 1,
        Combo2 = 2,
        Combo3 = 3
    }
    /// <summary>
    /// Starts at Unknown (0), so the first activation moves it to Combo1.
    /// </summary>
    Combo m_combo;

    public FSMKolhidComboState(string name) : base(name) {}

    public override bool IsFinished()
    {
        return GetCallback().GetChar().GetComboController().IsPenalty();
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        CharacterKolhid character = GetCallback().GetChar() as CharacterKolhid;

        // ClubShield cycles 1, 2, 1, 2. Any other arming cycles 1, 2, 3, 1: from Combo3 the
        // increment gives 4, which is above Combo3 and wraps to Combo1.
        if (character.GetArmingType() == CharacterKolhid.ArmingType.ClubShield)
        {
            m_combo = m_combo + 1;

            if (m_combo > Combo.Combo2)
            {
                m_combo = Combo.Combo1;
            }
        }
        else
        {
            m_combo = m_combo + 1;

            if (m_combo > Combo.Combo3)
            {
                m_combo = Combo.Combo1;
            }
        }
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        if (GetCallback().GetChar().GetComboController().GetNextAction() == null)
        {
            switch(m_combo)
            {
                case Combo.Combo1:
                GetCallback().GetController().AttackCombo1();
                break;

                case Combo.Combo2:
                GetCallback().GetController().AttackCombo2();                
                break;

                case Combo.Combo3:
                GetCallback().GetController().AttackCombo3();
                break;
            }
        }
    }
}
