/*
 * Triggers when a weapon lies within m_radius of the character and WeaponComparer.NeedTakeWeapon
 * returns a nonzero result for it, and then sends the character toward that weapon.
 */
using System;
using UnityEngine;

/// <summary>
/// Правило поиска оружия
/// </summary>
[Serializable]
public class FSMFindWeaponRule : FSMRule
{
    [SerializeField] private float m_radius = 5.0f;

    public FSMFindWeaponRule(string name) : base(name)
    {
    }

    protected override bool CheckTriggered(FSMState state)
    {
        // A radius of zero or below switches the rule off without a lookup.
        if (m_radius <= 0.0f)
        {
            return false;
        }
        
        Character character = state.GetCallback().GetChar();
        Weapon weapon = SingletonManual<WeaponManager>.Instance.GetNearestWeaponInRadius(character, m_radius);

        if (weapon == null)
        {
            return false;
        }
        int result = WeaponComparer.NeedTakeWeapon(character, weapon);
        if (result == 0)
        {
            return false;
        }
        state.GetCallback().GetController().SetMovePoint(weapon.gameObject);
        return true;
    }
}
