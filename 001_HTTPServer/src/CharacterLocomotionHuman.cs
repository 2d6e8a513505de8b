/*
 * Drives a human character's animation tasks and modes. CreateModeControllers resolves named task
 * IDs for stun, trap, QTE, foothold, fire and faint animations into the shared State. It adds most
 * of them to the hit-task set from the character type's punch-to-hit info and raises every task in
 * that set to AboveNormal priority. It then fills a ten-slot array of mode controllers and
 * initialises each one with this component. Init must run first, since it caches the
 * CharacterHuman that GetCharacter returns. The task callbacks keep State flags saying whether the
 * current and queued tasks are attack or hit tasks, and raise the character's attack start and end
 * events.
 */
#define MP_CLIENT

using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Character/CharacterLocomotionHuman")]
public class CharacterLocomotionHuman : CharacterLocomotion
{
	/// <summary>
	/// Per-character runtime data shared with the mode controllers through GetState. Only the four
	/// stun limits are serialized. The rest are runtime values that start at their initializers,
	/// with -1 used as the unset value for task IDs, effect IDs and markers.
	/// </summary>
	[Serializable]
	public class State
	{
		/// <summary>
		/// Set by OnTaskStarted for the current task. The Next variants are set by OnTaskQueued and
		/// cleared again whenever a new task starts.
		/// </summary>
		[NonSerialized]
		public bool m_isAttackTask;

		[NonSerialized]
		public bool m_isAttackTaskNext;

		[NonSerialized]
		public bool m_isHitTask;

		[NonSerialized]
		public bool m_isHitTaskNext;

		/// <summary>
		/// Incremented only through IncreaseQTETapCount; this class never resets it.
		/// </summary>
		[NonSerialized]
		public int m_qteTapCount;

		[NonSerialized]
		public PunchToHitInfo m_punchToHitInfo;

		/// <summary>
		/// Serialized bounds for the stun punch count (default 4 to 6) and stun time (default 2 to
		/// 5). This class never reads them.
		/// </summary>
		public int m_minStunPunchCount = 4;

		public int m_maxStunPunchCount = 6;

		public float m_minStunTime = 2f;

		public float m_maxStunTime = 5f;

		[NonSerialized]
		public Transform m_stunStarPoint;

		[NonSerialized]
		public GameObject m_stunStarEffect;

		[NonSerialized]
		public GameObject m_noticeStunStarEffect;

		[NonSerialized]
		public float m_mrkDustFallDown = -1f;

		[NonSerialized]
		public int m_fallEffectId = -1;

		[NonSerialized]
		public int m_idStunningStart = -1;

		[NonSerialized]
		public int m_idStunning = -1;

		[NonSerialized]
		public int m_idStunningEnd = -1;

		[NonSerialized]
		public int m_idTrapHandsIdle = -1;

		[NonSerialized]
		public int m_idTrapHandsEnd = -1;

		[NonSerialized]
		public int m_idTrapHandsHitL = -1;

		[NonSerialized]
		public int m_idTrapHandsHitR = -1;

		[NonSerialized]
		public int m_idTrapHandsDead = -1;

		[NonSerialized]
		public int m_idHitIdleKolhid = -1;

		[NonSerialized]
		public int m_idHitLeftKolhid = -1;

		[NonSerialized]
		public int m_idHitRightKolhid = -1;

		[NonSerialized]
		public int m_idIdleBerserk = -1;

		[NonSerialized]
		public int m_idWinBerserk = -1;

		[NonSerialized]
		public int m_idWinShieldBerserk = -1;

		[NonSerialized]
		public int m_idSpiculDaggerFight = -1;

		[NonSerialized]
		public int m_idSpiculDaggerDefeat = -1;

		[NonSerialized]
		public int m_idFootholdStart = -1;

		[NonSerialized]
		public int m_idFoothold = -1;

		[NonSerialized]
		public int m_idFootholdEnd = -1;

