/*
 * Grants a star when the player kills m_kill enemies within a sliding window of m_seconds.
 * m_killedTime keeps kill times in ascending order. Each player kill drops entries that have
 * fallen out of the window, appends Time.time, then compares the remaining count with m_kill.
 */
using System.Collections.Generic;
using UnityEngine;

public class KillNEnemiesInXSecondsCondition : StarCondition {

    [SerializeField]
    private int m_kill;
    [SerializeField]
    private int m_seconds;

    /// <summary>
    /// Kill timestamps in game seconds, oldest first.
    /// </summary>
    private List<float> m_killedTime = new List<float>();

    public override void Init() {
        SingletonManual<CharacterManager>.Instance.EventCharacterDeath += OnCharacterDeath;
    }

    public override void DeInit() {
        SingletonManual<CharacterManager>.Instance.EventCharacterDeath -= OnCharacterDeath;
    }

    public override void Tick() {}

    public override void DrawGUI() {}

    public void OnCharacterDeath(Character victim, CharacterDeadInfo deadInfo) {
        if (Check()) return;

        if (deadInfo.IsPlayerKillEnemy()) {
            int cut = 0;
            // Because the list is ascending, the scan stops at the first time still inside the
            // window. With m_seconds 5 and times 1, 3, 8 at time 9, it cuts 2.
            foreach (float tm in m_killedTime) {
                if (Time.time - tm > m_seconds) {
                    cut++;
                } else {
                    break;
                }
            }

            m_killedTime.RemoveRange(0, cut);
            m_killedTime.Add(Time.time);
            
            // The count rises by one per kill, so it reaches m_kill exactly rather than skipping
            // past it.
            if (m_killedTime.Count == m_kill) {
                m_achieved = true;
                SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
            }
        }
    }

    public override string Description {
        get { 
            string desription = GetLocalizadeDescription();

            return desription.Replace("{n}",m_kill.ToString()).Replace("{m}", m_seconds.ToString());
        }
    }

    public override string DescriptionEnd {
        get { 
            string desription = GetLocalizadeDescriptionEnd();

            // Progress is the number of kills in the window as of the last kill, not the current
            // time.
            return desription.Replace("{n}",m_killedTime.Count.ToString()+"/"+m_kill).Replace("{m}",m_seconds.ToString());
        }
    }
}
