/*
 * Tracks beheadings ("gores") by the player during the current session and sends a GoreDesc
 * summary to kill-session listeners after each gore that is counted. Init subscribes to the
 * player's attack-start, punch and gore events, and DeInit removes the same three. Punch events
 * that leave a target dead record the target's instance ID in kill order. Gore events count by
 * target type and state, then measure a chain of consecutive gores on targets that were killed one
 * right after another. An attack start resets the multi-gore count, so that count covers only
 * gores within one attack.
 */
using System.Collections.Generic;

public class GoreSession : BaseSession
{
    GoreDesc m_gore;
    private ListenersContainer<IKillSessionListener> m_listener;

    /// <summary>
    /// m_chain is the current chain length, and m_lastGored is the instance ID of the last gored
    /// target, which is 0 before any gore.
    /// </summary>
    int m_chain = 0;
    int m_lastGored = 0;
    int m_multiGoreCount = 0;

    /// <summary>
    /// m_killed keeps instance IDs in the order targets were first seen dead, and m_gored holds the
    /// IDs already counted, so each non-multiplayer target is counted at most once.
    /// </summary>
    List<int> m_killed = new List<int>();
    List<int> m_gored = new List<int>();

    public GoreSession(ListenersContainer<IKillSessionListener> listener)
    {
        m_listener = listener;
    }

    public override void Init()
    {
        Character character = SingletonManual<CharacterManager>.Instance.GetPlayer();
        character.EventAttackStarted += OnAttackStarted;
        character.EventCharacterPunch += OnCharacterPunch;
        character.EventGore += OnGore;
    }

    public override void DeInit()
    {
        Character character = SingletonManual<CharacterManager>.Instance.GetPlayer();
        character.EventAttackStarted -= OnAttackStarted;
        character.EventCharacterPunch -= OnCharacterPunch;
        character.EventGore -= OnGore;
    }

    public void OnGore(Character current, Character target, Punchable.PunchInfo punchInfo)
    {
        if (m_gored.Contains(target.GetInstanceID()))
        {
            return;
        }

        // Multiplayer players are not added to m_gored, so a later gore on the same player is
        // counted again.
        if (!target.IsMPPlayer())
        {
            m_gored.Add(target.GetInstanceID());
        }

        // For example, two beheadings between attack starts give a count of 2.
        ++m_multiGoreCount;
        ++m_statistics[StGoodFighting.Key.st_gore_all];

        // The regular AI types also raise their real-time counters, bosses raise only
        // st_gore_boss, multiplayer and player types add only the general count, and any other
        // type reaches Assert.Throw.
        switch (target.GetCharacterType())
        {
            case Character.Type.AI_Standard:
                ++m_statistics[StGoodFighting.Key.st_gore_standart];
                ++m_statistics[StRealTime.Key.sc_cut_off_heads_standard];
                break;
            case Character.Type.AI_Thin:
                ++m_statistics[StGoodFighting.Key.st_gore_thin];
                ++m_statistics[StRealTime.Key.sc_cut_off_heads_thin];
                break;
            case Character.Type.AI_Fat:
                ++m_statistics[StGoodFighting.Key.st_gore_fat];
                ++m_statistics[StRealTime.Key.sc_cut_off_heads_fat];
                break;
            case Character.Type.AI_Giant:
                ++m_statistics[StGoodFighting.Key.st_gore_giant];
                ++m_statistics[StRealTime.Key.sc_cut_off_heads_giant];
                break;

            case Character.Type.AI_Boss_Druid:
            case Character.Type.AI_Boss_Kolhid:
            case Character.Type.AI_Boss_Berserker:
            case Character.Type.AI_Boss_Spiculus:
                ++m_statistics[StGoodFighting.Key.st_gore_boss];
                break;
            case Character.Type.MP_Standard:
            case Character.Type.Player_Standard:
                break;
            default:
                Assert.Throw("Unknown character type: " + target.GetCharacterType().ToString());
                break;
        }

        // State counts apply only to CharacterHuman targets. A trapped target counts only for the
        // Foothold or Fireflame trap types, and the Hands of Fate end state is checked only when
        // the target is not trapped.
        CharacterHuman character = target as CharacterHuman;
        if (character != null)
        {
            if (character.StateIsStunning())
            {
                ++m_statistics[StGoodFighting.Key.st_gore_stunned];
            }

            if (character.StateIsTrap())
            {
                if (character.GetLastTrap().GetTrapType() == Trap.Type.Foothold)
                {
                    ++m_statistics[StGoodFighting.Key.st_gore_foothold];
                }
                else if (character.GetLastTrap().GetTrapType() == Trap.Type.Fireflame)
                {
                    ++m_statistics[StGoodFighting.Key.st_gore_handoffate];              
                }
            }
            else if (character.StateIsTaskEndHandsOfFate())
            {
                // Hands of Fate end state counts under the same Hands of Fate key as fire flame traps.
                ++m_statistics[StGoodFighting.Key.st_gore_handoffate];    
            }
        }

        GoreChain(target);

        SendGore();
    }

    private void SendGore()
    {
        // The gore totals combine session and profile counts, while the chain and multi-gore
        // values come only from this object's fields.
        m_gore.m_gore = GetCount(StGoodFighting.Key.st_gore_all);
        m_gore.m_goreHandOfFate = GetCount(StGoodFighting.Key.st_gore_handoffate);
        m_gore.m_maxGoreChain = m_chain;

        m_gore.m_multiGoreCount = m_multiGoreCount;

        m_listener.CallMethod(i => i.OnGore(m_gore));
    }

    private void GoreChain(Character target)
    {
        // A repeat gore on the same target leaves both the chain and m_lastGored unchanged.
        if (target.GetInstanceID() == m_lastGored)
            return; //chain not incremental
        // FindIndex returns -1 when an ID is absent. At the start, m_lastGored is 0 and not found,
        // so index is -1; if the target was the first kill, its index 0 equals -1 + 1 and the
        // chain goes from 0 to 1. With m_killed = [A, B, C], goring B and then C raises the chain
        // from 1 to 2.
        int index = m_killed.FindIndex(i => i == m_lastGored);
        int otherIndex = m_killed.FindIndex(i => i == target.GetInstanceID());
        if (otherIndex == index + 1)
            ++m_chain;
        else
        {
            m_chain = 1; //first kill
        }
        // The best chain is written to session statistics only when the current chain exceeds it.
        if (m_chain > m_statistics[StChain.Key.st_gore_chain])
            m_statistics[StChain.Key.st_gore_chain] = m_chain;

        m_lastGored = target.GetInstanceID();
    }


    private void Kill(Character target)
    {
        // Duplicate deaths are ignored, so the list order reflects each target's first recorded
        // death.
        if (m_killed.Contains(target.GetInstanceID()) == false)
            m_killed.Add(target.GetInstanceID());
    }

    public void OnAttackStarted(Character current, PunchType type)
    {
        m_multiGoreCount = 0;
    }

    public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        // The target is recorded only if its health reports dead when this punch event arrives.
        if (target.GetHealth().IsDead())
        {
            Kill(target);
        }
    }
}
