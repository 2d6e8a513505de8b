/*
 * Finishes when a chosen character's health drops below a percentage of its maximum. The health
 * controller comes from the configured object, either directly or through its respawn point, or
 * later from a CharacterManager registration matched by name. Tick does nothing until a controller
 * is found.
 */
using UnityEngine;

public class PlayerHealthEvent : SimpleEvent
{
    [SerializeField]
    private GameObject m_healthController;

    private HealthController m_health;

    [SerializeField]
    private float m_boundaryHealth;

    public override void Init()
    {
        base.Init();

        Character character = GetCharacter();

        if ( character != null ) {
            m_health = character.GetHealth();
        }

        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered += OnCharacterRegistered;
    }

    public override void DeInit()
    {
        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered -= OnCharacterRegistered;
        // Clearing m_health stops any further Tick check after DeInit.
        m_health = null;

        base.DeInit();
    }

    public override void Tick()
    {
        if (m_health == null)
        {
            return;
        }

        // m_boundaryHealth is a percentage: with 25 and a maximum of 200, the event finishes once
        // current health falls below 50.
        float countPercent = m_boundaryHealth / 100;

        if ( m_health.GetMaxHealth() * countPercent > m_health.GetCurrentHealth())
        {
            m_finished = true;
        }
    }

    private Character GetCharacter()
    {
        Character character = m_healthController.GetComponent<Character>();

        if (character == null) 
        {
            character = m_healthController.GetComponent<RespawnPoint>().Respawn.Character;
        }

        return character;
    }

    public void OnCharacterRegistered(Character character)
    {
        if (character.GetName() == m_healthController.name)
        {
            m_health = character.GetHealth();
        }
    }

}