		[NonSerialized]
		public int m_idFlameOfHades = -1;

		[NonSerialized]
		public int m_idFlameOfHadesOff = -1;

		[NonSerialized]
		public int m_idOverturn = -1;

		[NonSerialized]
		public int m_idLionFighting = -1;

		[NonSerialized]
		public int m_idLionAttack = -1;

		[NonSerialized]
		public int m_stepIndex;

		[NonSerialized]
		public int m_prevStepIndex;

		[NonSerialized]
		public float m_mrkLastStep = -1f;

		[NonSerialized]
		public int m_mrkStepIndex;

		[NonSerialized]
		public bool m_fadeInBreath;

		[NonSerialized]
		public bool m_fadeOutBreath;

		[NonSerialized]
		public bool m_breath;

		[NonSerialized]
		public float m_startFade = -1f;

		/// <summary>
		/// Filled at the end of CreateModeControllers from the LeftToeBase and RightToeBase bones.
		/// </summary>
		[NonSerialized]
		public Transform m_leftLeg;

		[NonSerialized]
		public Transform m_rightLeg;

		[NonSerialized]
		public int m_effectIdDustFootstep = -1;

		[NonSerialized]
		public bool m_hitImmune;

		/// <summary>
		/// Marker frames of the current task, refreshed in OnTaskStarted. The combo-break marker is
		/// read with 0.7 passed as its default value.
		/// </summary>
		[NonSerialized]
		public float m_mrkCanBreakCombo = -1f;

		[NonSerialized]
		public float m_mrkNohitStart = -1f;

		[NonSerialized]
		public float m_mrkNohitEnd = -1f;
	}

	/// <summary>
	/// Flag set of animation tag groups. Attacks (0xFF) is the union of the eight weapon flags from
	/// Handfight to MaceShield. All (0x3FFF) covers every flag up to Entry. Number is one bit above
	/// Entry and serves as the loop bound in GetTagByName.
	/// </summary>
	[Flags]
	public enum Tags
	{
		None = 0,
		Handfight = 1,
		Sword = 2,
		Mace = 4,
		Spear = 8,
		Shield = 0x10,
		SwordSword = 0x20,
		SwordShield = 0x40,
		MaceShield = 0x80,
		Stands = 0x100,
		Hits = 0x200,
		TrapsAndDead = 0x400,
		Other = 0x800,
		Moves = 0x1000,
		Entry = 0x2000,
		Attacks = 0xFF,
		All = 0x3FFF,
		Number = 0x4000
	}

	/// <summary>
	/// Mode controllers assigned in the inspector; CreateModeControllers places them in
	/// m_modeControllers at fixed slots.
	/// </summary>
	[SerializeField]
	private CharacterModeControllerHumanDead m_modeDead;

	[SerializeField]
	private CharacterModeControllerHumanFight m_modeFight;

	[SerializeField]
	private CharacterModeControllerHumanNormal m_modeNormal;

	[SerializeField]
	private CharacterModeControllerHumanFaint m_modeFaint;

	[SerializeField]
	private CharacterModeControllerHumanQTELion m_modeQTELion;

	[SerializeField]
	private CharacterModeControllerHumanQTEKolhid m_modeQTEKolhid;

	[SerializeField]
	private CharacterModeControllerHumanQTEBerserk m_modeQTEBerserk;

	[SerializeField]
	private CharacterModeControllerHumanQTESpiculus m_modeQTESpiculus;

	[SerializeField]
	private CharacterModeControllerHumanQTESpiculusDagger m_modeQTESpiculusDagger;

	[SerializeField]
	private CharacterModeControllerHumanGameOver m_modeGameOver;

	private CharacterHuman m_character;

	[SerializeField]
	private State m_state;

