/*
 * Grants a star when the player kills a lion that has not dealt immediate damage through a punch
 * event raised on the player. Damaging lions are collected in m_lionsAttacks. The death handler
 * drops such a lion from the set instead of counting its death, and any other lion the player
 * kills achieves the goal.
 */
using System.Collections.Generic;
using UnityEngine;

public class KillLionWithNoDamageCondition : StarCondition {

    /// <summary>
    /// Lions that landed a hit with positive immediate damage; entries leave on the lion's death or
    /// in DeInit.
    /// </summary>
    private HashSet<Character> m_lionsAttacks = new HashSet<Character>();

    public override void  Init () {
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        player.EventCharacterPunched += OnCharacterPunched;

        SingletonManual<CharacterManager>.Instance.EventCharacterDeath += OnCharacterDeath;
    }

    public override void DeInit() {
        m_lionsAttacks.Clear();

        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        player.EventCharacterPunched -= OnCharacterPunched;


        SingletonManual<CharacterManager>.Instance.EventCharacterDeath -= OnCharacterDeath;
    }
    
    public override void Tick() {}

    public override string Description {
        get { 
            return GetLocalizadeDescription();
        }
    }

    public override string DescriptionEnd {
        get {
            return GetLocalizadeDescriptionEnd();
        }
    }
    
        
    public override void DrawGUI() {}

    public void OnCharacterPunched(Character target, Character attacker, Punchable.PunchInfo sendPunchInfo) {
        
        if (Check()) return;

        // Zero-damage punches leave the lion eligible.
        if (attacker.IsLion() && sendPunchInfo.GetSummaryImmediateDamage() > 0) {
            m_lionsAttacks.Add(attacker);
        }
    }

    public void OnCharacterDeath(Character target, CharacterDeadInfo deadInfo) {

        // Runs before Check(), so damaging lions are still removed after the goal is achieved and
        // dead characters don't stay in the set.
        if (m_lionsAttacks.Contains(target)) {
            m_lionsAttacks.Remove(target);
            return;
        }
        
        if (Check()) return;

        if (!target.IsLion()) return;
        if (!deadInfo.IsPlayerKillEnemy()) return;

        m_achieved = true;
        SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
    }

}
