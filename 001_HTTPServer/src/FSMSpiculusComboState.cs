/*
 * Combo state for CharacterSpiculus whose step persists between activations. With a spear, each
 * start alternates Combo1 and Combo2; with a sword or anything else, it restarts at Combo1. Each
 * tick with no queued next action issues the matching combo attack, and the state finishes on a
 * combo penalty.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class FSMSpiculusComboState : FSMState
{
    enum Combo
    {
        Unknown = 0,
        Combo1 = 1,
        Combo2 = 2,
    }
    Combo m_combo;

    public FSMSpiculusComboState(string name) : base(name) {}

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

        CharacterSpiculus character = GetCallback().GetChar() as CharacterSpiculus;

        if (character.GetArmingType() == CharacterSpiculus.ArmingType.Spear)
        {
            // Starting from Unknown, the first spear entry gives Combo1 and the second Combo2. A
            // third gives 3, which wraps to Combo1.
            m_combo = m_combo + 1;

            if (m_combo > Combo.Combo2)
            {
                m_combo = Combo.Combo1;
            }
        }
        else if (character.GetArmingType() == CharacterSpiculus.ArmingType.Sword)
        {
            m_combo = Combo.Combo1;
        }
        else
        {
            m_combo = Combo.Combo1;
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
            }
        }
    }
}
