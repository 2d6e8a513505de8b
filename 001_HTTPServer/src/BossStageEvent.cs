/*
 * Finishes when the boss spawned at a given respawn point reaches a configured health stage,
 * reported by the border-lock event of its HealthControllerBoss. If the boss exists at Init, the
 * subscription is made at once. Otherwise OnCharacterRegistered makes it when a character named
 * like the respawn point's object registers.
 */
using UnityEngine;

public class BossStageEvent : SimpleEvent
{
    [SerializeField]
    private RespawnPoint m_boss;
    [SerializeField]
    private int m_stage;

    private bool m_registered = false;

    public override void Init()
    {
        base.Init();

        Character character = GetCharacter();

        if ( character != null ) 
        {
            // The `as` cast yields null when the health controller is not a HealthControllerBoss,
            // so the boss must use that type.
            HealthControllerBoss healthBoss = character.GetHealth() as HealthControllerBoss;
            healthBoss.EventBorderLock += OnHealthBorderLock;
            m_registered = true;
        }

        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered += OnCharacterRegistered;
    }

    public override void DeInit()
    {
        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered -= OnCharacterRegistered;

        if (m_registered) 
        {
            // The character is fetched again rather than stored, so DeInit uses whatever the
            // respawn point holds at that moment.
            Character character = GetCharacter();

            HealthControllerBoss healthBoss = character.GetHealth() as HealthControllerBoss;
            healthBoss.EventBorderLock -= OnHealthBorderLock;
            m_registered = false;
        }

        base.DeInit();
    }

    private Character GetCharacter()
    {
        return m_boss.GetComponent<RespawnPoint>().Respawn.Character;
    }

    private void OnHealthBorderLock(HealthControllerBoss hc, int stage, float health)
    {
        // Border locks for other stages are ignored; for example, with m_stage 2, a lock at stage
        // 1 does nothing.
        if (stage != m_stage) 
        {
            return;
        }

        m_finished = true;
    }

    public void OnCharacterRegistered(Character character)
    {
        if (character.GetName() == m_boss.name)
        {
            HealthControllerBoss healBoss = character.GetHealth() as HealthControllerBoss;
            healBoss.EventBorderLock += OnHealthBorderLock;
            m_registered = true;
        }
    }

}
