/*
 * Turns the player's kills into session statistics and tells kill and boss listeners after each
 * one. Init loads the profile's weapon name lists and subscribes to the player's punch, crowd,
 * trap and weapon-drop events, to the character manager's death event, and to each other character
 * as it registers. DeInit removes the same subscriptions. Punch handlers record which characters
 * dealt damage, and the drop and award callbacks collect weapons. OnCharacterDeath passes the
 * player's kills to Kill, which reads this gathered state, raises counters and ends with
 * SendKillMessage.
 */
using System;
using System.Collections.Generic;

public class KillSession : BaseSession, ICrowdListener, ICharacterTrapListener, IWeaponDropListener
{
	private KillDesc								m_desc;
	private ListenersContainer<IKillSessionListener> m_listener;
	/// <summary>
	/// Weapon names already credited with a kill. Because the list is loaded from the profile in
	/// Init, only names new to the profile raise st_kill_with_different_weapon.
	/// </summary>
	private List<string>							m_killWithDifferentWeapon;
	private List<string>							m_allWeapons;
	/// <summary>
	/// Weapons dropped as awards, collected by OnAwardDropped. Kill matches them by reference to
	/// count crowd-weapon kills.
	/// </summary>
	private List<Weapon>							m_awardWeapons = new List<Weapon>();
	/// <summary>
	/// Weapons dropped by characters on death or on a trap. Kill matches them by reference to count
	/// kills with an enemy weapon.
	/// </summary>
	private List<Weapon>							m_dropWeapons = new List<Weapon>();
	/// <summary>
	/// Instance IDs of characters seen dealing immediate damage. A killed target whose ID is in
	/// this set does not count as a no-damage kill.
	/// </summary>
	private HashSet<int>							m_enemiesNotWithoutDamage = new HashSet<int>();
	private DateTime								m_lastKillTime;
	/// <summary>
	/// Game times of kills in single mode, in the order they happened. KillInTime scans this list
	/// for fast kill streaks.
	/// </summary>
	private List<float>								m_killedTime = new List<float>();
	private ListenersContainer<IKillBossSessionListener>		m_killBossListeners;
	private CharacterHuman							m_character;

	public KillSession(ListenersContainer<IKillSessionListener> listener, ListenersContainer<IKillBossSessionListener> bossListener)
	{
		m_listener		= listener;
		m_killBossListeners = bossListener;
	}

	public override void		Init()
	{
		// Both name lists must be loaded before any death event reaches Kill, because Kill reads
		// them.
		m_killWithDifferentWeapon = SingletonGameObject<Profile>.Instance.GetNamesDifferentWeaponsKilled();
		m_allWeapons = SingletonGameObject<Profile>.Instance.GetNamesAllWeapons();
		{
			m_character = SingletonManual<CharacterManager>.Instance.GetPlayer();
			m_character.EventCharacterPunched += OnCharacterPunched;
			m_character.GetCrowdListeners().AddListener(this);
			m_character.GetTrapListeners().AddListener(this);

			SingletonManual<WeaponManager>.Instance.GetListeners().AddListener(this);
		}

		SingletonManual<CharacterManager>.Instance.EventCharacterDeath += OnCharacterDeath;
		// The character manager calls OnCharacterRegistered and OnCharacterDeregistered as
		// characters come and go, which hooks OnAICharacterPunched onto every character except the
		// player.
		SingletonManual<CharacterManager>.Instance.StartCharacterCollection(OnCharacterRegistered, OnCharacterDeregistered);
	}

	public override void		DeInit()
	{
		m_killWithDifferentWeapon = null;
		m_allWeapons = null;

		// m_character is the player stored in Init, so Init must have run before DeInit.
		m_character.EventCharacterPunched -= OnCharacterPunched;
		m_character.GetCrowdListeners().RemoveListener(this);
		m_character.GetTrapListeners().RemoveListener(this);

		SingletonManual<WeaponManager>.Instance.GetListeners().RemoveListener(this);
		SingletonManual<CharacterManager>.Instance.EventCharacterDeath -= OnCharacterDeath;
		SingletonManual<CharacterManager>.Instance.StopCharacterCollection(OnCharacterRegistered, OnCharacterDeregistered);
	}

