/*
 * Drives the boss's animation tasks through three mode controllers assigned in the inspector
 * (fight, dead and QTE) and keeps per-instance runtime data in a State object. The state queries
 * read the dispatcher's current task id and ask each mode whether that id belongs to a category,
 * returning true on the first match. When a task starts, it reads marker frames into State. For
 * fight-mode attack tasks it raises the character's attack start and attack end events. Init
 * caches the CharacterKolhid before base.Init runs, then loads punch-to-hit data for the character
 * type.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class CharacterLocomotionKolhid : CharacterLocomotion
{
	[Serializable]
	public class State
	{
		[NonSerialized]
		public PunchToHitInfo m_punchToHitInfo;

		[NonSerialized]
		public int m_mrkStepIndex;
		[NonSerialized]
		public float m_mrkLastStep = -1;
		
		[NonSerialized]
		public float m_startFade = -1;
		
		[NonSerialized]
		public bool m_fadeInBreath;
		
		[NonSerialized]
		public bool m_fadeOutBreath;
		
		[NonSerialized]
		public bool m_breath;

		[NonSerialized]
		public Transform m_leftLeg;
		
		[NonSerialized]
		public Transform m_rightLeg;

		[NonSerialized]
		public float m_mrkDustFallDown = -1;
		
		[NonSerialized]
		public int m_fallEffectId = -1;

		[NonSerialized]
		public bool m_hitImmune;

		[NonSerialized]
		public float m_mrkCanBreakCombo = -1;

		[NonSerialized]
		public float m_mrkNohitStart = -1;

		[NonSerialized]
		public float m_mrkNohitEnd = -1;
	}

	[SerializeField]
	CharacterModeControllerKolhidDead	m_modeDead;
	
	[SerializeField]
	CharacterModeControllerKolhidFight	m_modeFight;
	
	[SerializeField]
	CharacterModeControllerKolhidQTE	m_modeQTE;

	[SerializeField]
	State				m_state;

	CharacterKolhid		m_character;

	protected override void CreateModeControllers()
	{
		// The index order (0 fight, 1 dead, 2 QTE) fixes the order in which the StateIs queries
		// scan. All three inspector fields must be assigned, because each entry is initialized
		// with this locomotion.
		m_modeControllers = new CharacterModeController[3];
		
		m_modeControllers[2] = m_modeQTE;
		m_modeControllers[1] = m_modeDead;
		m_modeControllers[0] = m_modeFight;
		
		foreach (var mode in m_modeControllers)
		{
			mode.Init(this);
		}

		// The effect id and the toe bones are looked up once by name here and kept in State.
		m_state.m_fallEffectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustCharacterFallBG");
		m_state.m_leftLeg = Utils.FindChildRecursive(transform, "LeftToeBase");
		m_state.m_rightLeg = Utils.FindChildRecursive(transform, "RightToeBase");
	}

	public CharacterKolhid GetCharacter()
	{
		return m_character;
	}
	
	protected override Character GetCharacterInside()
	{
		return GetCharacter();
	}

	/// <summary>
	/// Hides the base method. The cast yields null if the active controller is not a Kolhid mode.
	/// </summary>
	public new CharacterModeControllerKolhid GetActiveModeController()
	{
		return base.GetActiveModeController() as CharacterModeControllerKolhid;
	}

	public CharacterModeControllerKolhidDead GetModeDead()
	{
		return m_modeDead;
	}

	public CharacterModeControllerKolhidFight GetModeFight()
	{
		return m_modeFight;
	}

	public CharacterModeControllerKolhidQTE GetModeQTE()
	{
		return m_modeQTE;
	}

	public State GetState()
	{
		return m_state;
	}

	public override void Init()
	{	
		// Cached before base.Init, so anything the base initialization reaches through
		// GetCharacterInside finds it set.
		m_character = GetComponent<CharacterKolhid>();

		base.Init();

		// The punch-to-hit data is chosen by this character's type, which is why the character is
		// cached first.
		m_state.m_punchToHitInfo = Singleton<CharacterLocomotionManager>.Instance.GetPunchToHitInfo(GetCharacter().GetCharacterType());
	}		

	public override void LateTick()
	{
		base.LateTick();
		// The QTE mode gets its late tick only while it is the active mode.
		if (GetModeQTE().IsActive())
			GetModeQTE().LateTick();

	}
	
	/// <summary>
	/// Returns true if any mode claims the current task id as an attack. The same scan backs the
	/// standing, frenzy and warm-up queries below.
	/// </summary>
	public bool StateIsAttacking()
	{
		int taskId = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController controller in m_modeControllers)
		{
			CharacterModeControllerKolhid mode = controller as CharacterModeControllerKolhid;
			if (mode.IsAttackTask(taskId))
			{
				return true;
			}
		}

		return false;
	}

	public bool StateIsStanding()
	{
		int taskId = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController controller in m_modeControllers)
		{
			CharacterModeControllerKolhid mode = controller as CharacterModeControllerKolhid;
			if (mode.IsStandTask(taskId))
			{
				return true;
			}
		}

		return false;
	}

	public virtual bool StateIsFrenzy()
	{
		int taskId = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController controller in m_modeControllers)
		{
			CharacterModeControllerKolhid mode = controller as CharacterModeControllerKolhid;
			if (mode.IsFrenzyTask(taskId))
			{
				return true;
			}
		}

		return false;
	}

	public virtual bool StateIsWarmingUp()
	{
		int taskId = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController controller in m_modeControllers)
		{
			CharacterModeControllerKolhid mode = controller as CharacterModeControllerKolhid;
			if (mode.IsWarmingUpTask(taskId))
			{
				return true;
			}
		}
		
		return false;
	}

	public override void OnTaskStarted(CharacterTask current)
	{
		base.OnTaskStarted(current);

		// A missing can-break-combo marker falls back to 0.7. The no-hit markers use the Try
		// lookup and are stored exactly as returned.
		m_state.m_mrkCanBreakCombo = CharacterTaskHelper.GetMarkerFrame(current, "mrk_canbreak_combo", 0.7f);
		m_state.m_mrkNohitStart = CharacterTaskHelper.GetMarkerFrameTry(current, "mrk_nohit_start");
		m_state.m_mrkNohitEnd = CharacterTaskHelper.GetMarkerFrameTry(current, "mrk_nohit_end");

		// Only attack tasks of the fight mode fire the event, carrying the current send-punch
		// type. The null check skips it when nothing is subscribed.
		if (m_modeFight.IsAttackTask(CharacterTaskHelper.GetID(current)) && GetCharacter().EventAttackStarted != null)
		{
			GetCharacter().EventAttackStarted(GetCharacter(), GetCharacter().GetSendPunch().m_type);
		}
	}

	public override void OnTaskEnd(CharacterTask current)
	{
		base.OnTaskEnd(current);

		// The end event fires under the same fight-mode attack test, so each start is matched by
		// an end.
		if (m_modeFight.IsAttackTask(CharacterTaskHelper.GetID(current)) && GetCharacter().EventAttackEnd != null)
		{
			GetCharacter().EventAttackEnd(GetCharacter());
		}
	}
}
