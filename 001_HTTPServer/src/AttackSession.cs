/*
 * Turns the player's combat events into counters in the session's statistics table and forwards
 * selected milestones to the attack listeners. Init hooks private handlers onto events of the
 * player character fetched from the CharacterManager. DeInit unhooks them from the player fetched
 * again, so both calls must see the same player. Each handler routes to small helpers that bump
 * one or more keys. OnCharacterPunch is the busiest path, chaining damage, combo, foothold,
 * super-only kill, kill-streak and gore bookkeeping for a single hit. The punched-target lists,
 * the foothold ID set, the streak counter and the super-combo timestamp persist across events for
 * the whole session.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackSession : BaseSession
{
    /// <summary>
    /// Time.time of the last super-combo award; it starts at 0, so no super combo can be awarded
    /// during the first 2 seconds of game time.
    /// </summary>
    private float m_lastSuperComboTime;
    /// <summary>
    /// Receives the hit, special-hit, max-combo, combo, dodge and foothold notifications raised by
    /// the helpers below.
    /// </summary>
    private ListenersContainer<IAttackSessionListener> m_listener;
    /// <summary>
    /// Scales immediate damage to blood points: 1 blood per 100 damage before truncation.
    /// </summary>
    private float m_bloodLostCoef = 0.01f;

    /// <summary>
    /// Cooldown in seconds shared by all three super-combo tiers in Combo.
    /// </summary>
    private float m_minTimeBetwenSuperCombo = 2.0f;

    /// <summary>
    /// Every target the player has punched in this session; it is never cleared, so a target's
    /// first punch is detected only once.
    /// </summary>
    private List<Character> m_punched;
    /// <summary>
    /// Targets whose first punch was super and who have taken no non-super punch since; a dead
    /// target still in here counts as a kill made only with super punches.
    /// </summary>
    private List<Character> m_superPunched;
    /// <summary>
    /// Instance IDs of enemies already counted as hit inside a foothold trap, so each enemy counts
    /// once.
    /// </summary>
    private HashSet<int> m_hittedEnemyInFoothold = new HashSet<int>();
    /// <summary>
    /// Kills since the player's last death; only its peak is stored, under sc_kills_in_a_row.
    /// </summary>
    private int m_killInRow;

    public AttackSession( ListenersContainer<IAttackSessionListener> listener )
    {
        m_listener = listener;
    }

    override public void Init()
    {
        // The lists are created here, so none of the handlers may run before Init.
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        player.EventCharacterPunch += OnCharacterPunch;
        player.EventCharacterPunched += OnCharacterPunched;
        player.EventDeadCharacterPunch += OnDeadCharacterPunche;
        player.EventCharacterDead += OnCharacterDead;
        player.EventBlocked += OnBlocked;
        player.EventCharacterStun += OnCharacterStun;
        player.EventCharacterStuned += OnCharacterStuned;
        player.EventGore += OnGore;
        player.EventSuccessfulPlayerDodge += OnSuccessfulPlayerDodge;
        m_punched = new List<Character>();
        m_superPunched = new List<Character>();
    }

    override public void DeInit()
    {
        // This must return the same player that Init subscribed to, or the handlers stay attached
        // to the earlier one.
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        player.EventCharacterPunch -= OnCharacterPunch;
        player.EventCharacterPunched -= OnCharacterPunched;
        player.EventDeadCharacterPunch -= OnDeadCharacterPunche;
        player.EventCharacterDead -= OnCharacterDead;
        player.EventBlocked -= OnBlocked;
        player.EventCharacterStun -= OnCharacterStun;
        player.EventCharacterStuned -= OnCharacterStuned;
        player.EventGore -= OnGore;
        player.EventSuccessfulPlayerDodge -= OnSuccessfulPlayerDodge;
    }

    /// <summary>
    /// Adds the punch's damage to the overall total and to the bucket for the weapon that dealt it;
    /// weapon types not listed add only to the total. It then converts the hit into blood and
    /// reports the running blood count together with the damage.
    /// </summary>
    private void Damage(Punchable.PunchInfo punchInfo)
    {
        Weapon.Type weaponType = punchInfo.m_weapon.GetWeaponType();
        // Damage is truncated to whole points, so 12.9 becomes 12.
        int damageDone = (int)punchInfo.m_damageDone;
        m_statistics[StGoodFighting.Key.st_dmg_all] = m_statistics[StGoodFighting.Key.st_dmg_all] + damageDone;

        switch (weaponType)
        {
            case Weapon.Type.Sword:
                m_statistics[StGoodFighting.Key.st_dmg_sword] = m_statistics[StGoodFighting.Key.st_dmg_sword] + damageDone; 
                break ;
            case Weapon.Type.Mace:
                m_statistics[StGoodFighting.Key.st_dmg_mace] = m_statistics[StGoodFighting.Key.st_dmg_mace] + damageDone; 
                break ;
            case Weapon.Type.Spear:
                m_statistics[StGoodFighting.Key.st_dmg_spear] = m_statistics[StGoodFighting.Key.st_dmg_spear] + damageDone; 
                break ;
            case Weapon.Type.Shield:
                m_statistics[StGoodFighting.Key.st_dmg_shield] = m_statistics[StGoodFighting.Key.st_dmg_shield] + damageDone;
                break;
            case Weapon.Type.Handfight:
                m_statistics[StGoodFighting.Key.st_dmg_hand] = m_statistics[StGoodFighting.Key.st_dmg_hand] + damageDone; 
                break ;
        }

        // Blood is 1% of the summed immediate damage, truncated, with a floor of 1. For example,
        // 250 damage gives 2, while 80 damage gives 0 and is raised to 1.
        int lostBlood = (int)(punchInfo.GetSummaryImmediateDamage() * m_bloodLostCoef);
        if ( lostBlood == 0 )
            lostBlood = 1;

        m_statistics[StGoodFighting.Key.st_lost_blood_enemy] = m_statistics[StGoodFighting.Key.st_lost_blood_enemy] + lostBlood;

        // GetCount runs inside the lambda, after the increment above, so listeners see the updated
        // blood count.
        m_listener.CallMethod(listener => listener.OnHit(GetCount(StGoodFighting.Key.st_lost_blood_enemy), damageDone));
    }

    /// <summary>
    /// Records damage the player receives, truncated to whole points, under the bad-fighting
    /// totals.
    /// </summary>
    private void Damaged(Punchable.PunchInfo punchInfo)
    {
        int damageDone = (int)punchInfo.m_damageDone;
        m_statistics[StBadFighting.Key.st_received_damage] = m_statistics[StBadFighting.Key.st_received_damage] + damageDone;
    }

    /// <summary>
    /// Counts a stun the player lands once in the total and once in the bucket for the target's
    /// character type. MP_Standard and AI_Standard share one bucket, and the four boss types share
    /// another.
    /// </summary>
    private void Stun(Character target)
    {
        m_statistics[StGoodFighting.Key.st_stun_total] = m_statistics[StGoodFighting.Key.st_stun_total] + 1;
        switch (target.GetCharacterType())
        {
            case Character.Type.MP_Standard:
            case Character.Type.AI_Standard:
                m_statistics[StGoodFighting.Key.st_stun_standart] = m_statistics[StGoodFighting.Key.st_stun_standart] + 1;
                break;
            case Character.Type.AI_Thin:
                m_statistics[StGoodFighting.Key.st_stun_thin] = m_statistics[StGoodFighting.Key.st_stun_thin] + 1;
                break;
            case Character.Type.AI_Fat:
                m_statistics[StGoodFighting.Key.st_stun_fat] = m_statistics[StGoodFighting.Key.st_stun_fat] + 1;
                break;
            case Character.Type.AI_Giant:
                m_statistics[StGoodFighting.Key.st_stun_giant] = m_statistics[StGoodFighting.Key.st_stun_giant] + 1;
                break;
            case Character.Type.AI_Boss_Druid:
            case Character.Type.AI_Boss_Kolhid:
            case Character.Type.AI_Boss_Berserker:
            case Character.Type.AI_Boss_Spiculus:
                m_statistics[StGoodFighting.Key.st_stun_boss] = m_statistics[StGoodFighting.Key.st_stun_boss] + 1;
                break;
            default:
                // Any other character type reaching here is treated as a logic error.
                Assert.Throw("logic error!", null);
                break;
        }
    }

    /// <summary>
    /// Records the player being hit by a special. A stun adds one stun and 5 to 9 stars, because
    /// Unity's integer Random.Range excludes its upper bound. Any other special adds one unit of
    /// flight distance. Listeners get both running totals either way.
    /// </summary>
    private void HitedWithSpecial(bool stunned)
    {
        if (stunned)
        {
            m_statistics[StBadFighting.Key.st_stun_normal] = m_statistics[StBadFighting.Key.st_stun_normal] + 1;
            m_statistics[StBadFighting.Key.st_stun_stars] = m_statistics[StBadFighting.Key.st_stun_stars] + Random.Range(5, 10);
        }
        else
        {
            m_statistics[StBadFighting.Key.st_flight_distance] = m_statistics[StBadFighting.Key.st_flight_distance] + 1;
        }

        m_listener.CallMethod(listener => listener.OnSpecialHited(GetCount(StBadFighting.Key.st_flight_distance), GetCount(StBadFighting.Key.st_stun_stars)));
    }

    /// <summary>
    /// Tracks the best combo length and awards super-combo tiers at counters of 4, 6 and 9, each
    /// only when the last action is one of that tier's action types.
    /// </summary>
    private void Combo(Character player, Character target)
    {
        CharacterComboController playerComboController = player.GetComboController();

        // Max combo in a row
        if (playerComboController.GetComboCounter() > m_statistics[StChain.Key.st_max_combo_chain])
        {
            // The check compares against this session's own record, so listeners hear every new
            // best within the session's statistics.
            m_statistics[StChain.Key.st_max_combo_chain] = playerComboController.GetComboCounter();
            m_listener.CallMethod(listener => listener.OnMaxCombo(playerComboController.GetComboCounter()));
        }

        if (playerComboController.GetComboCounter() >= 4)
        {
            if (playerComboController.GetLastActionType() == CharacterComboControllerDesc.ActionType.Combo || playerComboController.GetLastActionType() == CharacterComboControllerDesc.ActionType.ComboFin)
            {
                // All tiers share one timestamp, so any award blocks every tier for 2 seconds. An
                // award at t=10 blocks until t>12: a hit at 11.5 earns nothing, while one at 12.1
                // does. Because the timestamp is set before the later checks, at most one tier
                // fires per call.
                if (Time.time > m_lastSuperComboTime + m_minTimeBetwenSuperCombo)
                {
                    m_statistics[StChain.Key.st_max_master_combo4_chain] = m_statistics[StChain.Key.st_max_master_combo4_chain] + 1;
                    m_lastSuperComboTime = Time.time;
                    m_listener.CallMethod(listener => listener.OnCombo(4));
                }
            }
        }

        if (playerComboController.GetComboCounter() >= 6)
        {
            if (playerComboController.GetLastActionType() == CharacterComboControllerDesc.ActionType.Master || playerComboController.GetLastActionType() == CharacterComboControllerDesc.ActionType.MasterFin)
            {
                if (Time.time > m_lastSuperComboTime + m_minTimeBetwenSuperCombo)
                {
                    m_statistics[StChain.Key.st_max_master_combo6_chain] = m_statistics[StChain.Key.st_max_master_combo6_chain] + 1;
                    m_lastSuperComboTime = Time.time;
                    m_listener.CallMethod(listener => listener.OnCombo(6));
                }
            }
        }

        if (playerComboController.GetComboCounter() >= 9)
        {
            if (playerComboController.GetLastActionType() == CharacterComboControllerDesc.ActionType.GrandMaster || playerComboController.GetLastActionType() == CharacterComboControllerDesc.ActionType.GrandMasterFin)
            {
                if (Time.time > m_lastSuperComboTime + m_minTimeBetwenSuperCombo)
                {
                    m_statistics[StChain.Key.st_max_grand_master_combo_chain] = m_statistics[StChain.Key.st_max_grand_master_combo_chain] + 1;

                    m_lastSuperComboTime = Time.time;
                    m_listener.CallMethod(listener => listener.OnCombo(9));
                }
            }
        }
    }

    /// <summary>
    /// Counts super punches; OnCharacterPunch calls it when the punch info reports IsSuper.
    /// </summary>
    private void Super()
    {
        m_statistics[StGoodFighting.Key.st_super_punch] = m_statistics[StGoodFighting.Key.st_super_punch] + 1;
    }

    private void Special()
    {
        m_statistics[StGoodFighting.Key.st_unique_punch] = m_statistics[StGoodFighting.Key.st_unique_punch] + 1;
    }

    /// <summary>
    /// Counts every successful dodge by the player. Only dodges of a lion's attack also add to the
    /// lion counter and notify listeners.
    /// </summary>
    private void Dodge(Character attaker)
    {
        m_statistics[StGoodFighting.Key.st_evasion] = m_statistics[StGoodFighting.Key.st_evasion] + 1;

        if (attaker.IsLion())
        {
            m_statistics[StGoodFighting.Key.st_evasion_lion] = m_statistics[StGoodFighting.Key.st_evasion_lion] + 1;
            m_listener.CallMethod(listener => listener.OnSuccessfulDodge(GetCount(StGoodFighting.Key.st_evasion_lion)));
        }
    }

    /// <summary>
    /// Counts a hit on a human enemy caught in a foothold trap, at most once per enemy instance for
    /// the session.
    /// </summary>
    private void DamageInFoothold(Character target)
    {
        if (target.IsHuman())
        {
            // IsHuman is checked first, so this cast is expected to yield a CharacterHuman.
            CharacterHuman charHuman = target as CharacterHuman;
            if (charHuman.StateIsTrap() && charHuman.GetLastTrap().GetTrapType() == Trap.Type.Foothold)
            {
                // HashSet.Add returns false for an ID already present, which skips repeat hits on
                // the same trapped enemy.
                if (m_hittedEnemyInFoothold.Add(target.GetInstanceID()))
                {
                    m_statistics[StTraps.Key.st_hit_int_foothold] = m_statistics[StTraps.Key.st_hit_int_foothold] + 1;
                    m_listener.CallMethod(listener => listener.OnHitInFoothold(GetCount(StTraps.Key.st_hit_int_foothold)));
                }
            }
        }
    }

    //Public method
    public void OnBlocked(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        // Counts each block event as a shield block, whatever the punch info holds.
        m_statistics[StGoodFighting.Key.st_shield_block] = m_statistics[StGoodFighting.Key.st_shield_block] + 1;
    }

    /// <summary>
    /// A punch on an already dead body still feeds combo tracking and gore counters, but adds no
    /// damage, kill or streak statistics.
    /// </summary>
    public void OnDeadCharacterPunche(Character current, Character target, Punchable.PunchInfo punchInfo)
    {
        Combo(current, target);
        CheckGoredParts(target, punchInfo);
    }

    /// <summary>
    /// Main path for each punch the player lands. The first-punch tracking must run before the
    /// super-only kill check, so that a target killed by its very first punch, if that punch is
    /// super, still counts.
    /// </summary>
    public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        Damage(sendPunchInfo);
        Combo(current, target);

        if (sendPunchInfo.IsSuper())
            Super();

        if (sendPunchInfo.IsSpecial())
            Special();

        DamageInFoothold(target);

        // Only a target's first punch decides whether it enters the super-only list, so later
        // super punches cannot add it back.
        if (m_punched.Contains(target) == false)
        {
            m_punched.Add(target);

            if (sendPunchInfo.IsSuper())
                m_superPunched.Add(target);
        }

        // A single non-super punch disqualifies the target for good, because it already sits in
        // m_punched.
        if (sendPunchInfo.IsSuper() == false && m_superPunched.Contains(target))
            m_superPunched.Remove(target);

        // Super, super, then a lethal super counts. Super, normal, then a lethal super does not,
        // and neither does any sequence that starts with a normal punch.
        if (target.GetHealth().IsDead() && m_superPunched.Contains(target))
            m_statistics[StGoodFighting.Key.st_kill_with_only_super] = m_statistics[StGoodFighting.Key.st_kill_with_only_super] + 1;

        // Every punch that leaves the target dead adds to the streak, and the stored value only
        // ever rises to a new peak.
        if ( target.GetHealth().IsDead() )
        {
            ++m_killInRow;

            if( m_killInRow > m_statistics[ StRealTime.Key.sc_kills_in_a_row ] )
            {
                m_statistics[ StRealTime.Key.sc_kills_in_a_row ] = m_killInRow;
            }
        }

        CheckGoredParts( target, sendPunchInfo );
    }

    /// <summary>
    /// Counts weapon hits by the body parts the punch cut off or hid; a punch without a weapon is
    /// ignored.
    /// </summary>
    private void CheckGoredParts( Character punchedChar, Punchable.PunchInfo sendPunchInfo )
    {
        if( sendPunchInfo.m_weapon == null )
        {
            return;
        }

        // The cut-off and hidden part masks are OR-ed into one byte-sized flag set, so a part that
        // is either cut off or hidden counts once.
        CharacterPart killedParts = ( CharacterPart )( byte )( ( int )sendPunchInfo.m_partCutoff | ( int )sendPunchInfo.m_partHide );

        if( sendPunchInfo.m_weapon.IsSword() )
        {
            if( ( ( byte )killedParts & ( byte )CharacterPart.Head ) != 0 )
            {
                m_statistics[ StRealTime.Key.st_sword_hits_to_head ] = m_statistics[ StRealTime.Key.st_sword_hits_to_head ] + 1;
            }
            if( ( ( byte )killedParts & ( byte )CharacterPart.Body ) != 0 )
            {
                m_statistics[ StRealTime.Key.st_sword_hits_to_body ] = m_statistics[ StRealTime.Key.st_sword_hits_to_body ] + 1;
            }
        }

        if( sendPunchInfo.m_weapon.IsMace() )
        {
            if( ( ( byte )killedParts & ( byte )CharacterPart.LeftHand ) != 0 )
            {
                m_statistics[ StRealTime.Key.st_mace_hits_to_body ] = m_statistics[ StRealTime.Key.st_mace_hits_to_body ] + 1;
            }
        }

        if( sendPunchInfo.m_weapon.IsSpear() )
        {
            if( ( ( byte )killedParts & ( byte )CharacterPart.LeftLeg ) != 0 )
            {
                m_statistics[ StRealTime.Key.st_spear_hits_to_body ] = m_statistics[ StRealTime.Key.st_spear_hits_to_body ] + 1;
            }
            // Each leg is tested separately, so one spear hit that takes both legs adds 2.
            if( ( ( byte )killedParts & ( byte )CharacterPart.RightLeg ) != 0 )
            {
                m_statistics[ StRealTime.Key.st_spear_hits_to_body ] = m_statistics[ StRealTime.Key.st_spear_hits_to_body ] + 1;
            }
        }
    }

    /// <summary>
    /// Resets the streak when the player's own death event fires.
    /// </summary>
    public void OnCharacterDead(Character current, CharacterDeadInfo deadInfo)
    {
        m_killInRow = 0;
    }

    /// <summary>
    /// Handles hits the player receives: all damage is counted, and an unblocked special also
    /// records flight distance through HitedWithSpecial.
    /// </summary>
    public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
    {
        Damaged(sendPunchInfo);

        if (sendPunchInfo.IsSpecial() && sendPunchInfo.m_beBlocked == false)
            HitedWithSpecial(false);
    }

    public void OnSuccessfulPlayerDodge(Character current, Character target)
    {
        Dodge(current);
    }

    /// <summary>
    /// The player stunned someone; this is counted under good fighting, by target type.
    /// </summary>
    public void OnCharacterStun(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        Stun(target);
    }

    /// <summary>
    /// The player was stunned; this is counted under bad fighting, with stars.
    /// </summary>
    public void OnCharacterStuned(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        HitedWithSpecial(true);
    }

    /// <summary>
    /// Adds blood for a gore event with the same 1% rule and floor of 1 as Damage, but without
    /// notifying listeners.
    /// </summary>
    public void OnGore(Character current, Character target, Punchable.PunchInfo punchInfo)
    {
        int addedBlood = (int)(punchInfo.GetSummaryImmediateDamage() * m_bloodLostCoef);
        if (addedBlood == 0)
            addedBlood = 1;

        m_statistics[StGoodFighting.Key.st_lost_blood_enemy] = m_statistics[StGoodFighting.Key.st_lost_blood_enemy] + addedBlood;
    }
}
