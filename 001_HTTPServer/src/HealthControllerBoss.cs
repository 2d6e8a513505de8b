/*
 * Adds health borders to HealthController, given as fractions of max health. Damage that would
 * cross the current border is cut so that health stops exactly on it, and after that, damage and
 * bleeding are ignored until SkipBorder moves to the next border.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealthControllerBoss : HealthController {
    [SerializeField]
    List<float> m_borders;

    int m_curBorder = 0;

    public event System.Action<HealthControllerBoss, int, float> EventBorderLock;

    public bool IsBorderLocked() {
        // With a border of 0.5 and a max of 200, the controller is locked while health is near
        // 100.
        return Helper.IsNear(GetCurrentHealth(), m_borders[m_curBorder] * GetMaxHealth());
    }

    public int GetCurBorder() {
        return m_curBorder;
    }

    public void SkipBorder() {
        ++m_curBorder;
    }

    /// <summary>
    /// Picks the first border, in list order, whose fraction the new health is at or above.
    /// </summary>
    public override void SetCurrentHealth(float value) {
        base.SetCurrentHealth(value);


        float healthInPercent = GetCurrentHealthInPercent() / 100.0f;
        for (int i = 0; i < m_borders.Count; ++i) {
            if (healthInPercent >= m_borders[i]) {
                m_curBorder = i;
                break;
            }
        }
    }

    /// <summary>
    /// For example, with max 200, a border of 0.5, health 130 and damage 50, health would reach 80,
    /// which is at or below 100. The damage is cut to 30 so health lands on 100, bleeding is
    /// cleared unless the character is dead, and EventBorderLock reports the border index and its
    /// fraction.
    /// </summary>
    public override void DecreaseHealth(float value, HitType type) {
        if (IsBorderLocked())
            return;

        if ((GetCurrentHealth() - value <= m_borders[m_curBorder] * GetMaxHealth()) ||
            Helper.IsNear(GetCurrentHealth() - value, m_borders[m_curBorder] * GetMaxHealth())) {
            value = GetCurrentHealth() - m_borders[m_curBorder] * GetMaxHealth();

            base.DecreaseHealth(value, type);

            if (!IsDead()) {
                ClearBleeding();
            }

            if (EventBorderLock != null) {
                EventBorderLock(this, m_curBorder, m_borders[m_curBorder]);
            }
        }
        else {
            base.DecreaseHealth(value, type);
        }
    }

    public override void StartBleeding(float bleedingPower, Character owner) {
        if (IsBorderLocked())
            return;

        base.StartBleeding(bleedingPower, owner);
    }


}
