/*
 * Base component for anything that deals or receives hits. The send PunchInfo is filled field by
 * field through setters before an attack. TakeHit fills the receive PunchInfo, refusing some
 * overrides of an earlier valid hit; in real-time multiplayer it raises EventMPTakeHit instead,
 * unless forced. Subclasses react through OnTakeHit and OnDoAttack. It also keeps a counted
 * hit-immunity flag, name-to-enum lookups and a per-object character list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class Punchable : MonoBehaviour
{
    /// <summary>
    /// Describes one hit. Clear restores the same values as the field initializers. CopyFrom copies
    /// the enemies list contents, so two infos never share one list.
    /// </summary>
    public class PunchInfo
    {
        public float m_damageDone = 0f;
        public float m_stunningPower = 0f;
        public float m_stunningTime = 0f;
        public float m_penetrationPower = 0f;
        public float m_bleedingPower = 0f;
        public float m_trapTime = -1f;

        /// <summary>
        /// Numder serves as "no type"; none of the Is* checks match it.
        /// </summary>
        public PunchType m_type = PunchType.Numder;

        public bool m_valid = false;

        public Character m_enemy = null;

        public List<Character> m_enemies = new List<Character>();

        public Weapon m_weapon = null;
        public int m_weaponEffectId = -1;

        public Trap m_trap = null;
        public bool m_beBlocked = false;

        // gore
        public CharacterPart m_partHide = CharacterPart.None;
        public CharacterPart m_partCutoff = CharacterPart.None;
        public CharacterPart m_partPrecut = CharacterPart.None;

        public bool m_needPlayAnimation = true;

        public bool IsBleeding()
        {
            return m_type == PunchType.Bleeding;
        }

        public bool IsRegular()
        {
            return m_type == PunchType.FightHandL || m_type == PunchType.FightHandR
                || m_type == PunchType.FightLegL || m_type == PunchType.FightLegR 
                || m_type == PunchType.FightBoardL || m_type == PunchType.FightBoardR;
        }
        
        public bool IsTrap()
        {
            return m_type == PunchType.Trap || m_type == PunchType.TrapDead 
                || m_type == PunchType.TrapWeak || m_type == PunchType.TrapWeakDead 
                || m_type == PunchType.TrapMyrm || m_type == PunchType.TrapMyrmDead;
        }

        /// <summary>
        /// TrapMyrmDead also satisfies IsTrap.
        /// </summary>
        public bool IsTrapWithOutReaction()
        {
            return m_type == PunchType.TrapMyrmDead;
        }
        
        public bool IsFinal()
        {
            return m_type == PunchType.FightFinal;
        }
        
        public bool IsSpecial()
        {
            return m_type == PunchType.Special 
                || m_type == PunchType.SpecialThin
                || m_type == PunchType.SpecialFat;
        }
        
        public bool IsSuper()
        {
            return m_type == PunchType.Super
                || m_type == PunchType.SuperThin
                || m_type == PunchType.SuperFat;
        }
        
        /// <summary>
        /// Covers hands and legs only; FightBoardL is not treated as left.
        /// </summary>
        public bool IsLeft()
        {
            return m_type == PunchType.FightHandL || m_type == PunchType.FightLegL; 
        }

        public bool IsWeaponBreak()
        {
            return m_type == PunchType.FightWeaponHit;
        }
        
        public bool IsPreMasterHit()
        {
            return       m_type == PunchType.SingleFightMasterPreHit
                    || m_type == PunchType.SingleFightMasterPreHitThin
                    || m_type == PunchType.SingleFightMasterPreHitFat
                    || m_type == PunchType.SingleFightMasterPreHitRed
                    || m_type == PunchType.SingleFightMasterPreHitThinRed
                    || m_type == PunchType.SingleFightMasterPreHitFatRed
                    || m_type == PunchType.SingleFightMasterPreHitBoss;
        }
        
        public bool IsFinMasterHit()
        {
            return       m_type == PunchType.SingleFightMasterFinHit    
                    || m_type == PunchType.SingleFightMasterFinHitThin
                    || m_type == PunchType.SingleFightMasterFinHitFat
                    || m_type == PunchType.SingleFightMasterFinHitRed
                    || m_type == PunchType.SingleFightMasterFinHitThinRed
                    || m_type == PunchType.SingleFightMasterFinHitFatRed
                    || m_type == PunchType.SingleFightMasterFinHitBoss;
        }
        
        public bool IsMasterHit()
        {
            return IsPreMasterHit() || IsFinMasterHit();
        }

        public bool IsSuicide()
        {
            return m_type == PunchType.Suicide;
        }
        
        public bool IsAttacker(Character c)
        {
            // The single enemy is checked before the enemies list.
            if (m_enemy == c)
                return true;

            if (m_enemies.Contains(c))
                return true;

            return false;
        }

        public void Clear()
        {
            m_damageDone = 0f;
            m_stunningPower = 0f;
            m_stunningTime = 0f;
            m_penetrationPower = 0f;
            m_bleedingPower = 0f;
            m_trapTime = -1f;

            m_type = PunchType.Numder;

            m_valid = false;

            m_enemy = null;
            m_enemies.Clear();
            m_weapon = null;
            m_weaponEffectId = -1;

            m_trap = null;
            m_beBlocked = false;

            m_partHide   = CharacterPart.None;
            m_partCutoff = CharacterPart.None;
            m_partPrecut = CharacterPart.None;

            m_needPlayAnimation = true;
        }

        public void CopyFrom(PunchInfo info)
        {
            m_damageDone        = info.m_damageDone;
            m_stunningPower     = info.m_stunningPower;
            m_stunningTime      = info.m_stunningTime;
            m_penetrationPower  = info.m_penetrationPower;
            m_bleedingPower     = info.m_bleedingPower;
            m_trapTime          = info.m_trapTime;
           
            m_type  = info.m_type;
            m_valid = info.m_valid;

            m_enemy = info.m_enemy;
            m_enemies.Clear();
            m_enemies.AddRange(info.m_enemies);
            m_weapon = info.m_weapon;
            m_weaponEffectId = info.m_weaponEffectId;

            m_trap = info.m_trap;
            m_beBlocked = info.m_beBlocked;

            m_partHide   = info.m_partHide;
            m_partCutoff = info.m_partCutoff;
            m_partPrecut = info.m_partPrecut;

            m_needPlayAnimation = info.m_needPlayAnimation;
        }

        public float GetSummaryImmediateDamage()
        {
            // Bleeding power is left out: 10 damage + 5 penetration + 2 stunning gives 17.
            return m_damageDone + m_penetrationPower + m_stunningPower;
        }
        public CharacterPart GetSummaryGore()
        {
            // The parts are OR-combined through byte casts, so only the low 8 bits of each value
            // are kept.
            return (CharacterPart)((byte)(m_partHide | m_partCutoff) | (byte)m_partPrecut);
        }
    }

    /// <summary>
    /// A counter, so enables nest: two true calls and one false call still leave the object immune,
    /// and it needs matching false calls to clear.
    /// </summary>
    private int m_hitImmuneCount = 0;

    public bool IsHitImmune()
    {
        return m_hitImmuneCount > 0;
    }
    public void SetHitImmune(bool enabled)
    {
        if (enabled)
            m_hitImmuneCount++;
        else
            m_hitImmuneCount--;
    }

    protected PunchInfo m_sendPunchInfo = new PunchInfo();
    protected PunchInfo m_receivePunchInfo = new PunchInfo();

    public event Action<Punchable, PunchInfo> EventMPTakeHit;
    /// <summary>
    /// mpForce skips every guard and always copies the hit and calls OnTakeHit.
    /// </summary>
    public void TakeHit(PunchInfo info, bool mpForce = false)
    {
        if(!mpForce)
        {
            if(m_receivePunchInfo.m_valid)
            {
                if(m_receivePunchInfo.m_enemy)
                {
                    // && binds tighter than ||, so a stored lion hit blocks any new hit. A stored
                    // multiplayer-player hit blocks only when the new hitter exists and is neither
                    // a lion nor a multiplayer player.
                    if(m_receivePunchInfo.m_enemy.IsLion() || m_receivePunchInfo.m_enemy.IsMPPlayer() && info.m_enemy && !info.m_enemy.IsLion() && !info.m_enemy.IsMPPlayer())
                    {
                        //! if already hit / killed by lion, or by mp player and now by someone else, keep the previous hit
                        return;
                    }
                }
                
                if(m_receivePunchInfo.m_type == PunchType.FightFinal)
                {
                    //! if already hit by final blow, unable to change
                    return;
                }
            }

            // In real-time multiplayer the hit is only reported through the event; the local
            // receive info and OnTakeHit are untouched in this branch.
            if(SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            {
                EventMPTakeHit.SafeInvoke(this, info);
            
                return;
            }
        }

        // Copies values rather than keeping the sender's object, so later changes to the sender's
        // send info do not alter the received hit.
        m_receivePunchInfo.CopyFrom(info);
        OnTakeHit();
    }

    public void DoAttack()
    {
        OnDoAttack();
    }

    protected virtual void OnDoAttack()
    {}

    protected virtual void OnTakeHit()
    {}

    /// <summary>
    /// The setters change the one send info in place; fields not set keep their previous values
    /// until Clear.
    /// </summary>
    public void SetSendPunchPower(float value)
    {
        m_sendPunchInfo.m_damageDone = value;
    }
    public void SetSendPunchStunningPower(float value)
    {
        m_sendPunchInfo.m_stunningPower = value;
    }
    public void SetSendPunchStunningTime(float value)
    {
        m_sendPunchInfo.m_stunningTime = value;
    }
    public void SetSendPunchPenetrationPower(float value)
    {
        m_sendPunchInfo.m_penetrationPower = value;
    }
    public void SetSendPunchBleedingPower(float value)
    {
        m_sendPunchInfo.m_bleedingPower = value;
    }
    public void SetSendPunchType(PunchType type)
    {
        m_sendPunchInfo.m_type = type;
    }
    public void SetSendPunchPartsHide(CharacterPart value)
    {
        m_sendPunchInfo.m_partHide = value;
    }
    public void SetSendPunchPartsCutoff(CharacterPart value)
    {
        m_sendPunchInfo.m_partCutoff = value;
    }
    public void SetSendPunchPartsPrecut(CharacterPart value)
    {
        m_sendPunchInfo.m_partPrecut = value;
    }
    public void SetSendPunchEnemy(Character value)
    {
        m_sendPunchInfo.m_enemy = value;
    }
    public void SetSendPunchWeapon(Weapon weapon)
    {
        m_sendPunchInfo.m_weapon = weapon;
    }
    public void SetSendPunchWeaponEffectId(int weaponEffectId)
    {
        m_sendPunchInfo.m_weaponEffectId = weaponEffectId;
    }
    public void SetSendPunchTrap(Trap trap)
    {
        m_sendPunchInfo.m_trap = trap;
    }
    public void SetSendPunchBeBlocked(bool value)
    {
        m_sendPunchInfo.m_beBlocked = value;
    }


    public PunchInfo GetReceivePunch()
    {
        return m_receivePunchInfo;
    }
    public PunchInfo GetSendPunch()
    {
        return m_sendPunchInfo;
    }

    public void SetSendPunchValid(bool val)
    {
        m_sendPunchInfo.m_valid = val;
    }
    public void SetSendPunchNeedPlayAnimation(bool val)
    {
        m_sendPunchInfo.m_needPlayAnimation = val;
    }
    public void SetReceivePunchValid(bool val)
    {
        m_receivePunchInfo.m_valid = val;
    }

    public static CharacterPart GetPartTypeByName(string name)
    {
        // Case-sensitive linear match against enum names; an unknown name asserts and returns
        // None.
        for (CharacterPart part = CharacterPart.None; part < CharacterPart.Number; part++)
        {
            if (name == part.ToString())
                return part;
        }

        Assert.Throw(string.Format("Unknown part type '{0}'", name));

        return CharacterPart.None;
    }
    public static PunchType GetPunchTypeByName(string name)
    {
        // Only members from FightHandR up to, but not including, Numder are compared; an unknown
        // name returns Numder.
        for (PunchType type = PunchType.FightHandR; type < PunchType.Numder; type++)
        {
            if (name == type.ToString())
                return type;
        }

        Assert.Throw(string.Format("Unknown punch type '{0}'", name));

        return PunchType.Numder;
    }

    /// <summary>
    /// Duplicates are allowed, and Remove drops one occurrence, so a character added twice needs
    /// two removals.
    /// </summary>
    private List<Character> m_friendlyList = new List<Character>();  // actually is black list, but already declared this way

    public void AddToFriendlyList(Character c)
    {
        m_friendlyList.Add(c);
    }
    public void RemoveFromFriendlyList(Character c)
    {
        m_friendlyList.Remove(c);
    }
    public bool InFriendlyList(Character c)
    {
        return m_friendlyList.Contains(c);
    }
}