	/// <summary>
	/// Editor-only checks: the Conditional attribute removes every call to these from builds
	/// without UNITY_EDITOR, and their bodies are empty.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void CheckHitsInfo()
	{
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void CheckMarkers()
	{
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void CheckTaskNames()
	{
	}

	protected override void CreateModeControllers()
	{
		// Hit-task set for this character type. The stun, trap, Kolhid, Berserk, foothold, fire
		// and faint task IDs below are added to it. The trap dead, Spiculus, lion and overturn IDs
		// are only stored in State.
		m_state.m_punchToHitInfo = Singleton<CharacterLocomotionManager>.Instance.GetPunchToHitInfo(GetCharacter().GetCharacterType());
		HashSet<int> hitTasks = m_state.m_punchToHitInfo.GetHitTasks();
		// Bosses, giants and fat characters get the DustCharacterFallBG effect; all others get
		// DustCharacterFall.
		if (GetCharacter().IsBoss() || GetCharacter().IsGiant() || GetCharacter().IsFat())
		{
			m_state.m_fallEffectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustCharacterFallBG");
		}
		else
		{
			m_state.m_fallEffectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustCharacterFall");
		}
		m_state.m_stunStarPoint = GetCharacter().TagHead;
		m_state.m_idStunningStart = GetTaskIDByName("Stunning Start");
		m_state.m_idStunning = GetTaskIDByName("Stunning");
		m_state.m_idStunningEnd = GetTaskIDByName("Stunning End");
		hitTasks.Add(m_state.m_idStunningStart);
		hitTasks.Add(m_state.m_idStunning);
		hitTasks.Add(m_state.m_idStunningEnd);
		m_state.m_idTrapHandsIdle = GetTaskIDByName("Trap Hands Idle");
		m_state.m_idTrapHandsEnd = GetTaskIDByName("Trap Hands End");
		m_state.m_idTrapHandsHitL = GetTaskIDByName("Trap Hands Hit Left");
		m_state.m_idTrapHandsHitR = GetTaskIDByName("Trap Hands Hit Right");
		m_state.m_idTrapHandsDead = GetTaskIDByName("Dead Universal");
		hitTasks.Add(m_state.m_idTrapHandsIdle);
		hitTasks.Add(m_state.m_idTrapHandsEnd);
		hitTasks.Add(m_state.m_idTrapHandsHitL);
		hitTasks.Add(m_state.m_idTrapHandsHitR);
		m_state.m_idHitIdleKolhid = GetTaskIDByName("HIT Idle Kolhid");
		m_state.m_idHitLeftKolhid = GetTaskIDByName("HIT Left Kolhid");
		m_state.m_idHitRightKolhid = GetTaskIDByName("HIT Right Kolhid");
		hitTasks.Add(m_state.m_idHitIdleKolhid);
		hitTasks.Add(m_state.m_idHitLeftKolhid);
		hitTasks.Add(m_state.m_idHitRightKolhid);
		m_state.m_idIdleBerserk = GetTaskIDByName("Berserk Idle");
		m_state.m_idWinBerserk = GetTaskIDByName("Berserk Win");
		m_state.m_idWinShieldBerserk = GetTaskIDByName("Berserk Win Shield");
		hitTasks.Add(m_state.m_idIdleBerserk);
		hitTasks.Add(m_state.m_idWinBerserk);
		hitTasks.Add(m_state.m_idWinShieldBerserk);
		m_state.m_idSpiculDaggerFight = GetTaskIDByName("Spiculus Fight");
		m_state.m_idSpiculDaggerDefeat = GetTaskIDByName("Spiculus Defeat");
		m_state.m_idFootholdStart = GetTaskIDByName("Foot Hold Start");
		m_state.m_idFoothold = GetTaskIDByName("Foot Hold");
		m_state.m_idFootholdEnd = GetTaskIDByName("Foot Hold End");
		hitTasks.Add(m_state.m_idFootholdStart);
		hitTasks.Add(m_state.m_idFoothold);
		hitTasks.Add(m_state.m_idFootholdEnd);
		m_state.m_idFlameOfHades = GetTaskIDByName("Hit Snare Fire");
		m_state.m_idFlameOfHadesOff = GetTaskIDByName("Hit Snare Fire Off");
		hitTasks.Add(m_state.m_idFlameOfHades);
		hitTasks.Add(m_state.m_idFlameOfHadesOff);
		m_state.m_idLionFighting = GetTaskIDByName("Lion Fighting");
		m_state.m_idLionAttack = GetTaskIDByName("Lion Attack");
		m_state.m_idOverturn = GetTaskIDByName("Overturn");
		int faintStartId = GetTaskIDByName("Faint Start");
		int faintIdleId = GetTaskIDByName("Faint Idle");
		int faintEndId = GetTaskIDByName("Faint End");
		hitTasks.Add(faintStartId);
		hitTasks.Add(faintIdleId);
		hitTasks.Add(faintEndId);
		// Every task in the combined hit set is looked up by its ID in m_tasks and raised to
		// AboveNormal priority.
		foreach (int item in hitTasks)
		{
			m_tasks[item].SetPriority(CharacterTask.Priority.AboveNormal);
		}
		// Slots are fixed: 0 Normal, 1 Fight, 2 Dead, 3 Faint, 4 to 8 the QTE modes, 9 GameOver.
		m_modeControllers = new CharacterModeController[10];
		m_modeControllers[0] = m_modeNormal;
		m_modeControllers[1] = m_modeFight;
		m_modeControllers[2] = m_modeDead;
		m_modeControllers[3] = m_modeFaint;
		m_modeControllers[4] = m_modeQTELion;
		m_modeControllers[5] = m_modeQTEKolhid;
		m_modeControllers[6] = m_modeQTEBerserk;
		m_modeControllers[7] = m_modeQTESpiculus;
		m_modeControllers[8] = m_modeQTESpiculusDagger;
		m_modeControllers[9] = m_modeGameOver;
		CharacterModeController[] modeControllers = m_modeControllers;
		// Each controller is initialised with this locomotion only after all task IDs above are in
		// State.
		foreach (CharacterModeController characterModeController in modeControllers)
		{
			characterModeController.Init(this);
		}
		m_state.m_leftLeg = Utils.FindChildRecursive(base.transform, "LeftToeBase");
		m_state.m_rightLeg = Utils.FindChildRecursive(base.transform, "RightToeBase");
	}

	/// <summary>
	/// Returns null when the base's active controller is not a human mode controller, because of
	/// the as cast.
	/// </summary>
	public new CharacterModeControllerHuman GetActiveModeController()
	{
		return base.GetActiveModeController() as CharacterModeControllerHuman;
	}

	/// <summary>
	/// Null until Init has run.
	/// </summary>
	public CharacterHuman GetCharacter()
	{
		return m_character;
	}

	protected override Character GetCharacterInside()
	{
		return GetCharacter();
	}

	public CharacterModeControllerHumanDead GetModeDead()
	{
		return m_modeDead;
	}

	public CharacterModeControllerHumanFight GetModeFight()
	{
		return m_modeFight;
	}

	public CharacterModeControllerHumanNormal GetModeNormal()
	{
		return m_modeNormal;
	}

	public CharacterModeControllerHumanFaint GetModeFaint()
	{
		return m_modeFaint;
	}

	public CharacterModeControllerHumanQTELion GetModeQTELion()
	{
		return m_modeQTELion;
	}

	public CharacterModeControllerHumanQTEKolhid GetModeQTEKolhid()
	{
		return m_modeQTEKolhid;
	}

	public CharacterModeControllerHumanQTEBerserk GetModeQTEBerserk()
	{
		return m_modeQTEBerserk;
	}

	public CharacterModeControllerHumanQTESpiculus GetModeQTESpiculus()
	{
		return m_modeQTESpiculus;
	}

	public CharacterModeControllerHumanQTESpiculusDagger GetModeQTESpiculusDagger()
	{
		return m_modeQTESpiculusDagger;
	}

	public CharacterModeControllerHumanGameOver GetModeGameOver()
	{
		return m_modeGameOver;
	}

	public State GetState()
	{
		return m_state;
	}

	/// <summary>
	/// Walks every value from 0 to 0x3FFF and compares its enum name, so a name matches only when
	/// it is exactly one flag or one named combination. For example, "Shield" returns 16 and
	/// "Attacks" returns 255. An unknown name costs 16384 ToString calls before reaching
	/// Assert.Throw, and 0 is returned if that call comes back.
	/// </summary>
	public static int GetTagByName(string name)
	{
		for (Tags tags = Tags.None; tags < Tags.Number; tags++)
		{
			if (tags.ToString() == name)
			{
				return (int)tags;
			}
		}
		Assert.Throw("Unknown tag name '" + name + "'!", null);
		return 0;
	}

	public override void Init()
	{
		// Caches the character before base.Init so that GetCharacter is valid for anything
		// base.Init calls.
		m_character = GetComponent<CharacterHuman>();
		m_state.m_effectIdDustFootstep = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustFootstep");
		base.Init();
	}

	/// <summary>
	/// Membership test against the combo controller's set of attack task IDs.
	/// </summary>
	public bool IsAttackTask(int taskID)
	{
		return GetCharacter().GetComboController().GetAttackTasks().Contains(taskID);
	}

	public bool IsHitTask(int taskID)
	{
		return m_state.m_punchToHitInfo.GetHitTasks().Contains(taskID);
	}

	public override void OnTaskStarted(CharacterTask current)
	{
		base.OnTaskStarted(current);
		// Refreshes per-task markers and flags. The queued-task flags are cleared so they only
		// reflect a task queued after this one starts.
		m_state.m_mrkCanBreakCombo = current.GetMarkerFrame("mrk_canbreak_combo", 0.7f);
		m_state.m_mrkNohitStart = current.GetMarkerFrameTry("mrk_nohit_start");
		m_state.m_mrkNohitEnd = current.GetMarkerFrameTry("mrk_nohit_end");
		m_state.m_isAttackTask = IsAttackTask(current.GetID());
		m_state.m_isAttackTaskNext = false;
		m_state.m_isHitTask = IsHitTask(current.GetID());
		m_state.m_isHitTaskNext = false;
		// The event is raised only for attack tasks, and only when it has a subscriber; it passes
		// the type of the punch the character is sending.
		if (m_state.m_isAttackTask && GetCharacter().EventAttackStarted != null)
		{
			GetCharacter().EventAttackStarted(GetCharacter(), GetCharacter().GetSendPunch().m_type);
		}
	}

	public override void OnTaskQueued(CharacterTask next)
	{
		base.OnTaskQueued(next);
		m_state.m_isAttackTaskNext = IsAttackTask(next.GetID());
		m_state.m_isHitTaskNext = IsHitTask(next.GetID());
	}

	public override void OnTaskEnd(CharacterTask current)
	{
		base.OnTaskEnd(current);
		// The end event checks the ending task's ID directly rather than the start flag stored in
		// State.
		if (IsAttackTask(current.GetID()) && GetCharacter().EventAttackEnd != null)
		{
			GetCharacter().EventAttackEnd(GetCharacter());
		}
	}

	/// <summary>
	/// Unsubscribes itself from the bundle's load event before continuing, so each subscription
	/// runs this once.
	/// </summary>
	private void OnAssetBundleLoad(StreamAssetBundle assetBundle)
	{
		CharacterLocomotionHelper.GetAssetBundle(this).EventLoad -= OnAssetBundleLoad;
		StartAsyncLoadingArmingType();
	}

	public void IncreaseQTETapCount()
	{
		m_state.m_qteTapCount++;
	}

	public void StartAsyncLoadingArmingType()
	{
	}
}
