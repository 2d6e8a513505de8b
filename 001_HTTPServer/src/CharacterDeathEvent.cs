/*
 * Finishes when a target dies or breaks, and the components on the target object decide which
 * check is used. A Cutter component is polled in Tick. A RespawnCutter is polled by name through
 * the static RespawnCutter.sm_cutters table. Anything else is treated as a character, and the
 * CharacterManager death event is matched against the target's object name. Only the character
 * case subscribes to an event, so only it is undone in DeInit.
 */
using UnityEngine;

public class CharacterDeathEvent : SimpleEvent
{
    private enum Type
    {
        Character,
        Cutter,
        RespawnCutter
    }

    [SerializeField]
    private GameObject m_target;

    private Type m_type;

    private Cutter m_cutter;

    private string m_respawnCutter;

    private bool m_registered = false;

    private CharacterManager m_characterManager;

    public override void Init()
    {
        base.Init();

        m_cutter = m_target.gameObject.GetComponent<Cutter>();

        if (m_cutter == null)
        {

            var rspCutter = m_target.gameObject.GetComponent<RespawnCutter>();

            if (rspCutter == null)
            {
                m_characterManager = SingletonManual<CharacterManager>.Instance;
                m_characterManager.EventCharacterDeath += OnCharacterDeath;
                m_registered = true;
                m_type = Type.Character;
            }
            else
            {
                // Only the name is kept, because the cutter itself is created by
                // RespawnCutter.Init and is looked up at Tick time.
                m_respawnCutter = rspCutter.name;
                m_type = Type.RespawnCutter;
            }

        }
        else
        {
            m_type = Type.Cutter;
        }
    }

    public override void DeInit()
    {
        if (m_registered)
        {
            m_characterManager.EventCharacterDeath -= OnCharacterDeath;
            m_registered = false;
        }

        base.DeInit();
    }

    public override void Tick()
    {
        // Type.Character has no case here because its completion comes from OnCharacterDeath.
        switch (m_type)
        {
            case Type.Cutter:
                if (m_cutter.IsBroken())
                {
                    m_finished = true;
                }
                break;
            case Type.RespawnCutter:
                // The dictionary indexer throws KeyNotFoundException when the name is absent, so
                // the RespawnCutter must be initialised and not yet de-initialised.
                var cutter = RespawnCutter.sm_cutters[m_respawnCutter];
                if (cutter.IsBroken())
                {
                    m_finished = true;
                }
                break;
        }
    }

    private void OnCharacterDeath(Character e, CharacterDeadInfo deadInfo)
    {
        if (e.GetName() == m_target.name)
        {
            m_finished = true;
        }
    }

}
