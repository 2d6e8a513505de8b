/*
 * Triggers when the nearest button within m_radius of the character is a cutter button, and then
 * sets that button as the controller's move point. If the nearest button is of another type, the
 * cast yields null and the rule fails.
 */
using System;
using UnityEngine;

/// <summary>
/// Правило поиска кнопки для пилы
/// </summary>
[Serializable]
public class FSMFindCutterButtonRule : FSMRule
{
    [SerializeField] private float m_radius = 5.0f;

    public FSMFindCutterButtonRule(string name) : base(name)
    {
    }

    protected override bool CheckTriggered(FSMState state)
    {
        Character character = state.GetCallback().GetChar();
        CutterButton button = SingletonManual<ButtonManager>.Instance.GetNearestButtonInRadius(character, m_radius) as CutterButton;

        if (!button)
        {
            return false;
        }
        state.GetCallback().GetController().SetMovePoint(button.gameObject);
        return true;
    }
};
