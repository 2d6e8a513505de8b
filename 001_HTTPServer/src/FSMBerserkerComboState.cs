/*
 * Drives a berserker combo. Each start chooses a combo, and on every tick where the combo
 * controller holds no next action, the state asks the controller for that combo's attack. The
 * state ends when the combo controller reports a penalty.
 */
using UnityEngine;

public class FSMBerserkerComboState : FSMState
{
    private enum Combo
    {
        Unknown,
        Combo1,
        Combo2,
        Combo3
    }

    /// <summary>
    /// Kept between starts of this state instance, which is what lets successive axe starts
    /// alternate between combos.
    /// </summary>
    private Combo m_combo;

    public FSMBerserkerComboState(string name)
        : base(name)
    { }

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

        CharacterBerserker character = GetCallback().GetChar() as CharacterBerserker;
        if (character.GetArmingType() == CharacterBerserker.ArmingType.Axe)
        {
            // Starting from Unknown, the first axe start gives Combo1, the next gives Combo2, and
            // the one after wraps back to Combo1.
            m_combo++;
            if (m_combo > Combo.Combo2)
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
            switch (m_combo)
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
