/*
 * Holds one float per Action as the boss's input for the current tick. Tick clears the states,
 * copies in any values forced since the last tick and zeroes those, and then reads the keyboard
 * only when the character reports not enabled and is not dead. Both setters keep the value with
 * the larger magnitude, so several sources can write the same action in one tick without a weaker
 * value overwriting a stronger one.
 */
using System;
using UnityEngine;

public class CharacterStateControllerSpiculus : CharacterStateController
{
	/// <summary>
	/// The values index both arrays, so Number is their length.
	/// </summary>
	public enum Action : int
	{
		MoveX = 0,
		MoveY,
		Block,
		AttackCombo1,
		AttackCombo2,
		Attack1,
		Attack2,
		Attack3,
		Special,
		SpecialHammer,
		SpecialDagger,
		Insult,
		WarmUp,
		Lightning,
		SandAttack,
		DeceptiveStrike,

		Number
	}



	private CharacterSpiculus m_character;

	private float[] m_states = new float[(uint)Action.Number];
	private float[] m_forceStates = new float[(uint)Action.Number];

	/// <summary>
	/// A forced value lasts one tick: it is moved into the states and then zeroed.
	/// </summary>
	private void ApplyForceStates()
	{
		for (uint i = 0; i < (uint)Action.Number; ++i)
		{
			m_states[i] = m_forceStates[i];
			m_forceStates[i] = 0;
		}
	}

	public virtual void DeInit()
	{
		m_character = null;
	}

	public static int GetActionByName(string name)
	{
		for (Action type = Action.MoveX; type < Action.Number; ++type)
		{
			if (type.ToString() == name) return (int)type;
		}

		Assert.Throw("Unknown action name '" + name + "'!");
		return (int)Action.Number;
	}

	public static int GetActionNumber()
	{
		return (int)Action.Number;
	}

	public CharacterSpiculus GetCharacter()
	{
		return m_character;
	}

	protected override Character GetCharacterInside()
	{
		return GetCharacter();
	}
	
	public virtual void Init()
	{
		m_character = GetComponent<CharacterSpiculus>();
	}

	public void ResetForceStates()
	{
		for (uint i = 0; i < (uint)Action.Number; ++i)
		{
			m_forceStates[i] = 0;
		}
	}

	protected void ResetStates()
	{
		for (uint i = 0; i < (uint)Action.Number; ++i)
		{
			m_states[i] = 0;
		}
	}
	
	public void SetForceState(Action action, bool value)
	{
		SetForceState(action, (value ? 1.0f : 0.0f));
	}

	/// <summary>
	/// Keeps the larger magnitude. Forcing 0.5 and then -1 stores -1, while forcing 0 or false
	/// never lowers a stored value.
	/// </summary>
	public void SetForceState(Action action, float value)
	{
		if (Mathf.Abs(value) > Mathf.Abs(m_forceStates[(uint)action])) m_forceStates[(uint)action] = value;
	}

	public void SetState(Action action, bool value)
	{
		SetState(action, (value ? 1.0f : 0.0f));
	}

	public void SetState(Action action, float value)
	{
		// Follows the same larger-magnitude rule as SetForceState, which applies to the states
		// ResetStates cleared this tick.
		if (Mathf.Abs(value) > Mathf.Abs(m_states[(uint)action])) m_states[(uint)action] = value;
	}

	public float State(Action action)
	{
		return m_states[(uint)action];
	}

	public override float StateBlock()
	{
		return State(Action.Block);
	}
	
	public float StateInsult()
	{
		return State(Action.Insult);
	}
	
	public float StateDeceptiveStrike()
	{
		return State(Action.DeceptiveStrike);
	}
	
	public float StateLightning()
	{
		return State(Action.Lightning);
	}

	public float StateMoveX()
	{
		return State(Action.MoveX);
	}

	public float StateMoveY()
	{
		return State(Action.MoveY);
	}
	
	public float StateWarmUp()
	{
		return State(Action.WarmUp);
	}

	public float StateSpecial()
	{
		return State(Action.Special);
	}

	public float StateSpecialHammer()
	{
		return State(Action.SpecialHammer);
	}

	public float StateSpecialDagger()
	{
		return State(Action.SpecialDagger);
	}
	
	public virtual void Tick()
	{
		ResetStates();

		ApplyForceStates();

		if (!GetCharacter().IsEnabled() && !GetCharacter().GetHealth().IsDead()) UpdateKeyb();
	}

	private void UpdateKeyb()
	{
		if (Input.GetKey(KeyCode.Y)) SetState(Action.MoveY, 1.0f);
		
		// With both J and G held, J sets 1 first and G's -1 has the same magnitude, not a larger
		// one, so MoveX stays 1.
		if (Input.GetKey(KeyCode.J)) SetState(Action.MoveX, 1.0f);
		if (Input.GetKey(KeyCode.G)) SetState(Action.MoveX, -1.0f);
		
		SetState(Action.Insult, Input.GetKey(KeyCode.T));
		SetState(Action.WarmUp, Input.GetKey(KeyCode.U));
		SetState(Action.Lightning, Input.GetKey(KeyCode.I));
		SetState(Action.DeceptiveStrike, Input.GetKey(KeyCode.N));

		// Attacks react only to the press itself (GetKeyDown), while movement, block and the other
		// actions above follow held keys.
		SetState(Action.Attack1, Input.GetKeyDown(KeyCode.O));
		SetState(Action.Attack2, Input.GetKeyDown(KeyCode.P));
		SetState(Action.Special, Input.GetKeyDown(KeyCode.RightBracket));
		SetState(Action.SpecialHammer, Input.GetKeyDown(KeyCode.LeftBracket));
		
		SetState(Action.AttackCombo1, Input.GetKeyDown(KeyCode.L));
		SetState(Action.AttackCombo2, Input.GetKeyDown(KeyCode.Semicolon));

		SetState(Action.Block, Input.GetKey(KeyCode.B));

		// M drops the current weapon: the spear in Spear mode, the sword in Sword mode, and
		// nothing in Handfight mode.
		if (Input.GetKeyDown(KeyCode.M))
		{
			switch (GetCharacter().GetArmingType())
			{
				case CharacterSpiculus.ArmingType.Spear:
					GetCharacter().DetachWeapon(GetCharacter().GetWeaponLeft());
					break;

				case CharacterSpiculus.ArmingType.Sword:
					GetCharacter().DetachWeapon(GetCharacter().GetWeaponRight());
					break;
			}
		}
		
		// K locks this character onto the player again.
		if(Input.GetKeyDown(KeyCode.K) )
		{
			CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
			SingletonManual<LockManager>.Instance.Lock( GetCharacter(), new Target(player) );
		}
	}
}