	private void		SendKillMessage()
	{
		// Fills the shared m_desc with the current counts, then hands it to every
		// IKillSessionListener through OnKill.
		m_desc.m_killTotal = GetCount(StGoodFighting.Key.st_kill_all);
		m_desc.m_differentWeaponsKilled = GetCount(StGoodFighting.Key.st_kill_with_different_weapon);
		m_desc.m_killWithCrowdWeapon = GetCount(StGoodFighting.Key.st_kill_with_crowd_weapon);
		m_desc.m_killWithEnemyWeapon = GetCount(StGoodFighting.Key.st_kill_with_enemy_weapon);
		m_desc.m_killWithNoDamage = GetCount(StGoodFighting.Key.st_kill_with_no_damage);

		m_desc.m_sentTrapHandsOfFate = GetCount(StTraps.Key.st_sent_trap_hands_of_fate);
		m_desc.m_trapFireKilled = GetCount(StTraps.Key.st_kill_trap_fire_flame);
		m_desc.m_vortexKilled = GetCount(StTraps.Key.st_kill_trap_vortex);
		m_desc.m_stakeOfVengenceKilled = GetCount(StTraps.Key.st_kill_trap_stake_of_vengence);

		// m_killTrapDifferent counts how many of the five trap kill kinds are nonzero in the
		// current game session's statistics, not in m_statistics, so it ranges from 0 to 5. For
		// example, kills by fire and vortex only give 2.
		m_desc.m_killTrapDifferent = SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StTraps.Key.st_kill_trap_fire_flame] > 0 ? 1 : 0;
		m_desc.m_killTrapDifferent += SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StTraps.Key.st_kill_trap_foothold] > 0 ? 1 : 0;
		m_desc.m_killTrapDifferent += SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StTraps.Key.st_kill_trap_hands_of_fate] > 0 ? 1 : 0;
		m_desc.m_killTrapDifferent += SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StTraps.Key.st_kill_trap_stake_of_vengence] > 0 ? 1 : 0;
		m_desc.m_killTrapDifferent += SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StTraps.Key.st_kill_trap_vortex] > 0 ? 1 : 0;

		// KillInTime sets these streak counters to 1 and nothing in this class resets them, so
		// once a flag is true it stays true in later messages.
		if (m_statistics[StGoodFighting.Key.st_kill_3_in_40seconds] > 0)
		{
			m_desc.m_kill3in40seconds = true;
		}
		else
		{
			m_desc.m_kill3in40seconds = false;
		}

		if (m_statistics[StGoodFighting.Key.st_kill_4_in_30seconds] > 0)
		{
			m_desc.m_kill4in30seconds = true;
		}
		else
		{
			m_desc.m_kill4in30seconds = false;
		}

		m_listener.CallMethod((IKillSessionListener i) => { i.OnKill(m_desc); });
	}

	public void		SetKillBossListener()
	{
	}

	private void		KillBoss()
	{
		KillBossDesc desc;
		// Runs after Kill has raised the counter for one specific boss. It raises st_kill_boss and
		// sends the four per-boss counts from this session's m_statistics, not the profile totals,
		// to OnKillBoss.
		m_statistics[StGoodFighting.Key.st_kill_boss]++;

		desc.m_kaysanKillCount = m_statistics[StGoodFighting.Key.st_kill_kaysan];
		desc.m_byarkKillCount = m_statistics[StGoodFighting.Key.st_kill_byark];
		desc.m_kolhidKillCount = m_statistics[StGoodFighting.Key.st_kill_Kolhid];
		desc.m_spikulaKillCount = m_statistics[StGoodFighting.Key.st_kill_Spikula];
		
		m_listener.CallMethod((IKillSessionListener i) => { i.OnKillBoss(desc); });
	}
	
	private void		KillInTime()
	{
		// Each call checks every window of consecutive kills. Three kills whose first and last are
		// at most 20 seconds apart set st_kill_3_in_40seconds, and four kills within 10 seconds
		// set st_kill_4_in_30seconds. For example, with times 5, 12 and 24, Count - 2 is 1, so
		// only j = 0 runs, and 24 - 5 = 19 sets the first flag.
		m_killedTime.Add(UnityEngine.Time.time);
		// i is the gap between the two ends of a window, so i = 2 spans three kills and j + i
		// never passes the last index.
		int i = 2;
		for (int j=0; j < m_killedTime.Count - i; j++)
		{
			if (m_killedTime[j+i] - m_killedTime[j] <= 20f)
			{
				m_statistics[StGoodFighting.Key.st_kill_3_in_40seconds] = 1;
			}
		}

		i = 3;
		for (int j=0; j < m_killedTime.Count - i; j++)
		{
			if (m_killedTime[j + i] - m_killedTime[j] <= 10f)
			{
				m_statistics[StGoodFighting.Key.st_kill_4_in_30seconds] = 1;
			}
		}
	}

	private void		Kill(Character target)
	{
		// Streak timing uses Unity game time and runs only in single mode. m_lastKillTime below is
		// wall-clock time and is set in every mode.
		if (SingletonGameObject<GameManager>.Instance.IsSingleMode()) KillInTime();
		m_lastKillTime = System.DateTime.Now;
		m_statistics[StGoodFighting.Key.st_kill_all]++;
		m_statistics[StRealTime.Key.sc_kills]++;
		switch (target.GetCharacterType())
		{
			case Character.Type.AI_Standard:
			{
				m_statistics[StGoodFighting.Key.st_kill_standart]++;
				break;
			}
			case Character.Type.AI_Thin:
			{
				m_statistics[StGoodFighting.Key.st_kill_thin]++;
				break;
			}
			case Character.Type.AI_Fat:
			{
				m_statistics[StGoodFighting.Key.st_kill_fat]++;
				break;
			}
			case Character.Type.AI_Giant:
			{
				m_statistics[StGoodFighting.Key.st_kill_giant]++;
				break;
			}
			case Character.Type.AI_Boss_Druid:
			{
				int count = SingletonGameObject<Profile>.Instance.GetStatistics()[StGoodFighting.Key.st_kill_kaysan];
				// plus is the profile's stored total plus this session's count after the
				// increment. For example, profile 2 and session 0 make the session count 1 and
				// plus 3. Boss listeners get plus before KillBoss reports the session counts.
				int plus = count + (++m_statistics[StGoodFighting.Key.st_kill_kaysan]);
				m_killBossListeners.CallMethod((IKillBossSessionListener i) => { i.OnKillBossDruid(plus); });
				KillBoss();
				break;
			}
			case Character.Type.AI_Boss_Berserker:
			{
				int count = SingletonGameObject<Profile>.Instance.GetStatistics()[StGoodFighting.Key.st_kill_byark];
				int plus = count + (++m_statistics[StGoodFighting.Key.st_kill_byark]);
				m_killBossListeners.CallMethod((IKillBossSessionListener i) => { i.OnKillBossBerserker(plus); });
				KillBoss();
				break;
			}
			case Character.Type.AI_Boss_Kolhid:
			{
				int count = SingletonGameObject<Profile>.Instance.GetStatistics()[StGoodFighting.Key.st_kill_Kolhid];
				int plus = count + (++m_statistics[StGoodFighting.Key.st_kill_Kolhid]);
				m_killBossListeners.CallMethod((IKillBossSessionListener i) => { i.OnKillBossKolhid(plus); });
				KillBoss();
				break;
			}
			case Character.Type.AI_Boss_Spiculus:
			{
				int count = SingletonGameObject<Profile>.Instance.GetStatistics()[StGoodFighting.Key.st_kill_Spikula];
				int plus = count + (++m_statistics[StGoodFighting.Key.st_kill_Spikula]);
				m_killBossListeners.CallMethod((IKillBossSessionListener i) => { i.OnKillBossSpicul(plus); });
				KillBoss();
				break;
			}
			case Character.Type.AI_Lion:
			{
				m_statistics[StGoodFighting.Key.st_kill_lion]++;
				// The lion listener gets the GetCount value for the lion key after the increment.
				m_listener.CallMethod((IKillSessionListener i) => { i.OnKillLion(GetCount(StGoodFighting.Key.st_kill_lion)); });
				break;
			}
		}

		// The set holds characters that dealt damage, so a target never seen dealing damage counts
		// as a no-damage kill.
		if (!m_enemiesNotWithoutDamage.Contains(target.GetInstanceID()))
		{
			m_statistics[StGoodFighting.Key.st_kill_with_no_damage]++;
		}

		// The weapon and the enemy come from the target's last received punch. Bare-hand hits skip
		// all weapon statistics.
		Weapon	weapon = target.GetReceivePunch().m_weapon;
		if (weapon && !weapon.IsHandfight())
		{
			CharacterHuman			enemy = target.GetReceivePunch().m_enemy as CharacterHuman;
			// A weapon name counts toward distinct weapons only once, and only if it appears in
			// the profile's full weapon list.
			if (!m_killWithDifferentWeapon.Contains(weapon.name) && m_allWeapons.Contains(weapon.name))
			{
				m_killWithDifferentWeapon.Add(weapon.name);
				m_statistics[StGoodFighting.Key.st_kill_with_different_weapon]++;
			}

			// With two swords, the weapon in the other hand is credited as well, so one kill can
			// add two distinct weapons.
			if (enemy.GetArmingType() == CharacterHuman.ArmingType.SwordSword)
			{
				Weapon side = null;
				if (weapon.IsRightHand())
				{
					side = enemy.GetWeaponLeft();
				}
				else
				{
					side = enemy.GetWeaponRight();
				}

				if (!m_killWithDifferentWeapon.Contains(side.name) && m_allWeapons.Contains(side.name))
				{
					m_killWithDifferentWeapon.Add(side.name);
					m_statistics[StGoodFighting.Key.st_kill_with_different_weapon]++;
				}
			}

			if (enemy.GetArmingType() == CharacterHuman.ArmingType.SwordSword)
			{
				// With two swords, an award or dropped weapon in either hand counts, whichever
				// hand struck. Each kind is still added at most once per kill.
				if ((enemy.GetWeaponRight() != null && m_awardWeapons.Contains(enemy.GetWeaponRight())) || 
					(enemy.GetWeaponLeft() != null && m_awardWeapons.Contains(enemy.GetWeaponLeft())))
				{
					m_statistics[StGoodFighting.Key.st_kill_with_crowd_weapon]++;
				}
				
				if ((enemy.GetWeaponRight() != null && m_dropWeapons.Contains(enemy.GetWeaponRight())) ||
					(enemy.GetWeaponLeft() != null && m_dropWeapons.Contains(enemy.GetWeaponLeft())))
				{
					m_statistics[StGoodFighting.Key.st_kill_with_enemy_weapon]++;
				}
			}
			else
			{
				if (m_awardWeapons.Contains(weapon))
				{
					m_statistics[StGoodFighting.Key.st_kill_with_crowd_weapon]++;
				}

				if (m_dropWeapons.Contains(weapon))
				{
					m_statistics[StGoodFighting.Key.st_kill_with_enemy_weapon]++;
				}
			}
		}

		// A head that was cut off or hidden collects its helmet, once per profile, if the helmet
		// is a known AI helmet. The name is added to the profile's collected list.
		if ((target.GetReceivePunch().m_partCutoff & CharacterPart.Head) != 0 ||
			(target.GetReceivePunch().m_partHide & CharacterPart.Head) != 0)
		{
			List<string> helmets = SingletonGameObject<Profile>.Instance.GetStatistics().GetCollectedHelmetsFromCutoffHeads();
			if (SingletonGameObject<Profile>.Instance.GetNamesAllAIHelmets().Contains(target.GetHelmetName()) && !helmets.Contains(target.GetHelmetName()))
			{
				helmets.Add(target.GetHelmetName());
				m_statistics[StGeneral.Key.st_different_heads_collected]++;
			}
		}
		// Every kill ends with a full OnKill message, whatever the target type.
		SendKillMessage();
	}

	public void		OnAICharacterPunched(Character target, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		// This runs for hits on non-player characters. Only damage from attackers other than the
		// player is recorded here.
		if (attacker != m_character)
		{
			if (sendPunchInfo.GetSummaryImmediateDamage() > 0)
			{
				// The attacker is the enemy that dealt the damage; the target stays subscribed so
				// that hits on it by other enemies are still seen.
				if (attacker != null)
					m_enemiesNotWithoutDamage.Add(attacker.GetInstanceID());
			}
		}
	}
	/// <summary>
	/// Subscribed to the player's punched event in Init. Any attacker that deals immediate damage
	/// is added, so its later death no longer counts as a no-damage kill.
	/// </summary>
	public void		OnCharacterPunched(Character target, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		if (sendPunchInfo.GetSummaryImmediateDamage() > 0)
		{
			m_enemiesNotWithoutDamage.Add(attacker.GetInstanceID());
		}
	}

	public DateTime			GetLastKillTime()
	{
		return m_lastKillTime;
	}

	public ListenersContainer<IKillBossSessionListener>		GetKillBossListeners()
	{
		return m_killBossListeners;
	}

	private void		OnCharacterDeath(Character target, CharacterDeadInfo deadInfo)
	{
		// Deaths the player did not cause are ignored. For weapon kills, the punch weapon goes to
		// m_statistics.AddWeapon before Kill updates the counters.
		if (!deadInfo.IsCharKillEnemy(m_character))
			return;

		if (deadInfo.IsCharKillEnemyByWeapon(m_character)) {
			Punchable.PunchInfo sendPunchInfo = deadInfo.m_punchInfo;
			if (m_statistics.AddWeapon(sendPunchInfo.m_weapon)) {
			}
		}
		Kill(target);
	}

	public void			OnCharacterRegistered(Character c)
	{
		// Skipping the player keeps it out of OnAICharacterPunched. OnCharacterDeregistered
		// applies the same check, so each subscription it added is removed.
		if (c == m_character)
			return;

		c.EventCharacterPunched += OnAICharacterPunched;
	}

	public void			OnCharacterDeregistered(Character c)
	{
		if (c == m_character)
			return;

		c.EventCharacterPunched -= OnAICharacterPunched;
	}

	public void			OnTrapDamaged(Character current, Trap trap, Punchable.PunchInfo punchInfo)
	{}

	public void			OnTrapHandsOfFateSent()
	{
		// This counts trap activations sent, not kills. SendKillMessage reports it as
		// m_sentTrapHandsOfFate.
		m_statistics[StTraps.Key.st_sent_trap_hands_of_fate]++;
	}

	public void		OnTriumph(bool firstLevel, bool secondLevel, int points)
	{}

	public void		OnAwardDropped(Weapon dropedItem)
	{
		m_awardWeapons.Add(dropedItem);
	}

	public void		OnNegotiveCrowd()
	{}

	public void		OnNegotiveCrowdSecondLeft()
	{ }

	public void		OnWeaponDropOnDeath(Weapon weapon)
	{
		m_dropWeapons.Add(weapon);
	}

	public void		OnWeaponDropOnTrap(Weapon weapon)
	{
		m_dropWeapons.Add(weapon);
	}
}
