/*
 * Runs a Kolhid character from a state machine. Init loads the Kolhid AI prefab, parents it under
 * the character and hands its FSMHolder to SetFSM, which initialises it with this controller as
 * its callback. Each Tick forwards the frame time to the holder while the character is enabled,
 * and targets and move points set here are passed straight on. The action methods turn the
 * machine's commands into SetState calls, and DeInit destroys the holder before the base teardown.
 */
using UnityEngine;

[AddComponentMenu("Character/KolhidController")]
public partial class KolhidController : CharacterStateControllerKolhid, IController, FSMCallback
{
    private float m_reaction;
    private float m_aggression;
    private Target m_target;

    private FSMHolder m_fsm;
    private NavMeshAgent m_navMeshAgent;

    public override void Init()
    {
        base.Init();

        // The prefab is cloned, so each Init gets its own holder object, which ResetFSM later
        // destroys.
        GameObject fsm_desc = Instantiate( ResourcesProvider.LoadSync( "Prefabs/AI/Kolhid/Kolhid" ) ) as GameObject;
        fsm_desc.name = "default_fsm";
        fsm_desc.transform.parent = GetCharacter().GetTransform();
        SetFSM( fsm_desc.GetComponent<FSMHolder>() );

        m_navMeshAgent = GetCharacter().GetLocomotion().GetNavMeshAgent();
        // With both updates off, the agent does not move or turn the character's transform itself.
        m_navMeshAgent.updatePosition = false;
        m_navMeshAgent.updateRotation = false;
    }

    public override void DeInit()
    {
        // Passing null makes SetFSM destroy the current holder and install none.
        SetFSM( null );
        base.DeInit();
    }

    public override void Tick()
    {
        base.Tick();
        // A disabled character keeps the base controller ticking but does not advance the machine.
        if( GetCharacter().IsEnabled() )
            m_fsm.Tick( Time.deltaTime );
    }

    public void SetFSM( FSMHolder fsm )
    {
        // Any previous holder is deinitialised and destroyed before the replacement is stored.
        ResetFSM();

        m_fsm = fsm;
        // Unity's overloaded boolean test treats a destroyed holder the same as null.
        if( m_fsm )
        {
            m_fsm.Init( this );
        }
    }

    public void ResetFSM()
    {
        if( m_fsm == null )
            return;

        m_fsm.DeInit();
        // The holder's object is taken out of the character's hierarchy before it is destroyed
        // immediately.
        m_fsm.transform.parent = null;
        DestroyImmediate( m_fsm.gameObject );
    }

    public NavMeshAgent GetNavMeshAgent()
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
    public new void SetTarget( Character target )
    {
        // The wrapper is kept for GetTarget, while the machine receives only the target's
        // GameObject.
        m_target = new Target( target );
        m_fsm.SetTarget( target.gameObject );
    }
    public Target GetTarget()
    {
        return m_target;
    }
    public void SetReaction( float reaction )
    {
        m_reaction = reaction;
    }
    public float GetReaction()
    {
        return m_reaction;
    }
    public void SetAggression( float aggression )
    {
        m_aggression = aggression;
    }
    public float GetAggression()
    {
        return m_aggression;
    }
    public new bool IsFighter()
    {
        return false;
    }
    public new bool IsDestructor()
    {
        return false;
    }
    public new bool IsDefender()
    {
        return false;
    }
    public new bool IsPlayerFriend()
    {
        return false;
    }
    public override void SetMovePoint( GameObject point, bool run )
    {
        m_fsm.SetMovePoint( point, run );
    }
    public override void SetMovePoint( GameObject point )
    {
        m_fsm.SetMovePoint( point );
    }

    public void Walk( float forward )
    {
        // Forward input is scaled down: a forward of 1.0 sets MoveY to 0.4, and -1.0 sets -0.4.
        SetState( Action.MoveY, 0.4f * forward );
    }
    public void StrafeRight()
    {
        SetState( Action.MoveX, 1.0f );
    }
    public void StrafeLeft()
    {
        SetState( Action.MoveX, -1.0f );
    }
    public void Block()
    {
        SetState( Action.Block, true );
    }
    public void Attack1()
    {
        SetState( Action.Attack1, true );
    }
    public void AttackCombo1()
    {
        SetState( Action.AttackCombo1, true );
    }
    public void AttackCombo2()
    {
        SetState( Action.AttackCombo2, true );
    }
    public void AttackCombo3()
    {
        SetState( Action.AttackCombo3, true );
    }
    public void Frenzy()
    {
        SetState( Action.Frenzy, true );
    }
    public void WarmUp()
    {
        SetState( Action.LimperingUp, true );
    }
    public void ConterAttack()
    {
        SetState( Action.CounterAttack, true );
    }
    public void AttackSpecial()
    {
        SetState( Action.Special, true );
    }
    public bool StateIsDisabled( CharacterStateControllerHuman.Action action )
    {
        return false;
    }
    public void SetBehaviourType( BehaviourType type )
    {
    }
    public CrowdManager GetCrowdController()
    {
        return null;
    }
    public Cutter GetDefendedCutter()
    {
        // Kolhid cannot defend cutters, so both cutter accessors call Assert.Throw, and the null
        // return is reached only if that call returns.
        Assert.Throw( "KOLHID can't defend Cutters!" );
        return null;
    }
    public void SetDefendedCutter( Cutter cutter )
    {
        Assert.Throw( "KOLHID can't defend Cutters!" );
    }

    void IController.SetStatus( Status status )
    {
        SetStatus(status);   
    }
}
