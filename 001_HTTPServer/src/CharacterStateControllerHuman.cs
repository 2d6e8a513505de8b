/*
 * Collects per-frame action values (movement, attacks, block, entries and others) for a human
 * character, in float arrays indexed by Action. Tick rebuilds the values in a fixed order: it
 * reports changes of loop actions in real-time multiplayer, clears the frame's values, then copies
 * force states in. Offline, SetState keeps each action's largest-magnitude value for the frame. In
 * real-time multiplayer, SetState never writes m_states: loop actions are marked and reported on
 * change, other actions are raised through EventSetState at once, and dolls ignore SetState.
 * Readers query values through State and its shortcuts. GetActiveStates packs the positive ones
 * into bytes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStateControllerHuman : CharacterStateController
{
	public enum Action
	{
		MoveX,
		MoveY,
		
		AttackUR,
		AttackR,
		AttackDR,
		AttackD,
		AttackDL,
		AttackL,
		AttackUL,
		AttackU,
		AttackHold,
		AttackUPrioritized,
		AttackDPrioritized,
		
		Block,
		
		TakeUpArms,
		TakeUpDblArms,
		TakeUpPotion,
		TakeUpMoneyPack,
		
		PressCutterButton,

		Triumph,
		Win,

		EntryStandard,
		EntrySure,
		EntryEnergetic,
		EntryEnergeticDead,
		EntryTimid,

		LongActive,
		LongActive2,
		LongActive3,

		FunnyWalkWarmUp,
		FunnyWalkHelmetFrenzy,
		FunnyRunStumble,

		PressTrapTipButton,
		PressTap,
	    
		Number
	}

	CharacterHuman		m_character;

	/// <summary>
	/// The values readers see this frame. They are cleared every Tick before force states are
	/// copied in.
	/// </summary>
	float[] 			m_states			= new float[(int)Action.Number];
	/// <summary>
	/// Copied into m_states at the start of each Tick. They are cleared afterwards, except loop
	/// actions in multiplayer, which persist until changed.
	/// </summary>
	float[] 			m_forceStates		= new float[(int)Action.Number];
	bool[] 				m_disableStates		= new bool[(int)Action.Number];

	/// <summary>
	/// m_statesMark holds loop-action values marked since the last Tick. m_statesPrev holds what
	/// was seen last Tick, so CheckStatesChanges can fire only on a change.
	/// </summary>
	float[] 			m_statesPrev		= new float[(int)Action.Number];
	float[] 			m_statesMark		= new float[(int)Action.Number];

	bool 				m_isDoll;
	
	public event System.Action<CharacterStateControllerHuman, Action, float> EventSetState;

	////////////////////////////
	public virtual void DeInit()
	{
		m_character = null;
		EventSetState = null;
	}

	public void SetIsDoll(bool isDoll)
	{
		m_isDoll = isDoll;
	}

	public bool IsDoll()
	{
		return m_isDoll;
	}
	
	void ApplyForceStates()
	{
		bool mp = SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode();

		for(int i=0;i<(int)Action.Number;i++)
		{
			// In multiplayer, SetState does not write m_states, so this copy is where m_states
			// gets its values in that mode.
			m_states[i] = m_forceStates[i];

			if(mp)
			{
				if(IsLoopAction(i))
				{
					continue;
				}
			}

			m_forceStates[i] = 0.0f;
		}
	}
	
	public static int GetActionByName( string name )
	{
		// Linear search over enum names. For an unknown name it calls Assert.Throw, and the line
		// after that returns Action.Number.
		for( Action i = 0; i < Action.Number; ++i )
			if( i.ToString() == name )
				return (int)i;
		
		Assert.Throw("Unknown action name '"+name+"'!");
		return (int)Action.Number;
	}
	
	static public int GetActionNumber()
	{
		return (int)Action.Number;
	}

	public CharacterHuman GetCharacter()
	{
		return m_character;
	}

	protected override Character GetCharacterInside()
	{
		return GetCharacter();
	}

	public virtual void Init()
	{
		// Looks up CharacterHuman on the same GameObject, so Init must run before anything reads
		// GetCharacter.
		m_character = GetComponent<CharacterHuman>();
	}

	[ContextMenu("Print state of StateController")]
	public void PrintStateStateController()
	{
		for(int i=0;i<(int)Action.Number;i++)
		{
			if(m_states[i]!=0.0f)
			{
			}
		}
	}
	
	public void ResetForceStates()
	{
		for(int i=0;i<(int)Action.Number;i++)
		{
			m_forceStates[i] = 0.0f;
		}
	}

	protected void ResetStates()
	{
		for(int i=0;i<(int)Action.Number;i++)
		{
			m_states[i] = 0.0f;
			m_statesMark[i] = 0.0f;
		}
	}

	public void SetDisableState(Action action, bool value)
	{
		m_disableStates[(int)action] = value;
	}

	public virtual bool StateIsDisabled(Action action)
	{
		return m_disableStates[(int)action];
	}
	
	public void SetForceState( Action action, bool value )
	{
		// true maps to 1 and false to 0.
		SetForceState( action, value ? 1.0f : 0.0f );
	}
	
	public void SetForceState( Action action, float value )
	{
        m_forceStates[(int)action] = value;
	}
	
	public void SetState( Action action, bool value )
	{
		SetState( action, value ? 1.0f : 0.0f );
	}
	
	public void SetState( Action action, float value )
	{
		if(SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() == false)
		{
			SetStateInternal(action, value);
		}
		else
		{
			if(m_isDoll == false)
			{
				if(IsLoopAction(action))
				{
					MarkState(action, value);
				}
				else
				{
					ActionExt.SafeInvoke(EventSetState, this, action, value);
				}
			}
		}
	}

	void SetStateInternal(Action action, float value)
	{
		// Only a larger absolute value replaces the stored one, so within a frame the strongest
		// input wins. If Y and H are both held, MoveY gets 1 then -1; -1 is not larger in
		// magnitude, so 1 stays. A disabled action is ignored only when it would replace the
		// stored value.
		if(Mathf.Abs(value) > Mathf.Abs(m_states[(int)action]))
		{
			if(m_disableStates[(int)action])
			{
				return;
			}

			m_states[(int)action] = value;
		}
	}

	void MarkState(Action action, float value)
	{
		m_statesMark[(int)action] = value;
	}
	
	public float State(Action action)
	{
		return m_states[(int)action];
	}

	public override float StateBlock()
	{
		return State(Action.Block);
	}

	public float StateMoveX()
	{
		return State(Action.MoveX);
	}
	
	public float StateMoveY()
	{
		return State(Action.MoveY);
	}

	public float StateTriumph()
	{
		return State(Action.Triumph);
	}

	public float StateEntryEnergetic()
	{
		return State(Action.EntryEnergetic);
	}

	public float StateEntryEnergeticDead()
	{
		return State(Action.EntryEnergeticDead);
	}
  
	public float StateEntryStandard()
	{
		return State(Action.EntryStandard);
	}

	public float StateEntrySure()
	{
		return State(Action.EntrySure);
	}

	public float StateEntryTimid()
	{
		return State(Action.EntryTimid);
	}

	public float StateFunnyWalkWarmUp()
	{
		return State(Action.FunnyWalkWarmUp);
	}

	public float StateFunnyWalkHelmetFrenzy()
	{
		return State(Action.FunnyWalkHelmetFrenzy);
	}

	public float StateFunnyRunStumble()
	{
		return State(Action.FunnyRunStumble);
	}

	public float StateLongActive()
	{
		return State(Action.LongActive);
	}

	public float StateLongActive2()
	{
		return State(Action.LongActive2);
	}

	public float StateLongActive3()
	{
		return State(Action.LongActive3);
	}
	
	public float StateWin()
	{
		return State(Action.Win);
	}

	public virtual void Tick()
	{
		// Order matters. Changes are checked before ResetStates clears the marks, and force states
		// are applied after clearing so they survive into this frame.
		CheckStatesChanges();
		ResetStates();
		ApplyForceStates();

		// Keyboard input is read only for an AI character that is disabled and not dead.
		if( GetCharacter().IsAI() && !GetCharacter().IsEnabled() && !(GetCharacter().GetHealth().IsDead()))
			UpdateKeyb();
	}

	void CheckStatesChanges()
	{
		bool mp = SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode();
		if(mp == false)
		{
			return;
		}

		if(m_isDoll)
		{
			return;
		}

		for(int i=0;i<(int)Action.Number;i++)
		{
			if(IsLoopAction(i))
			{
				// Example for Block: a mark of 1 after a previous value of 0 fires (Block, 1). A
				// mark held at 1 fires nothing. Because marks are cleared every Tick, a loop
				// action must be marked again each frame, or the next Tick fires (Block, 0).
				if(m_statesMark[i] != m_statesPrev[i])
				{
					ActionExt.SafeInvoke(EventSetState, this, (Action)i, m_statesMark[i]);
				}
			}

			m_statesPrev[i] = m_statesMark[i];
		}
	}

	public bool IsLoopAction(Action action)
	{
		// Loop actions are held inputs. In multiplayer, they are reported only when their value
		// changes and keep their force state across ticks.
		if(action == Action.MoveX || action == Action.MoveY || action == Action.Block || action == Action.Win || action == Action.AttackHold)
		{
			return true;
		}

		return false;
	}

	public static bool IsAttackAction(Action action)
	{
		// AttackHold is not counted as an attack here.
		if(action == Action.AttackUR ||
			action == Action.AttackR ||
			action == Action.AttackDR ||
			action == Action.AttackD ||
			action == Action.AttackDL ||
			action == Action.AttackL ||
			action == Action.AttackUL ||
			action == Action.AttackU ||
			action == Action.AttackUPrioritized ||
			action == Action.AttackDPrioritized)
		{
			return true;
		}

		return false;
	}

	bool IsLoopAction(int actionIndex)
	{
		return IsLoopAction((Action)actionIndex);
	}

	#region Debug

	void UpdateKeyb()
	{
		// Holding RightShift scales movement to 0.4.
		float moveState = 1.0f;
		if( Input.GetKey(KeyCode.RightShift) )
			moveState = 0.4f;
		
		if( Input.GetKey(KeyCode.Y) )
			SetState( Action.MoveY, moveState );
		if( Input.GetKey(KeyCode.H) )
			SetState( Action.MoveY, -moveState );
		
		if( Input.GetKey(KeyCode.J) )
			SetState( Action.MoveX, moveState );
		if( Input.GetKey(KeyCode.G) )
			SetState( Action.MoveX, -moveState );
		
		SetState( Action.FunnyWalkWarmUp, Input.GetKeyDown(KeyCode.R) );
		SetState( Action.FunnyWalkHelmetFrenzy, Input.GetKeyDown(KeyCode.T) );
		SetState( Action.FunnyRunStumble, Input.GetKeyDown(KeyCode.F) );

		SetState( Action.AttackUL, Input.GetKeyDown(KeyCode.P) );
		SetState( Action.AttackL, Input.GetKeyDown(KeyCode.L) );
		SetState( Action.AttackDL, Input.GetKeyDown(KeyCode.Comma) );
		SetState( Action.AttackU, Input.GetKeyDown(KeyCode.LeftBracket) );
		SetState( Action.AttackD, Input.GetKeyDown(KeyCode.Period) );
		SetState( Action.AttackUR, Input.GetKeyDown(KeyCode.RightBracket) );
		SetState( Action.AttackR, Input.GetKeyDown(KeyCode.Quote) );
		SetState( Action.AttackDR, Input.GetKeyDown(KeyCode.Slash) );
		SetState( Action.Block, Input.GetKey(KeyCode.B) );
		SetState( Action.TakeUpArms, Input.GetKey(KeyCode.U) );

		// K toggles the lock: it unlocks if an opponent exists, otherwise it locks onto the
		// player.
		if(Input.GetKeyDown(KeyCode.K))
		{
			if(GetCharacter().GetOpponent() != null)
			{
				SingletonManual<LockManager>.Instance.Unlock(GetCharacter());
			}
			else
			{
				CharacterHuman character = SingletonManual<CharacterManager>.Instance.GetPlayer();
				SingletonManual<LockManager>.Instance.Lock(GetCharacter(), new Target(character));
			}
		}
	}

	#endregion

	public List<byte> GetActiveStates()
	{
		List<byte> stateList = new List<byte>();

		for(int i=0;i<(int)Action.Number;i++)
		{
			// Only positive values count, so MoveX at -1 is left out. Indices fit a byte while
			// Action has fewer than 256 members.
			if(m_states[i]>0.0f)
			{
				stateList.Add((byte)i);
			}
		}

        return stateList;
	}
}
