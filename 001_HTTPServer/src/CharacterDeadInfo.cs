/*
 * Records how a character died and works out who killed it: a direct attacker, a trap's initiator
 * or, for bleeding deaths, the latest recorded enemy still listed by CharacterManager, with player
 * wrappers over the per-character checks.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterDeadInfo
{
  public Character m_victim;
  public Punchable.PunchInfo m_punchInfo;
  public bool m_wasAlreadyDead;
  public Trap m_trap;
  public Character m_trapInitiator;

  /// <summary>
  /// Priority: m_punchInfo.m_enemy, then m_trapInitiator, then, only with bleeding power above
  /// zero, m_enemies scanned from the end; null when none applies.
  /// </summary>
  public Character GetKiller()
  {
    if ((bool) this.m_punchInfo.m_enemy)
      return this.m_punchInfo.m_enemy;
    if ((bool) this.m_trapInitiator)
      return this.m_trapInitiator;
    if (this.m_punchInfo.m_bleedingPower > 0.0)
    {
      List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
      for (int index = this.m_punchInfo.m_enemies.Count - 1; index >= 0; --index)
      {
        if (characters.Contains(this.m_punchInfo.m_enemies[index]))
          return this.m_punchInfo.m_enemies[index];
      }
    }
    return null;
  }

  public bool IsKiller(Character c)
  {
    if (this.m_trapInitiator == c)
      return true;
    if (this.m_punchInfo.IsAttacker(c))
      return true;
    return false;
  }

  public bool IsPlayerKillEnemy()
  {
    return this.IsCharKillEnemy(SingletonManual<CharacterManager>.Instance.GetPlayer());
  }

  public bool IsPlayerKillEnemyByTrap()
  {
    return this.IsCharKillEnemyByTrap(SingletonManual<CharacterManager>.Instance.GetPlayer());
  }

  public bool IsPlayerKillEnemyByWeapon()
  {
    return this.IsCharKillEnemyByWeapon(SingletonManual<CharacterManager>.Instance.GetPlayer());
  }

  /// <summary>
  /// A victim is never credited with its own death, even when IsKiller accepts it.
  /// </summary>
  public bool IsCharKillEnemy(Character c)
  {
    if (this.m_victim == c)
      return false;
    if (!this.IsKiller(c))
      return false;
    return true;
  }

  public bool IsCharKillEnemyByTrap(Character c)
  {
    if (this.m_trap == null)
      return false;
    if (!this.IsCharKillEnemy(c))
      return false;
    return true;
  }

  /// <summary>
  /// Only the direct attacker in m_punchInfo.m_enemy counts, so a trap initiator or bleeding source
  /// gives false.
  /// </summary>
  public bool IsCharKillEnemyByWeapon(Character c)
  {
    if (this.m_victim == c)
      return false;
    if (this.m_punchInfo.m_enemy != c)
      return false;
    return true;
  }
}
