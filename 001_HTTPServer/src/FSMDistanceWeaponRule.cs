/*
 * Extends the distance rule so the threshold depends on the main weapon of the state's own
 * character. Sword, mace and spear each have their own distance, tested in that order. Any other
 * weapon falls back to the base m_distance.
 */
using System;
using UnityEngine;

/// <summary>
/// Правило по допустимой дистанции до цели с учетом оружия противника
/// </summary>
[Serializable]
public class FSMDistanceWeaponRule : FSMDistanceRule
{ 
    [SerializeField] private float m_swordDistance = 0.0f;
    [SerializeField] private float m_maceDistance = 0.0f;
    [SerializeField] private float m_spearDistance = 0.0f;

    public FSMDistanceWeaponRule()
    {

    }

    public FSMDistanceWeaponRule(string name) : base(name)
    {

    }

    protected override float GetDistance()
    {
        Weapon weapon = GetState().GetCallback().GetChar().GetWeaponMain();
        if (weapon.IsSword())
        {
            return m_swordDistance;
        }
        if (weapon.IsMace())
        {
            return m_maceDistance;
        }
        if (weapon.IsSpear())
        {
            return m_spearDistance;
        }
        return base.GetDistance();
    }
}
