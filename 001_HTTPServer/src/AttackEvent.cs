/*
 * Finishes when a chosen character starts an attack while it and the player are locked onto each
 * other. Init finds the character from the configured object, either directly or through its
 * respawn point, and subscribes to its attack event. If the character has not spawned yet, the
 * CharacterManager registration event is watched and the character is matched by object name.
 * m_registered records whether an attack subscription exists, so DeInit removes only one that was
 * actually added.
 */
using UnityEngine;

public class AttackEvent : SimpleEvent
{ 
    [SerializeField]
    private GameObject m_whoAttack;

    private Character m_characterWho;

    private bool m_registered = false;

    public override void Init()
    {
        base.Init();

        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered += OnCharacterRegistered;

        // A respawn point may not have spawned its character yet, so a null result here is
        // expected and left to OnCharacterRegistered.
        m_characterWho = GetCharacter(m_whoAttack);

        if (m_characterWho) 
        {
            m_characterWho.EventAttackStarted += OnAttackStarted;
            m_registered = true;
        }
    }

    public override void DeInit()
    {
        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered -= OnCharacterRegistered;

        if (m_registered)
        { 
            m_characterWho.EventAttackStarted -= OnAttackStarted;
            m_registered = false;
        }

        base.DeInit();
    }

    private Character GetCharacter(GameObject go)
    {
        Character target = go.GetComponent<Character>();

        if (target == null)
        {
            target = go.GetComponent<RespawnPoint>().Respawn.Character;
        }

        return target;
    }

    public void OnAttackStarted(Character current, PunchType type)
    {
        // Both directions are checked: the attacker must target the player, and the player's
        // current opponent must be this attacker, so an attack on the player from outside the
        // player's lock does not count.
        if (current.GetOpponent() != null && current.GetOpponent().GetCharacter().IsPlayer())
        {
            var player = SingletonManual<CharacterManager>.Instance.GetPlayer();

            if (player.GetOpponent() != null && player.GetOpponent().GetCharacter() == current)
            {
                m_finished = true;
            }
        }
    }

    public void OnCharacterRegistered(Character character)
    {
        if (character.GetName() == m_whoAttack.name) 
        {
            m_characterWho = character;
            m_characterWho.EventAttackStarted += OnAttackStarted;
            m_registered = true;
        }
    }

}
