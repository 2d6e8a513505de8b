/*
 * Drives a human character through a pluggable FSM holder, and passes itself to that holder as the
 * FSMCallback. Init only sets up the NavMeshAgent and creates no FSM, so SetFSM must attach one
 * before any target, cutter or move-point call, because those calls use m_fsm without a check.
 * Each Tick advances the FSM while the character is enabled. On the first tick after that stops,
 * it resets the FSM once, unless the character is dead. Commands become SetState calls on the
 * inherited action table, and movement is sent as scaled MoveY and MoveX values.
 */
using UnityEngine;

[AddComponentMenu("Character/AIController")]
public class AIController : CharacterStateControllerHuman, IController, FSMCallback {
	
	private float      m_reaction;
	private float      m_aggression;
	/// <summary>
	/// Holds a wrapper around the current Character or Cutter. It is null until SetTarget runs and
	/// again after ResetTarget.
	/// </summary>
	private Target     m_target = null;
	/// <summary>
	/// Set by SetDefendedCutter and also passed on to the FSM; nothing in this class clears it.
	/// </summary>
	private Cutter     m_defendedCutter = null;
	/// <summary>
	/// The holder that currently drives this character. SetFSM destroys the old holder's GameObject
	/// when a new one replaces it.
	/// </summary>
	private FSMHolder  m_fsm   = null;
    private BehaviourType  m_behaviourType = BehaviourType.Fighter;

    private UnityEngine.NavMeshAgent m_navMeshAgent;

    /// <summary>
    /// Multiplier that GetAggression applies only while the character is wounded. The default of 1
    /// leaves aggression unchanged.
    /// </summary>
    [SerializeField]
    private float m_woundAgression = 1;

    /// <summary>
    /// True while the FSM counts as reset. It starts true, so no Reset happens before the first FSM
    /// tick, and every tick of the FSM sets it back to false.
    /// </summary>
    private bool m_reset = true;
	
	// =============================================================================================
	// METHODS
    override public void Init()
    {
        base.Init();
        m_navMeshAgent = GetCharacter().GetLocomotion().GetNavMeshAgent();
        // With both flags off, the agent still plans paths but never writes its own position or
        // rotation to the transform.
        m_navMeshAgent.updatePosition = false;
        m_navMeshAgent.updateRotation = false;
        // Varies each instance: the int overload of Random.Range returns -10 to 9, so angularSpeed
        // shifts by at most 10 degrees per second. Speed shifts by a float in the range [-0.1,
        // 0.1].
        m_navMeshAgent.angularSpeed += Random.Range(-10, 10);
        m_navMeshAgent.speed += Random.Range(-0.1f, 0.1f);
    }
	
	override public void DeInit() {
		// Passing null tears down and destroys the attached holder and leaves none in its place.
		SetFSM(null);
		base.DeInit();
	}
	
	override public void    Tick() {
		base.Tick();
		
		// The (bool) cast uses Unity's object check, so a missing or destroyed holder skips the
		// tick.
		if (GetCharacter().IsEnabled() && (bool)m_fsm) {
			m_fsm.Tick(Time.deltaTime);

            m_reset = false;
        }
        else if (!m_reset)
        {
            // A dead character keeps its FSM state. m_reset is still set, so this branch does not
            // run again.
            if (!GetCharacter().GetHealth().IsDead() && (bool)m_fsm)
            {
                m_fsm.Reset();
            }
            m_reset = true;
        }
    }
	
	public void     SetFSM(FSMHolder fsm) {
		// Tears down the old holder first, so the previous FSM gets DeInit before the new one gets
		// Init. Passing in the current holder again destroys it, and the (bool) check below then
		// skips Init.
		ResetFSM();
		
		m_fsm = fsm;
		if ((bool)m_fsm) {
			m_fsm.Init(this);
		}
	}
	
	public void     ResetFSM() {
		// Unity's == also treats an already destroyed holder as null, so this check returns early
		// for it.
		if (m_fsm == null) {
			return;
		}
		
		// DeInit runs while the holder still exists, which lets its FSM finish its state and drop
		// this callback.
		m_fsm.DeInit();
		// Detached from the character's hierarchy, then its whole GameObject is destroyed at once.
		// m_fsm is not cleared here; afterwards it compares equal to null through Unity's
		// operator.
		m_fsm.transform.parent = null;
		Object.DestroyImmediate(m_fsm.gameObject);
	}
	
	// IMPLEMENT CONTROLLER ========================================================================
	public void     SetTarget(Character target) {
		// The FSM receives the target's GameObject, while GetTarget returns the wrapper built
		// here.
		m_target = new Target(target);
        m_fsm.SetTarget(target.gameObject);
	}

    public void SetTarget(Cutter target)
    {
        m_target = new Target(target);
        m_fsm.SetTarget(target.gameObject);
    }
	
	public Target   GetTarget() {
		return m_target;
	}

    public Cutter GetDefendedCutter()
    {
        return m_defendedCutter;
    }

    public void SetDefendedCutter(Cutter cutter)
    {
        m_defendedCutter = cutter;
        // Like SetTarget, this needs an attached holder because m_fsm is used without a check.
        m_fsm.SetDefendedCutter(cutter.gameObject);
    }

    public void     SetBehaviourType(BehaviourType type) {
        m_behaviourType = type;
	}

