/*
 * Sets seven HUD parts in one step, passing each serialized flag straight to its HudManager
 * setter, and finishes at once. Every part is set on each run, so a cleared flag passes false for
 * that element instead of leaving it as it was.
 */
using UnityEngine;

public class EnableHudElementsAction : ScenrioAction
{
    [SerializeField] private bool m_comboCounter;
    [SerializeField] private bool m_health;
    [SerializeField] private bool m_healthEffects;
    [SerializeField] private bool m_menuButton;
    [SerializeField] private bool m_runButton;
    [SerializeField] private bool m_tipButtons;
    [SerializeField] private bool m_enemyHealth;

    public override void StartAction()
    {
        SingletonManual<HudManager>.Instance.SetComboCounter(m_comboCounter);
        SingletonManual<HudManager>.Instance.SetHealth(m_health);
        SingletonManual<HudManager>.Instance.SetHealthEffects(m_healthEffects);
        SingletonManual<HudManager>.Instance.SetMenuButton(m_menuButton);
        SingletonManual<HudManager>.Instance.SetRunButton(m_runButton);
        SingletonManual<HudManager>.Instance.SetTipButtons(m_tipButtons);
        SingletonManual<HudManager>.Instance.SetEnemyHealth(m_enemyHealth);

        m_finished = true;
    }
}
