/*
 * Drives the druid boss's movement through two mode controllers, fight and dead, plus a State
 * block that it shares by reference with both through GetState. Init stores the owning
 * CharacterDruid before the base Init and then loads the punch-to-hit table for that character
 * type. Each started task refreshes the combo-break and no-hit marker frames. Attack tasks of the
 * fight mode raise the character's attack start and end events.
 */
using UnityEngine;

public class CharacterLocomotionDruid : CharacterLocomotion
{
	[SerializeField]
	CharacterModeControllerDruidDead m_modeDead;
	[SerializeField]
	CharacterModeControllerDruidFight m_modeFight;
	[SerializeField]
	State m_state;
	
	/// <summary>
	/// Every field is NonSerialized, so the whole State is filled at runtime. The mode controllers
	/// hold this same object as m_ls and read and write it directly.
	/// </summary>
	[System.Serializable]
	public class State
	{
		[System.NonSerialized]
		public PunchToHitInfo m_punchToHitInfo;
		[System.NonSerialized]
		public float m_mrkLastStep = -1f;
		[System.NonSerialized]
		public int m_mrkStepIndex = 0;
		[System.NonSerialized]
		public Transform m_leftLeg;
		[System.NonSerialized]
		public Transform m_rightLeg;
    [System.NonSerialized]
    public bool m_hitImmune;
    [System.NonSerialized]
		public float m_mrkDustFallDown = -1f;
    [System.NonSerialized]
    public int m_fallEffectId = -1;
    [System.NonSerialized]
    public float m_mrkCanBreakCombo = -1f;
    [System.NonSerialized]
    public float m_mrkNohitStart = -1f;
    [System.NonSerialized]
    public float m_mrkNohitEnd = -1f;
	};

	CharacterDruid m_character;

	protected override void CreateModeControllers()
	{
		// Fight comes first, and StateIsAttacking and StateIsStanding scan this array in this
		// order. Each controller is initialized with this locomotion and takes the character and
		// State from it.
		m_modeControllers = new CharacterModeController[2] { m_modeFight, m_modeDead };
		foreach (CharacterModeController mc in m_modeControllers)
			mc.Init(this);

    m_state.m_fallEffectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustCharacterFallBG");
    // These toe bones are compared by height in PlayStepSound to choose which foot gets the
    // footstep dust.
    m_state.m_leftLeg = Utils.FindChildRecursive(transform, "LeftToeBase");
    m_state.m_rightLeg = Utils.FindChildRecursive(transform, "RightToeBase");
  }

	public CharacterDruid GetCharacter()
	{
		return m_character;
	}

	protected override Character GetCharacterInside()
	{
		return GetCharacter();
	}

	public CharacterModeControllerDruid GetActiveModeController()
	{
		return base.GetActiveModeController() as CharacterModeControllerDruid;
	}

	public CharacterModeControllerDruidDead GetModeDead()
	{
		return m_modeDead;
	}

	public CharacterModeControllerDruidFight GetModeFight()
	{
		return m_modeFight;
	}

	public CharacterLocomotionDruid.State GetState()
	{
		return m_state;
	}

	public override void Init()
	{
		// The character is assigned before base.Init so that GetCharacter already returns it
		// during the base setup.
		m_character = GetComponent<CharacterDruid>();
		base.Init();
		m_state.m_punchToHitInfo = Singleton<CharacterLocomotionManager>.Instance.GetPunchToHitInfo(GetCharacter().GetCharacterType());
	}

	public bool StateIsAttacking()
	{
		// Returns true if any mode controller classifies the dispatcher's current task as an
		// attack. The cast assumes every entry is a CharacterModeControllerDruid.
		int currentID = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController mc in m_modeControllers)
		{
			CharacterModeControllerDruid dc = mc as CharacterModeControllerDruid;
			if (dc.IsAttackTask(currentID))
			{
				return true;
			}
		}
		return false;
	}

	public bool StateIsStanding()
	{
		int currentID = m_dispather.GetCurrentTaskID();
		foreach (CharacterModeController mc in m_modeControllers)
		{
			CharacterModeControllerDruid dc = mc as CharacterModeControllerDruid;
			if(dc.IsStandTask(currentID))
			{
				return true;
			}
		}
		return false;
	}

	public override void OnTaskStarted(CharacterTask current)
	{
		base.OnTaskStarted(current);
		
    // The combo-break marker is read with 0.7 as its fallback value, while the no-hit markers use
    // the Try form without one.
    m_state.m_mrkCanBreakCombo = CharacterTaskHelper.GetMarkerFrame(current, "mrk_canbreak_combo", 0.7f);
    m_state.m_mrkNohitStart = CharacterTaskHelper.GetMarkerFrameTry(current, "mrk_nohit_start");
    m_state.m_mrkNohitEnd = CharacterTaskHelper.GetMarkerFrameTry(current, "mrk_nohit_end");

    if (m_modeFight.IsAttackTask(CharacterTaskHelper.GetID(current)))
    {
      // The null check skips the event when nothing is subscribed. The punch type sent is whatever
      // GetSendPunch holds at task start.
      if (GetCharacter().EventAttackStarted != null)
        GetCharacter().EventAttackStarted(GetCharacter(), GetCharacter().GetSendPunch().m_type);
    }
  }

	public override void OnTaskEnd(CharacterTask current)
	{
		base.OnTaskEnd(current);

		if (m_modeFight.IsAttackTask(CharacterTaskHelper.GetID(current)))
		{
      if (GetCharacter().EventAttackEnd != null)
        GetCharacter().EventAttackEnd(GetCharacter());
    }
	}
}