    public bool     IsFighter()
    {
        return m_behaviourType == BehaviourType.Fighter;
    }

    public bool     IsDestructor()
    {
        // Survival characters count as destructors too.
        return m_behaviourType == BehaviourType.Destructor || m_behaviourType == BehaviourType.Survival;
    }

    public bool     IsDefender()
    {
        return m_behaviourType == BehaviourType.Defender;
    }

    public bool     IsPlayerFriend()
    {
        return m_behaviourType == BehaviourType.Friendly;
    }
	
	override public void    SetMovePoint(GameObject point, bool run) {
		m_fsm.SetMovePoint(point, run);
	}

    public override void SetMovePoint(GameObject point)
    {
        m_fsm.SetMovePoint(point);
    }

	public void         SetReaction(float reaction) {
		m_reaction = reaction;
	}
	
	public float        GetReaction() {
		return m_reaction;
	}
	
	public void         SetAggression(float aggression) {
		m_aggression = aggression;
	}
	
	public float        GetAggression() {
        // Example: with m_aggression 0.5 and m_woundAgression 2, a wounded character returns 1.0
        // and an unwounded one returns 0.5.
        if (GetCharacter().GetHealth().IsWound())
        {
            return m_aggression * m_woundAgression;
        }
		return m_aggression;
	}

    public CrowdManager GetCrowdController()
    {
        return null;
    }
	
	public IController  GetController() {
		return this;
	}
	
	public Character    GetChar() {
		return GetCharacter();
	}

    public UnityEngine.NavMeshAgent GetNavMeshAgent()
    {
        return m_navMeshAgent;
    }

    // CONTROLLER ==================================================================================
    public void     Walk(float forward)
    {
        // Example: forward 1 gives MoveY 0.4 here, while Run gives 1. A negative forward gives a
        // negative MoveY.
        SetState(Action.MoveY, 0.4f * forward);
    }

    public void Run(float forward)
    {
        SetState(Action.MoveY, 1f * forward);
    }

    public void TakeWeapon()
    {
        SetState(Action.TakeUpArms, true);
    }

    public void PressTrapButton()
    {
        SetState(Action.PressTrapTipButton, true);
    }

    public void PressCutterButton()
    {
        SetState(Action.PressCutterButton, true);
    }

    public void Block()
    {
        SetState(Action.Block, true);
    }

    public void Triumph()
    {
        SetState(Action.Triumph, true);
    }

    public void Win()
    {
        SetState(Action.Win, true);
    }

    /// <summary>
    /// Dodges and strafes both write MoveX and differ only in size: ±1 for a dodge and ±0.4 for a
    /// strafe.
    /// </summary>
    public void DodgeLeft()
    {
        SetState(Action.MoveX, -1f);
    }

    public void DodgeRight()
    {
        SetState(Action.MoveX, 1f);
    }

    public void StrafeLeft()
    {
        SetState(Action.MoveX, -0.4f);
    }

    public void StrafeRight()
    {
        SetState(Action.MoveX, 0.4f);
    }
    
    public void     AttackR()
    {
        SetState(Action.AttackR, 1f);
    }

    public void     AttackUR()
    {
        SetState(Action.AttackUR, 1f);
    }

    public void     AttackDR()
    {
        SetState(Action.AttackDR, 1f);
    }

    public void     AttackL()
    {
        SetState(Action.AttackL, 1f);
    }

    public void     AttackUL()
    {
        SetState(Action.AttackUL, 1f);
    }

    public void     AttackDL()
    {
        SetState(Action.AttackDL, 1f);
    }

    public void     AttackU()
    {
        SetState(Action.AttackU, 1f);
    }

    public void     AttackD()
    {
        SetState(Action.AttackD, 1f);
    }

    public void     ResetTarget()
    {
        m_target = null;
        // Clears the target on the FSM side too, by passing null.
        m_fsm.SetTarget(null);
    }
    
    public void     DoAction(Action action)
    {
        SetState(action, true);
    }

    public override bool StateIsDisabled(Action action)
    {
        return base.StateIsDisabled(action);
    }

    public void     Eat()
    {
        throw new System.NotImplementedException();
    }

    public void     CastHealth()
    {
        throw new System.NotImplementedException();
    }

    public void     CastSpeed()
    {
        throw new System.NotImplementedException();
    }

    public void     Attack1()
    {
        throw new System.NotImplementedException();
    }

    public void     Attack2()
    {
        throw new System.NotImplementedException();
    }

    public void     Attack3()
    {
        throw new System.NotImplementedException();
    }

    public void     AttackCombo1()
    {
        throw new System.NotImplementedException();
    }

    public void     AttackCombo2()
    {
        throw new System.NotImplementedException();
    }

    public void     AttackCombo3()
    {
        throw new System.NotImplementedException();
    }

    public void     Frenzy()
    {
        throw new System.NotImplementedException();
    }

    public void     WarmUp()
    {
        throw new System.NotImplementedException();
    }

    public void     ConterAttack()
    {
        throw new System.NotImplementedException();
    }

    public void     Roar()
    {
        throw new System.NotImplementedException();
    }

    public void     AttackSpecial()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Explicit IController member that routes to the SetStatus this class inherits.
    /// </summary>
    void IController.SetStatus(Status status)
    {
        SetStatus(status);
    }
}
