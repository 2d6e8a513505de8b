/*
 * Drives a lion character. Init instantiates the lion FSM prefab, parents it under the character
 * and attaches its FSMHolder through SetFSM, which passes this controller as the callback. Tick
 * advances the FSM on each frame the character is enabled and has no reset step for when it is
 * disabled. Target and move-point calls go to the holder. Walk, Run, Roar and Eat map to SetState
 * on the lion's action table, and all four behaviour-type queries return false.
 */
using UnityEngine;

[AddComponentMenu("Character/AILionController")]
public class AILionController : CharacterStateControllerLion, IController, FSMCallback
{
    private float m_reaction;
    private float m_aggression;
    /// <summary>
    /// Wrapper around the current Character target; null until SetTarget runs and again after
    /// ResetTarget.
    /// </summary>
    private Target m_target = null;
    /// <summary>
    /// The attached holder; Init assigns it, and DeInit destroys it and sets it to null.
    /// </summary>
    private FSMHolder m_fsm = null;
    private UnityEngine.NavMeshAgent m_navMeshAgent;


    // =============================================================================================
    // METHODS
    override public void Init()
    {
        base.Init();


        // The prefab is loaded synchronously by its resource path. The instance is renamed
        // "lion_fsm" and becomes a child of the character's transform, so it sits in the
        // character's hierarchy.
        GameObject fsmPrefab = Instantiate(ResourcesProvider.LoadSync("Prefabs/AI/Lion/Lion")) as GameObject;
        fsmPrefab.name = "lion_fsm";
        fsmPrefab.transform.parent = GetCharacter().GetTransform();

        // GetComponent returns null if the prefab has no FSMHolder; SetFSM's (bool) check then
        // skips Init.
        SetFSM(fsmPrefab.GetComponent<FSMHolder>());

        m_navMeshAgent = GetCharacter().GetLocomotion().GetNavMeshAgent();
        // With both flags off, the agent plans paths but never moves or rotates the transform
        // itself.
        m_navMeshAgent.updatePosition = false;
        m_navMeshAgent.updateRotation = false;
    }

    override public void DeInit()
    {
        // SetFSM(null) runs ResetFSM, so the holder gets DeInit and is destroyed before the base
        // class deinitializes.
        SetFSM(null);
        base.DeInit();
    }

    override public void Tick()
    {
        base.Tick();

        if (GetCharacter().IsEnabled())
        {
            // m_fsm is used without a check here, so Init must already have attached a holder.
            m_fsm.Tick(Time.deltaTime);
        }
    }

    public void SetFSM(FSMHolder fsm)
    {
        // The previous holder gets DeInit and is destroyed before the new one is stored and
        // initialized.
        ResetFSM();

        m_fsm = fsm;
        if ((bool)m_fsm)
        {
            // This controller is handed in as the FSMCallback.
            m_fsm.Init(this);
        }
    }

    public void ResetFSM()
    {
        // Unity's == also matches an already destroyed holder, so this check returns early for it.
        if (m_fsm == null)
        {
            return;
        }

        m_fsm.DeInit();
        // Detached from the character first, then destroyed at once together with its GameObject;
        // m_fsm itself is left as it is.
        m_fsm.transform.parent = null;
        Object.DestroyImmediate(m_fsm.gameObject);
    }

    // IMPLEMENT CONTROLLER ========================================================================
    public void ResetTarget()
    {
        m_target = null;
        // Clears the target on the FSM side as well, by passing null.
        m_fsm.SetTarget(null);
    }

    public void SetTarget(Character target)
    {
        m_target = new Target(target);
        // The FSM gets the target's GameObject, while GetTarget returns the wrapper built here.
        m_fsm.SetTarget(target.gameObject);
    }

    override public void SetMovePoint(GameObject point, bool run)
    {
        m_fsm.SetMovePoint(point, run);
    }

    public override void SetMovePoint(GameObject point)
    {
        m_fsm.SetMovePoint(point);
    }

    public Target GetTarget()
    {
        return m_target;
    }

    public Character GetChar()
    {
        return GetCharacter();
    }

    public UnityEngine.NavMeshAgent GetNavMeshAgent()
    {
        return m_navMeshAgent;
    }

    public IController GetController()
    {
        return this;
    }

    public void SetReaction(float reaction)
    {
        m_reaction = reaction;
    }

