/*
 * Drives the Spiculus character's locomotion by placing four mode controllers (fight, dead, QTE,
 * dagger QTE) in the base class's controller array and answering questions about the current task.
 * Init binds the character component first, then runs the base setup, then loads punch-to-hit data
 * into the shared State object that the controllers read and write. The StateIs* queries take the
 * dispatcher's current task ID and ask each controller whether it recognises it. Task start and
 * end hooks refresh per-task marker frames and raise the character's attack events.
 */
using UnityEngine;
using System;

public class CharacterLocomotionSpiculus : CharacterLocomotion
{
	/// <summary>
	/// Runtime data shared by reference with the mode controllers, which cache it through GetState
	/// in their Init. Every field is NonSerialized, so none comes from the inspector, and -1 marks
	/// a task ID or marker frame that has not been set.
	/// </summary>
	[Serializable]
	public class State
	{
		[NonSerialized] public PunchToHitInfo m_punchToHitInfo;
		/// <summary>
		/// Index of the next entry in the current task's step list; ProcessSteps advances it and
		/// resets it to 0 when the task loops.
		/// </summary>
		[NonSerialized] public int             m_mrkStepIndex;
		[NonSerialized] public Transform       m_leftLeg;
		[NonSerialized] public Transform       m_rightLeg;
		[NonSerialized] public bool            m_hitImmune;
		[NonSerialized] public int             m_idSandAttack = -1;
		/// <summary>
		/// Task time at which the last step sound played; a current time below it means the task
		/// wrapped around.
		/// </summary>
		[NonSerialized] public float           m_mrkLastStep = -1.0f;
		[NonSerialized] public float		   m_mrkDustFallDown = -1.0f;
		[NonSerialized] public int			   m_fallEffectId = -1;
		[NonSerialized] public float		   m_mrkCanBreakCombo = -1.0f;
		[NonSerialized] public float		   m_mrkNohitStart = -1.0f;
		[NonSerialized] public float		   m_mrkNohitEnd = -1.0f;
	}

	[SerializeField] CharacterModeControllerSpiculusDead     m_modeDead;
	[SerializeField] CharacterModeControllerSpiculusFight    m_modeFight;
	[SerializeField] CharacterModeControllerSpiculusQTE      m_modeQTE;
	[SerializeField] CharacterModeControllerSpiculusDaggerQTE m_modeDaggerQTE;
	[SerializeField] State                                   m_state;

	private CharacterSpiculus m_character;

	protected override void CreateModeControllers()
	{
		// Sized by the Type.Number count so each enum value is a slot index. The four assignments
		// below fill every slot, and the foreach then calls Init on each one, so every serialized
		// controller must be assigned.
		m_modeControllers = new CharacterModeController[(int)CharacterModeControllerSpiculus.Type.Number];

		m_modeControllers[(int)CharacterModeControllerSpiculus.Type.QTE]      = m_modeQTE;
		m_modeControllers[(int)CharacterModeControllerSpiculus.Type.DaggerQTE]      = m_modeDaggerQTE;
		m_modeControllers[(int)CharacterModeControllerSpiculus.Type.Dead]     = m_modeDead;
		m_modeControllers[(int)CharacterModeControllerSpiculus.Type.Fight]    = m_modeFight;

		foreach(CharacterModeController modeController in m_modeControllers)
		{
			modeController.Init(this);
		}

		// Looked up once here and kept in State: the sand-attack task ID used by
		// StateIsSandAttack, the fall dust effect ID, and the two toe bones that PlayStepSound
		// compares by height.
		m_state.m_idSandAttack        = GetTaskIDByName("Sword Special 1 1");
		m_state.m_fallEffectId        = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustCharacterFallBG");
		m_state.m_leftLeg             = Utils.FindChildRecursive(transform, "LeftToeBase");
		m_state.m_rightLeg            = Utils.FindChildRecursive(transform, "RightToeBase");
	}

	public CharacterSpiculus               GetCharacter                     () { return m_character; }
	protected override Character           GetCharacterInside               () { return GetCharacter(); }

	public CharacterModeControllerSpiculus GetActiveModeController          () { return base.GetActiveModeController() as CharacterModeControllerSpiculus; }
	public CharacterModeControllerSpiculusDead     GetModeDead                      () { return m_modeDead; }
	public CharacterModeControllerSpiculusFight    GetModeFight                     () { return m_modeFight; }
	public CharacterModeControllerSpiculusQTE      GetModeQTE                       () { return m_modeQTE; }
	public CharacterModeControllerSpiculusDaggerQTE GetModeDaggerQTE                 () { return m_modeDaggerQTE; }

	public State                           GetState                         () { return m_state; }

