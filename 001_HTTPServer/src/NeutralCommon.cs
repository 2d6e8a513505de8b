/*
 * Builds a non-combat state machine that sends the character to a weapon or a trap button, picks
 * the weapon up or presses the button, and returns to a waiting init state. The named constructor
 * creates every state and rule and wires the transitions, and Init starts the machine at m_init.
 * SetMovePoint gives one shared provider to both move states, and SetTarget points the two funny
 * rules at the target.
 */
using UnityEngine;

[System.Serializable]
public class NeutralCommon : FSM
{
    // ----------------

    protected FSMTrueRule m_trueRule;
    protected FSMWaitState m_init;

    // find weapon
    [SerializeField]
    protected FSMNavMeshMoveState m_moveToWeaponState;
    [SerializeField]
    protected FSMFindWeaponRule m_findWeaponRule;

    // take gun
  
    [SerializeField]
    protected FSMTakeWeaponState m_takeWeaponState;
    [SerializeField]
    protected FSMFindWeaponRule m_takeWeaponRule;

    // find trap button
    [SerializeField]
    protected FSMNavMeshMoveState m_moveToTrapButtonState;
    [SerializeField]
    protected FSMFindTrapButtonRule m_findTrapButtonRule;

    // press trap button
    [SerializeField]
    protected FSMPressTrapButtonState m_pressTrapButtonState;
    [SerializeField]
    protected FSMFindTrapButtonRule m_pressTrapButtonRule;

    // neutral do funny
    [SerializeField]
    protected FSMNeutralFunnyRule m_neutralFunnyRule;
    [SerializeField]
    protected FSMNeutralFunnyState m_neutralFunnyState;

    // combat do funny
    [SerializeField]
    protected FSMCombatFunnyRule m_combatFunnyRule;
    [SerializeField]
    protected FSMNeutralFunnyState m_combatFunnyState;

    // ----------------

    public NeutralCommon()
    {
    }

    public NeutralCommon(string name) : base(name)
    {
        // init state
        {
            m_init = new FSMWaitState(GetName() + "_init_state");
            AddState(m_init);
        }

        // move to weapon
        {
            m_moveToWeaponState = new FSMNavMeshMoveState(GetName() + "_move_to_weapon_state");
            AddState(m_moveToWeaponState);
        }

        // take weapon
        {
            m_takeWeaponState = new FSMTakeWeaponState(GetName() + "_take_weapon_state");
            AddState(m_takeWeaponState);
        }

        // move to trap button
        {
            m_moveToTrapButtonState = new FSMNavMeshMoveState(GetName() + "_move_to_press_trap_button_state");
            AddState(m_moveToTrapButtonState);
        }

        // press trap button
        {
            m_pressTrapButtonState = new FSMPressTrapButtonState(GetName() + "_press_trap_button_state");
            AddState(m_pressTrapButtonState);
        }

        // neutral do funny
        {
            // Both funny states use the same FSMNeutralFunnyState type under different names, and
            // their only transitions here lead back to init.
            m_neutralFunnyState = new FSMNeutralFunnyState(GetName() + "_neutral_funny_state");
            AddState(m_neutralFunnyState);
        }

        // combat do funny
        {
            m_combatFunnyState = new FSMNeutralFunnyState(GetName() + "_combat_funny_state");
            AddState(m_combatFunnyState);
        }

        m_trueRule = new FSMTrueRule(GetName() + "_true_rule");
        m_trueRule.SetPriority(0);
        {
            // press trap button rule
            m_findTrapButtonRule = new FSMFindTrapButtonRule(GetName() + "_find_trap_button_rule");
            m_findTrapButtonRule.SetPriority(-950);

            // Inverted, the trap-button search lets the move-to-button state give up and return to
            // init, the same way the inverted weapon search ends the move-to-weapon state.
            FSMInvertRule invFindTBRule = new FSMInvertRule(m_findTrapButtonRule);
            invFindTBRule.SetPriority(-950);

            // The find and press trap-button rules share one type and differ only in name and
            // priority, -950 and -900. The weapon pair below does the same with -850 and -800.
            m_pressTrapButtonRule = new FSMFindTrapButtonRule(GetName() + "_press_trap_button_rule");
            m_pressTrapButtonRule.SetPriority(-900);

            // find weapon rule
            m_findWeaponRule = new FSMFindWeaponRule(GetName() + "_find_weapon_rule");
            m_findWeaponRule.SetPriority(-850);

            FSMInvertRule invFindWeaponRule = new FSMInvertRule(m_findWeaponRule);
            invFindWeaponRule.SetPriority(-850);

            // take weapon rule
            {
                m_takeWeaponRule = new FSMFindWeaponRule(GetName() + "_take_weapon_rule");
                m_takeWeaponRule.SetPriority(-800);
            }

            // bool storage rules
            {
                m_neutralFunnyRule = new FSMNeutralFunnyRule(GetName() + "_neutral_funny_rule");
                m_neutralFunnyRule.SetPriority(-700);

                m_combatFunnyRule = new FSMCombatFunnyRule(GetName() + "_combat_funny_rule");
                m_combatFunnyRule.SetPriority(-700);
            }

            // Init has three transitions: to the weapon move, to the trap-button move, and back to
            // itself under the true rule.
            AddRuleToState(m_init, m_moveToWeaponState, m_findWeaponRule);
            AddRuleToState(m_init, m_moveToTrapButtonState, m_findTrapButtonRule);
            AddRuleToState(m_init, m_init, m_trueRule);

            // On the way to a weapon the machine can switch to pressing a trap button, and on the
            // way to a button it can switch to taking a weapon, so the two errands cross over.
            AddRuleToState(m_moveToWeaponState, m_pressTrapButtonState, m_pressTrapButtonRule);
            AddRuleToState(m_moveToWeaponState, m_init, invFindWeaponRule);
            AddRuleToState(m_moveToWeaponState, m_takeWeaponState, m_takeWeaponRule);
            AddRuleToState(m_moveToWeaponState, m_moveToWeaponState, m_trueRule);

            AddRuleToState(m_moveToTrapButtonState, m_takeWeaponState, m_takeWeaponRule);
            AddRuleToState(m_moveToTrapButtonState, m_pressTrapButtonState, m_pressTrapButtonRule);
            AddRuleToState(m_moveToTrapButtonState, m_init, invFindTBRule);
            AddRuleToState(m_moveToTrapButtonState, m_moveToTrapButtonState, m_trueRule);

            // The take and press states each return to init under the true rule, which puts the
            // machine back where the searches start.
            AddRuleToState(m_takeWeaponState, m_init, m_trueRule);

            AddRuleToState(m_pressTrapButtonState, m_init, m_trueRule);

            AddRuleToState(m_neutralFunnyState, m_init, m_trueRule);

            AddRuleToState(m_combatFunnyState, m_init, m_trueRule);
        }
    }


    // ----------------

    public virtual void SetTarget(MoveTargetProvider target)
    {
        m_neutralFunnyRule.SetTo(target);
        m_combatFunnyRule.SetTo(target);

    }

    /// <summary>
    /// Both move states receive the same provider, so the weapon move and the trap-button move both
    /// head to whatever point was last set.
    /// </summary>
    public virtual void SetMovePoint(MoveTargetProvider point)
    {
        m_moveToWeaponState.SetTarget(point);
        m_moveToTrapButtonState.SetTarget(point);
    }

    protected override bool Init()
    {
        SetInitial(m_init);
        return true;
    }
}
