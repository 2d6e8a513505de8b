/*
 * Finishes when one character has locked onto another and is within a set distance of it. It
 * registers with the LockManager as a lock listener. OnLock sets a latch when the configured
 * locker locks onto the configured target, and Tick then checks that both are alive and measures
 * the distance between them. Either character may be missing at Init; it is filled in later by
 * name from CharacterManager registrations.
 */
using UnityEngine;

public class LockEvent : SimpleEvent, ILockListener
{
    [SerializeField]
    private GameObject m_whoLocked;

    [SerializeField]
    private GameObject m_target;

    [SerializeField]
    private float m_lockDistance;

    private Character m_characterWho;

    private Character m_characterTarget;

    /// <summary>
    /// Set by OnLock and never cleared, because OnUnlock does nothing, so an earlier lock still
    /// counts after unlocking.
    /// </summary>
    private bool m_lock;

    public override void Init()
    {
        base.Init();

        m_characterWho = GetCharacter(m_whoLocked);

        m_characterTarget = GetCharacter(m_target);

        SingletonManual<LockManager>.Instance.LockListeners().AddListener(this);
        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered += OnCharacterRegistered;
    }

    public override void DeInit()
    {
        SingletonManual<LockManager>.Instance.LockListeners().RemoveListener(this);
        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered -= OnCharacterRegistered;

        base.DeInit();
    }

    public override void Tick()
    {
        if ( m_characterWho == null )
        {
            return;
        }

        if ( m_characterWho.GetHealth().IsDead() )
        {
            return;
        }

        if ( m_characterTarget == null )
        {
            return;
        }

        if ( m_characterTarget.GetHealth().IsDead() )
        {
            return;
        }

        float distance = Vector3.Distance( m_characterWho.GetPosition(), m_characterTarget.GetPosition() );

        // Example: with m_lockDistance 3, a lock followed by the characters standing 2.5 apart
        // finishes the event, while standing 4 apart waits for later ticks.
        if (m_lock && distance <= m_lockDistance)
        {
            m_finished = true;
        }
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

    public void OnLock(Character character, Target opponent)
    {
        if ( m_characterWho == character && m_characterTarget == opponent.GetCharacter() ) 
        {
            m_lock = true;
        }
    }

    public void OnUnlock(Character character, Target opponent)
    {}

    public void OnCharacterRegistered(Character character)
    {
        if (character.GetName() == m_whoLocked.name) 
        {
            m_characterWho = character;
        }
        else
            if (character.GetName() == m_target.name)
            {
                m_characterTarget = character;
            }
    }
}
