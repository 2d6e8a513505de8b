/*
 * Drives a druid character. Init instantiates the druid FSM prefab, parents it under the character
 * as "default_fsm" and attaches its FSMHolder through SetFSM, which passes this controller as the
 * callback. Tick advances the FSM on each frame the character is enabled. Target and move-point
 * calls go to the holder. Movement, blocking, the two casts and the attack and combo commands map
 * to SetState on the druid's action table. The behaviour type is ignored, so all four behaviour
 * queries return false.
 */
using UnityEngine;

[AddComponentMenu("Character/DruidController")]
public class DruidController : CharacterStateControllerDruid, IController, FSMCallback
{
    private float m_reaction;
    private float m_aggression;
    /// <summary>
    /// Wrapper around the current Character target; SetTarget replaces it.
    /// </summary>
    private Target m_target = null;
    /// <summary>
    /// The attached holder. SetFSM destroys the old holder's GameObject before it stores a new one.
    /// </summary>
    private FSMHolder m_fsm = null;

    UnityEngine.NavMeshAgent m_navMeshAgent;

    // =============================================================================================
    // METHODS
    override public void Init()
    {
        base.Init();

        // Loaded synchronously by its resource path, renamed, and placed under the character's
        // transform.
        GameObject fsmPrefab = Instantiate(ResourcesProvider.LoadSync("Prefabs/AI/Druid/Druid")) as GameObject;
        fsmPrefab.name = "default_fsm";
        fsmPrefab.transform.parent = GetCharacter().GetTransform();

        // GetComponent returns null if the prefab has no FSMHolder; SetFSM's (bool) check then
        // skips Init.
        SetFSM(fsmPrefab.GetComponent<FSMHolder>());

        m_navMeshAgent = GetCharacter().GetLocomotion().GetNavMeshAgent();
        m_navMeshAgent.updatePosition = false;
        // With both flags off, the agent plans paths but never moves or rotates the transform
        // itself.
        m_navMeshAgent.updateRotation = false;
    }

    override public void DeInit()
    {
        // Passing null makes ResetFSM run DeInit on the holder and destroy it, before the base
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
        // The old FSM is finished and destroyed before the new holder is stored and initialized.
        ResetFSM();

        m_fsm = fsm;
        if ((bool)m_fsm)
        {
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
        // Detached from the character first, then its GameObject is destroyed at once; m_fsm keeps
        // the destroyed reference.
        m_fsm.transform.parent = null;
        Object.DestroyImmediate(m_fsm.gameObject);
    }

    // IMPLEMENT CONTROLLER ========================================================================
    public void SetTarget(Character target)
    {
        m_target = new Target(target);
        // Needs an attached holder. The FSM gets the GameObject, while GetTarget returns the
        // wrapper.
        m_fsm.SetTarget(target.gameObject);
    }

    public Target GetTarget()
    {
        return m_target;
    }

    /// <summary>
    /// The type is discarded, so every behaviour query below stays false whatever is passed in.
    /// </summary>
    public void SetBehaviourType(BehaviourType type)
    {

    }

    public bool IsFighter()
    {
        return false;
    }

    public bool IsDestructor()
    {
        return false;
    }

    public bool IsDefender()
    {
        return false;
    }

    public bool IsPlayerFriend()
    {
        return false;
    }

    override public void SetMovePoint(GameObject point, bool run)
    {
        m_fsm.SetMovePoint(point, run);
    }

    public override void SetMovePoint(GameObject point)
    {
        m_fsm.SetMovePoint(point);
    }

    public CrowdManager GetCrowdController()
    {
        // The druid has no crowd controller and always returns null.
        return null;
    }

    public UnityEngine.NavMeshAgent GetNavMeshAgent()
    {
        return m_navMeshAgent;
    }

    public IController GetController()
    {
        return this;
    }

    public Character GetChar()
    {
        return GetCharacter();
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
        // Returned unscaled, whatever the character's health is.
        return m_aggression;
    }

    // CONTROLLER ==================================================================================
    public void Run(float forward)
    {
        // Example: forward 1 gives MoveY 1 here and 0.4 through Walk.
        SetState(Action.MoveY, 1f * forward);
    }

    public void Walk(float forward)
    {
        SetState(Action.MoveY, 0.4f * forward);
    }

    public void StrafeRight()
    {
        // Strafes use the full MoveX value of ±1.
        SetState(Action.MoveX, 1f);
    }

    public void StrafeLeft()
    {
        SetState(Action.MoveX, -1f);
    }

    public void Block()
    {
        SetState(Action.Block, true);
    }

    public void CastHealth()
    {
        // Each cast is a one-shot flag set to true on its own action.
        SetState(Action.CastHealth, true);
    }

    public void CastSpeed()
    {
        SetState(Action.CastSpeed, true);
    }

    public void Attack1()
    {
        SetState(Action.Attack1, true);
    }

    public void Attack2()
    {
        SetState(Action.Attack2, true);
    }

    public void Attack3()
    {
        SetState(Action.Attack3, true);
    }

    public void AttackCombo1()
    {
        SetState(Action.AttackCombo1, true);
    }

    public void AttackCombo2()
    {
        SetState(Action.AttackCombo2, true);
    }

    public void AttackCombo3()
    {
        SetState(Action.AttackCombo3, true);
    }

    /// <summary>
    /// Takes the human Action enum and reports every action as enabled.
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
    public void Eat()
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

    public Cutter GetDefendedCutter()
    {
        Assert.Throw("DRUID can't defend Cutters!");
        return null;
    }

    public void SetDefendedCutter(Cutter cutter)
    {
        Assert.Throw("DRUID can't defend Cutters!");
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

    public void Roar()
    {
        throw new System.NotImplementedException();
    }

    public void ResetTarget()
    {
        throw new System.NotImplementedException();
    }

    public void AttackSpecial()
    {
        throw new System.NotImplementedException();
    }

    public void SetTarget(Cutter cutter)
    {
        throw new System.NotImplementedException();
    }

    public void DoAction(CharacterStateControllerHuman.Action action)
    {
        throw new System.NotImplementedException();
    }

    #endregion
}
