/*
 * Finishes when the configured attacker lands an unblocked punch on the player while the player is
 * locked onto that attacker. Any other punch from that attacker, or deregistration of the attacker
 * or the player, calls DeInit and stops listening, after which the event cannot finish. Init
 * subscribes to the player's punch event directly, so the player must already exist.
 */
using UnityEngine;

public class BlockFailedEvent : SimpleEvent
{
    [SerializeField]
    private GameObject m_whoAttack;

    public override void Init()
    {
        base.Init();

        SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterPunched += OnCharacterPunched;
        SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered += OnCharacterDeregistered;
    }

    public override void DeInit()
    {
        SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered -= OnCharacterDeregistered;
        SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterPunched -= OnCharacterPunched;

        base.DeInit();
    }

    public void OnCharacterPunched(Character current,Character attacker, Punchable.PunchInfo sendPunchInfo) 
    {
        // Punches from other characters are ignored and leave the event running.
        if (attacker.GetName() != m_whoAttack.name)
        {
            return;
        }

        var player = SingletonManual<CharacterManager>.Instance.GetPlayer();

        if (player.GetOpponent() != null && player.GetOpponent().GetCharacter() == attacker && !sendPunchInfo.m_beBlocked)
        {
            m_finished = true;
        }
        else 
        {
            // A blocked punch, or one landed while the player targets someone else, ends the
            // attempt.
            DeInit();
        }
    }

    public void OnCharacterDeregistered(Character character)
    {
        if (character.GetName() == m_whoAttack.name ||
            character.IsPlayer())
        {
            DeInit();
        }
    }
}