    public float GetReaction()
    {
        return m_reaction;
    }

    public void SetAggression(float aggression)
    {
        m_aggression = aggression;
    }

    public float GetAggression()
    {
        // Returned unscaled; this controller has no wound multiplier.
        return m_aggression;
    }

    public bool     IsFighter()
    {
        return false;
    }

    public bool     IsDestructor()
    {
        return false;
    }

    public bool     IsDefender()
    {
        return false;
    }

    public bool     IsPlayerFriend()
    {
        return false;
    }

    // CONTROLLER ==================================================================================
    public void Walk(float forward)
    {
        // Example: forward 1 gives MoveY 0.4, and Run with the same input gives 1.
        SetState(Action.MoveY, 0.4f * forward);
    }

    public void Roar()
    {
        // Roaring maps to the lion's AggressiveGrowl action.
        SetState(Action.AggressiveGrowl, true);
    }

    public void Run(float forward)
    {
        SetState(Action.MoveY, 1f * forward);
    }

    public void Eat()
    {
        SetState(Action.Eating, true);
    }

    /// <summary>
    /// Takes the human Action enum, not this class's own, and reports every action as enabled.
    /// </summary>
    public bool StateIsDisabled(CharacterStateControllerHuman.Action action)
    {
        return false;
    }

    void IController.SetStatus(Status status)
    {
        // Explicit IController member that routes to the inherited SetStatus.
        SetStatus(status);
    }

    #region Character Controller
    public void SetBehaviourType(BehaviourType type)
    {
        throw new System.NotImplementedException();
    }

    public void SetTarget(Cutter cutter)
    {
        throw new System.NotImplementedException();
    }

    public CrowdManager GetCrowdController()
    {
        throw new System.NotImplementedException();
    }

    public Cutter GetDefendedCutter()
    {
        throw new System.NotImplementedException();
    }

    public void SetDefendedCutter(Cutter cutter)
    {
        throw new System.NotImplementedException();
    }

    public void StrafeRight()
    {
        throw new System.NotImplementedException();
    }

    public void StrafeLeft()
    {
        throw new System.NotImplementedException();
    }

    public void Block()
    {
        throw new System.NotImplementedException();
    }

    public void CastHealth()
    {
        throw new System.NotImplementedException();
    }

    public void CastSpeed()
    {
        throw new System.NotImplementedException();
    }

    public void Attack1()
    {
        throw new System.NotImplementedException();
    }

    public void Attack2()
    {
        throw new System.NotImplementedException();
    }

    public void Attack3()
    {
        throw new System.NotImplementedException();
    }

    public void AttackCombo1()
    {
        throw new System.NotImplementedException();
    }

    public void AttackCombo2()
    {
        throw new System.NotImplementedException();
    }

    public void AttackCombo3()
    {
        throw new System.NotImplementedException();
    }

    public void AttackR()
    {
        throw new System.NotImplementedException();
    }

    public void AttackDR()
    {
        throw new System.NotImplementedException();
    }

    public void AttackUR()
    {
        throw new System.NotImplementedException();
    }

    public void AttackL()
    {
        throw new System.NotImplementedException();
    }

    public void AttackDL()
    {
        throw new System.NotImplementedException();
    }

    public void AttackUL()
    {
        throw new System.NotImplementedException();
    }

    public void AttackU()
    {
        throw new System.NotImplementedException();
    }

    public void AttackD()
    {
        throw new System.NotImplementedException();
    }

    public void DodgeRight()
    {
        throw new System.NotImplementedException();
    }

    public void DodgeLeft()
    {
        throw new System.NotImplementedException();
    }

    public void PressTrapButton()
    {
        throw new System.NotImplementedException();
    }

    public void PressCutterButton()
    {
        throw new System.NotImplementedException();
    }

    public void TakeWeapon()
    {
        throw new System.NotImplementedException();
    }

    public void Win()
    {
        throw new System.NotImplementedException();
    }

    public void Frenzy()
    {
        throw new System.NotImplementedException();
    }

    public void WarmUp()
    {
        throw new System.NotImplementedException();
    }

    public void ConterAttack()
    {
        throw new System.NotImplementedException();
    }

    public void AttackSpecial()
    {
        throw new System.NotImplementedException();
    }

    public void DoAction(CharacterStateControllerHuman.Action action)
    {
        throw new System.NotImplementedException();
    }
    #endregion
}
