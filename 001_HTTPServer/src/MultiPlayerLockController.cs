/*
 * Keeps an auto-lock target and timer for each multiplayer player and runs the lock manager's
 * auto-unlock and auto-lock for them on every tick. Init subscribes to lock and character events
 * and adds players that already exist; DeInit removes the same handlers in reverse order. Each
 * Tick passes each player's stored target and timer to LockManager and saves the values it hands
 * back. An unlock that drops the stored target resets it, and a punch can lock the victim onto the
 * attacker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiPlayerLockController
{
	/// <summary>
	/// Auto-lock state for one player; a null target with a zero timer is the reset state.
	/// </summary>
	private class AutoLockItem
	{
		public Character m_autoLockTarget;

		public float m_autoLockTimer;

		public AutoLockItem(Character target)
		{
			m_autoLockTarget = target;
		}

		public void ResetAutoLockTarget()
		{
			m_autoLockTarget = null;
			m_autoLockTimer = 0f;
		}
	}

	private Dictionary<CharacterHuman, AutoLockItem> m_characterAutoTargets = new Dictionary<CharacterHuman, AutoLockItem>();

	public event Action<Character, Target> EventCharacterLock;

	public event Action<Character> EventCharacterUnLock;

	public void Init()
	{
		SingletonManual<LockManager>.Instance.EventOnLock += OnLock;
		SingletonManual<LockManager>.Instance.EventOnUnlock += OnUnlock;
		SingletonManual<CharacterManager>.Instance.EventCharacterRegistered += OnCharacterRegistered;
		// Characters registered before Init raised no event, so they are added here;
		// OnCharacterRegistered uses Dictionary.Add, so the same player arriving twice would
		// throw.
		foreach (Character character in SingletonManual<CharacterManager>.Instance.GetCharacters())
		{
			OnCharacterRegistered(character);
		}
		SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered += OnCharacterDeregistered;
	}

	public void DeInit()
	{
		SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered -= OnCharacterDeregistered;
		SingletonManual<CharacterManager>.Instance.EventCharacterRegistered -= OnCharacterRegistered;
		SingletonManual<LockManager>.Instance.EventOnUnlock -= OnUnlock;
		SingletonManual<LockManager>.Instance.EventOnLock -= OnLock;
	}

	public void Tick()
	{
		// The keys are copied first, so handlers that the lock calls trigger can add or remove
		// entries without breaking the loop.
		List<CharacterHuman> list = new List<CharacterHuman>(m_characterAutoTargets.Keys);
		foreach (CharacterHuman item in list)
		{
			Character autoLockTarget = m_characterAutoTargets[item].m_autoLockTarget;
			float autoLockTimer = m_characterAutoTargets[item].m_autoLockTimer;
			CheckTargetOpp(item.GetStateController());
			// AutoUnlock runs before AutoLock, so a target dropped in this pass can be replaced in
			// the same pass; both results are then written back to the item.
			SingletonManual<LockManager>.Instance.AutoUnlock(item, ref autoLockTarget);
			SingletonManual<LockManager>.Instance.AutoLock(item, ref autoLockTarget, ref autoLockTimer);
			m_characterAutoTargets[item].m_autoLockTarget = autoLockTarget;
			m_characterAutoTargets[item].m_autoLockTimer = autoLockTimer;
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException unless the character is a registered multiplayer player;
	/// choosing a new target also restarts its timer at zero.
	/// </summary>
	public void SetAutoLock(CharacterHuman character, CharacterHuman autoLockTarget)
	{
		m_characterAutoTargets[character].m_autoLockTarget = autoLockTarget;
		m_characterAutoTargets[character].m_autoLockTimer = 0f;
	}

	/// <summary>
	/// Acts only while running to a target: it clears TargetOpp if that target's character is dead,
	/// or else if its cutter is broken.
	/// </summary>
	private void CheckTargetOpp(CharacterStateControllerHuman stateController)
	{
		if (stateController.IsRunToTarget)
		{
			if (stateController.TargetOpp.GetCharacter() != null && stateController.TargetOpp.GetCharacter().GetHealth().IsDead())
			{
				stateController.TargetOpp = null;
			}
			else if (stateController.TargetOpp.GetCutter() != null && stateController.TargetOpp.GetCutter().IsBroken())
			{
				stateController.TargetOpp = null;
			}
		}
	}

	private void OnCharacterRegistered(Character character)
	{
		if (character.IsMPPlayer())
		{
			m_characterAutoTargets.Add(character as CharacterHuman, new AutoLockItem(null));
			character.EventCharacterPunched += OnCharacterPunched;
		}
	}

	private void OnCharacterDeregistered(Character character)
	{
		if (character.IsMPPlayer())
		{
			m_characterAutoTargets.Remove(character as CharacterHuman);
			character.EventCharacterPunched -= OnCharacterPunched;
		}
	}

	private void OnLock(Character character, Target target)
	{
		if (target.GetCharacter() != null && target.GetCharacter().IsPlayer())
		{
			Character targetCharacter = target.GetCharacter();
			if (targetCharacter.GetOpponent() != null && targetCharacter.GetOpponent().GetCharacter() != null && targetCharacter.GetOpponent().GetCharacter().GetHealth().IsAlive())
			{
				return;
			}
		}
	}

	private void OnUnlock(Character character, Target oldOpponent)
	{
		CharacterHuman key = character as CharacterHuman;
		if (!m_characterAutoTargets.ContainsKey(key))
		{
			return;
		}
		// The stored target is reset only when it is the opponent just lost, so unlocking from
		// some other target keeps the pending auto-lock.
		if (oldOpponent.GetCharacter() == m_characterAutoTargets[key].m_autoLockTarget)
		{
			m_characterAutoTargets[key].ResetAutoLockTarget();
		}
		if (!(oldOpponent.GetCharacter() == null) && !oldOpponent.GetCharacter().GetHealth().IsAlive())
		{
			List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters().FindAll((Character i) => i.GetHealth().IsAlive() && i != character && i != oldOpponent.GetCharacter());
			foreach (Character item in characters)
			{
				if (CharacterHelper.Distance(character, item) <= SingletonManual<LockManager>.Instance.PvpAutoLockDistanceAfterUnlock)
				{
					return;
				}
			}
		}
	}

	private void OnCharacterPunched(Character character, Character enemy, Punchable.PunchInfo punchInfo)
	{
		// The victim locks onto the attacker only if the victim is not dead, the attacker's
		// opponent is this victim, and the victim has no opponent character. For example, if
		// player A punches player B while A is locked on B and B has no opponent, B locks onto A.
		if (!character.GetHealth().IsDead() && enemy.GetOpponent() != null && !(enemy.GetOpponent().GetCharacter() != character) && (character.GetOpponent() == null || !(character.GetOpponent().GetCharacter() != null)))
		{
			SingletonManual<LockManager>.Instance.Lock(character, new Target(enemy), false);
		}
	}
}
