using System;
using UnityEngine;

/// <summary>
/// Berserker locomotion class (that's how CharacterTasksDispatcher moves).
/// </summary>
public class CharacterLocomotionBerserker : CharacterLocomotion
{
    /// <summary>
    /// Current locomotion state.
    /// </summary>
    [Serializable]
    public class State
    {
        #region Public fields.

        [NonSerialized] public PunchToHitInfo m_punchToHitInfo;

        [NonSerialized] public float m_mrkLastStep = -1;
        [NonSerialized] public int   m_mrkStepIndex;

        [NonSerialized] public float m_mrkDustFallDown = -1;
        [NonSerialized] public Transform m_leftLeg;
        [NonSerialized] public Transform m_rightLeg;
        [NonSerialized] public int m_fallEffectId = -1;

        [NonSerialized] public bool m_hitImmune;

        [NonSerialized] public float m_mrkCanBreakCombo = -1;
        [NonSerialized] public float m_mrkNohitStart = -1;
        [NonSerialized] public float m_mrkNohitEnd = -1;

        #endregion
    }

    /// <summary>
    /// Blank controller that corresponds to the Dead state.
    /// </summary>
    [SerializeField]
    private CharacterModeControllerBerserkerDead  m_modeDead;
    /// <summary>
    /// Controller corresponding to battle mode.
    /// </summary>
    [SerializeField]
    private CharacterModeControllerBerserkerFight m_modeFight;
    /// <summary>
    /// Controller used when a character is a part of a QTE.
    /// </summary>
    [SerializeField]
    private CharacterModeControllerBerserkerQTE   m_modeQTE;
    /// <summary>
    /// Character state.
    /// </summary>
    [SerializeField]
    private State m_state;

    /// <summary>
    /// Cached "berserker" component.
    /// </summary>
    private CharacterBerserker  m_character;

    protected override void CreateModeControllers()
    {
        // Array is indexed by mode type, so every Type below Number needs a serialized controller
        // or Init fails on null.
        m_modeControllers    = new CharacterModeController[(int)CharacterModeControllerBerserker.Type.Number];

        m_modeControllers[(int)CharacterModeControllerBerserker.Type.QTE  ] = m_modeQTE;
        m_modeControllers[(int)CharacterModeControllerBerserker.Type.Dead ] = m_modeDead;
        m_modeControllers[(int)CharacterModeControllerBerserker.Type.Fight] = m_modeFight;

        foreach (CharacterModeController controller in m_modeControllers)
        {
            controller.Init(this);
        }

        // Leg bones are found by name; PlayStepSound needs both to exist.
        m_state.m_fallEffectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustCharacterFallBG");
        m_state.m_leftLeg      = Utils.FindChildRecursive(transform, "LeftToeBase");
        m_state.m_rightLeg     = Utils.FindChildRecursive(transform, "RightToeBase");
    }

    /// <summary>
    /// Gets berserker.
    /// </summary>
    /// <returns> CharacterBerserker.</returns>
    public CharacterBerserker GetCharacter()
    {
        return m_character;
    }
    /// <summary>
    /// CharacterBase.
    /// </summary>
    /// <returns> CharacterBase.</returns>
    protected override Character GetCharacterInside()
    {
        return GetCharacter();
    }

    /// <summary>
    /// Gets the character moves of the level that must be dispatched by current mode
    /// controller.
    /// </summary>
    /// <returns>CharacterModeControllerBerserker</returns>
    public CharacterModeControllerBerserker GetActiveModeController()
    {
        return base.GetActiveModeController() as CharacterModeControllerBerserker;
    }

    /// <summary>
    /// Gets controller that corresponds to the Dead state.
    /// </summary>
    /// <returns>CharacterModeControllerBerserkerDead</returns>
    public CharacterModeControllerBerserkerDead GetModeDead()
    {
        return m_modeDead;
    }

    /// <summary>
    /// Gets fight mode.
    /// </summary>
    /// <returns>CharacterModeControllerBerserkerFight</returns>
    public CharacterModeControllerBerserkerFight GetModeFight()
    {
        return m_modeFight;
    }

