/*
 * Triggers when the nearest button within m_radius is a trap button and TrapManager reports it has
 * a target, and then sets that button as the move point.
 */
using System;
using UnityEngine;

/// <summary>
/// Правило поиска кнопки для ловушки
/// </summary>
[Serializable]
public class FSMFindTrapButtonRule : FSMRule
{
    [SerializeField] private float m_radius = 5.0f;

    public FSMFindTrapButtonRule(string name) : base(name)
    {
    }

    protected override bool CheckTriggered(FSMState state)
    {
        Character character = state.GetCallback().GetChar();
        TrapButton button = SingletonManual<ButtonManager>.Instance.GetNearestButtonInRadius(character, m_radius) as TrapButton;

        if (!button)
        {
            return false;
        }

        // The second argument is true in survival or stone-cutter game modes.
        bool haveToFind = SingletonManual<TrapManager>.Instance.IsHaveTarget(button, GameManager.Instance.IsSurvival() || GameManager.Instance.IsStoneCutter());
        if (!haveToFind)
        {
            return false;
        }
        state.GetCallback().GetController().SetMovePoint(button.gameObject);
        return true;
    }
};