	public override void Init()
	{
		// Assigned first because CharacterModeControllerSpiculus.Init reads the character through
		// GetCharacter and stores it, so the character must exist before the controllers are
		// initialised.
		m_character = GetComponent<CharacterSpiculus>();

		base.Init();

		// Loaded after base.Init. The hit tables are chosen by character type and later drive
		// IsHitTask and the reaction task picked in ProcessHit.
		m_state.m_punchToHitInfo = Singleton<CharacterLocomotionManager>.Instance.GetPunchToHitInfo(GetCharacter().GetCharacterType());
	}
	
	public override void LateTick()
	{
		base.LateTick();

		// Only the two QTE controllers get a late tick, and only while active. In the dagger QTE
		// this is where the opponent is pulled toward the arm tag, after the base late tick has
		// run.
		if (GetModeQTE().IsActive())
		{
			GetModeQTE().LateTick();
		}
		if (GetModeDaggerQTE().IsActive())
		{
			GetModeDaggerQTE().LateTick();
		}
	}
	
	/// <summary>
	/// True when any controller classifies the current task as an attack. Controllers that don't
	/// override IsAttackTask answer false, so only the overriding ones count. The other scanning
	/// StateIs* methods below follow the same pattern with a different classifier.
	/// </summary>
	public bool StateIsAttacking()
	{
		int id = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController modeController in m_modeControllers)
		{
			CharacterModeControllerSpiculus controller = modeController as CharacterModeControllerSpiculus;

			if(controller.IsAttackTask(id))
			{
				return true;
			}
		}
		
		return false;
	}

	public bool StateIsStanding()
	{
		int id = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController modeController in m_modeControllers)
		{
			CharacterModeControllerSpiculus controller = modeController as CharacterModeControllerSpiculus;

			if(controller.IsStandTask(id))
			{
				return true;
			}
		}
		
		return false;
	}

	public virtual bool StateIsInsult()
	{
		int id = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController modeController in m_modeControllers)
		{
			CharacterModeControllerSpiculus controller = modeController as CharacterModeControllerSpiculus;

			if (controller.IsInsultTask(id))
			{
				return true;
			}
		}

		return false;
	}

	public virtual bool StateIsWarmingUp()
	{
		int id = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController modeController in m_modeControllers)
		{
			CharacterModeControllerSpiculus controller = modeController as CharacterModeControllerSpiculus;

			if(controller.IsWarmingUpTask(id))
			{
				return true;
			}
		}
		
		return false;
	}

	public virtual bool StateIsDeceptiveStrike()
	{
		int id = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController modeController in m_modeControllers)
		{
			CharacterModeControllerSpiculus controller = modeController as CharacterModeControllerSpiculus;

			if(controller.IsDeceptiveStrikeTask(id))
			{
				return true;
			}
		}
		
		return false;
	}

	public virtual bool StateIsLightning()
	{
		int id = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController modeController in m_modeControllers)
		{
			CharacterModeControllerSpiculus controller = modeController as CharacterModeControllerSpiculus;

			if(controller.IsLightningTask(id))
			{
				return true;
			}
		}
		
		return false;
	}

	public virtual bool StateIsSandAttack()
	{
		int id = m_dispather.GetCurrentTaskID();
		
		// Unlike the scans above, this checks one ID cached in CreateModeControllers instead of
		// asking the controllers.
		if(id == m_state.m_idSandAttack)
		{
			return true;
		}

		return false;
	}

    #region Kiss
	//========KISS========
	/// <summary>
	/// ќбработка начала выполнени¤ таска.
	/// </summary>
	public override void OnTaskStarted(CharacterTask current)
	{
		base.OnTaskStarted(current);

		// Marker frames are re-read on every task start so they describe the task now running.
		// mrk_canbreak_combo is read with 0.7 supplied alongside its name, while the two no-hit
		// markers use the Try lookup.
		m_state.m_mrkCanBreakCombo = CharacterTaskHelper.GetMarkerFrame(current, "mrk_canbreak_combo", 0.7f);
		m_state.m_mrkNohitStart = CharacterTaskHelper.GetMarkerFrameTry(current, "mrk_nohit_start");
		m_state.m_mrkNohitEnd = CharacterTaskHelper.GetMarkerFrameTry(current, "mrk_nohit_end");

		// The attack-start event fires only for tasks the fight controller calls attacks, and only
		// when a handler is subscribed. It carries the type of the punch the character is sending.
		if (m_modeFight.IsAttackTask(CharacterTaskHelper.GetID(current)) && m_character.EventAttackStarted != null)
		{
			// send event
			m_character.EventAttackStarted(m_character, m_character.GetSendPunch().m_type);
		}
	}

	/// <summary>
	/// ќбработка окончани¤ таска.
	/// </summary>
	public override void OnTaskEnd(CharacterTask current)
	{
		base.OnTaskEnd(current);

		// Uses the same fight-controller test as the start event, so start and end events are
		// raised for the same set of tasks.
		if (m_modeFight.IsAttackTask(CharacterTaskHelper.GetID(current)) && m_character.EventAttackEnd != null)
		{
			// send event
			m_character.EventAttackEnd(m_character);
		}
	}
	#endregion
}