    /// <summary>
    /// QTE mode dispatcher.
    /// </summary>
    /// <returns>CharacterModeControllerBerserkerQTE</returns>
    public CharacterModeControllerBerserkerQTE GetModeQTE()
    {
        return m_modeQTE;
    }

    /// <summary>
    /// Gets state.
    /// </summary>
    /// <returns>Current state.</returns>
    public State GetState()
    {
        return m_state;
    }

    /// <summary>
    /// m_character must be set before base.Init, which creates mode controllers that read it
    /// through GetCharacter.
    /// </summary>
    public override void Init()
    {
        //must be before base.Init()
        m_character = GetComponent<CharacterBerserker>();

        base.Init();
        m_state.m_punchToHitInfo = Singleton<CharacterLocomotionManager>.Instance.GetPunchToHitInfo(GetCharacter().GetCharacterType());
    }

    public override void LateTick()
    {
        base.LateTick();

        // QTE gets its late tick only while active.
        if (GetModeQTE().IsActive())
        {
            GetModeQTE().LateTick();
        }
    }

    /// <summary>
    /// Determines whether state is attacking.
    /// </summary>
    /// <returns>Yes, I am attacking!</returns>
    public bool StateIsAttacking()
    {
        // True if any mode, active or not, claims the current task id.
        int taskID = m_dispather.GetCurrentTaskID();

        foreach (CharacterModeController elem in m_modeControllers)
        {
            CharacterModeControllerBerserker controller = elem as CharacterModeControllerBerserker;

            if (controller.IsAttackTask(taskID))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Determines whether state is standing.
    /// </summary>
    /// <returns>Yes, I am standing!</returns>
    public bool StateIsStanding()
    {
        int taskID = m_dispather.GetCurrentTaskID();

        foreach (CharacterModeController elem in m_modeControllers)
        {
            CharacterModeControllerBerserker controller = elem as CharacterModeControllerBerserker;

            if (controller.IsStandTask(taskID))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Determines whether state is frenzy.
    /// </summary>
    /// <returns>True if the current task is a frenzy task of any mode.</returns>
    public virtual bool StateIsFrenzy()
    {
        int taskID = m_dispather.GetCurrentTaskID();

        foreach (CharacterModeController elem in m_modeControllers)
        {
            CharacterModeControllerBerserker controller = elem as CharacterModeControllerBerserker;

            if (controller.IsFrenzyTask(taskID))
                return true;
        }
        return false;
    }

    public virtual bool StateIsWarmingUp()
    {
        int taskID = m_dispather.GetCurrentTaskID();

        foreach (CharacterModeController elem in m_modeControllers)
        {
            CharacterModeControllerBerserker controller = elem as CharacterModeControllerBerserker;

            if (controller.IsWarmingUpTask(taskID))
                return true;
        }
        return false;
    }

    public override void OnTaskStarted(CharacterTask current)
    {
        base.OnTaskStarted(current);

        // Without the marker the combo break point defaults to 0.7.
        m_state.m_mrkCanBreakCombo = CharacterTaskHelper.GetMarkerFrame(current, "mrk_canbreak_combo", 0.7f);
        m_state.m_mrkNohitStart    = CharacterTaskHelper.GetMarkerFrameTry(current, "mrk_nohit_start");
        m_state.m_mrkNohitEnd      = CharacterTaskHelper.GetMarkerFrameTry(current, "mrk_nohit_end");

        //attack event
        if (GetModeFight().IsAttackTask(CharacterTaskHelper.GetID(current)))
        {
            if (GetCharacter().EventAttackStarted != null)
                GetCharacter().EventAttackStarted(GetCharacter(), GetCharacter().GetSendPunch().m_type);
        }
    }

    public override void OnTaskEnd(CharacterTask current)
    {
        base.OnTaskEnd(current);

        if (GetModeFight().IsAttackTask(CharacterTaskHelper.GetID(current)))
        {
            if (GetCharacter().EventAttackEnd != null)
                GetCharacter().EventAttackEnd(GetCharacter());
        }
    }
}
