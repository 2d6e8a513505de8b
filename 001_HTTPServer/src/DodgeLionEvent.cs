/*
 * Finishes when a lion character misses an attack aimed at the player. The lion is found directly
 * or through its respawn point. If it has not spawned yet, it is picked up by name when the
 * CharacterManager registers it. m_registered guards DeInit so that only a subscription actually
 * made is removed.
 */
using UnityEngine;

public class DodgeLionEvent : SimpleEvent
{
    [SerializeField]
    private GameObject m_whoAttack;

    private CharacterLion m_characterWho;

    private bool m_registered = false;

    public override void Init()
    {
        base.Init();        

        m_characterWho = GetCharacter(m_whoAttack);
        
        if (m_characterWho) 
        {
            m_characterWho.OnMissAttack += OnMissAttack;
            m_registered = true;
        }

        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered += OnCharacterRegistered;
    }

    public override void DeInit()
    {
        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered -= OnCharacterRegistered;

        if (m_registered)
        { 
            m_characterWho.OnMissAttack -= OnMissAttack;
            m_registered = false;
        }

        base.DeInit();
    }

    private CharacterLion GetCharacter(GameObject go)
    {
        CharacterLion target = go.GetComponent<CharacterLion>();
        
        if (target == null)
        {
            // The `as` cast gives null when the spawned character is not a CharacterLion, which
            // leaves the event unsubscribed until a registration matches.
            target = go.GetComponent<RespawnPoint>().Respawn.Character as CharacterLion;
        }
        
        return target;
    }

    public void OnCharacterRegistered(Character character)
    {
        if (character.GetName() == m_whoAttack.name) 
        {
            m_characterWho = character as CharacterLion;
            m_characterWho.OnMissAttack += OnMissAttack;
            m_registered = true;
        }
    }

    public void OnMissAttack(Character current, Character target)
    {
        // Only misses whose target is the player count.
        if (current.IsLion() && target.IsPlayer())
        {
            m_finished = true;
        }
    }

}
