/*
 * Collects one frame of berserker input as one float per Action. Tick clears every value and then
 * refills them from the keyboard, but only while the character's IsEnabled returns false and it is
 * not dead. SetState keeps the value with the largest magnitude written during the frame.
 * Consumers read the values through State and its helper methods, for example the combat mode's
 * Tick.
 */
using UnityEngine;

public class CharacterStateControllerBerserker : CharacterStateController
{
	public enum Action
	{
		MoveX,
		MoveY,
		Block,
		AttackCombo1,
		AttackCombo2,
		Attack1,
		Attack2,
		Attack3,
		Special,
		Frenzy,
		LimperingUp,
		Number
	}

	private CharacterBerserker m_character;

	/// <summary>
	/// Has one slot per Action before Number. The loops and GetActionNumber hard-code this count of
	/// 11.
	/// </summary>
	private float[] m_states = new float[11];

	public virtual void DeInit()
	{
		m_character = null;
	}

	/// <summary>
	/// The match is against the exact enum name. An unknown name asserts and returns 11, the value
	/// of Number.
	/// </summary>
	public static int GetActionByName(string name)
	{
		for (Action i = Action.MoveX; i < Action.Number; i++)
		{
			if (i.ToString() == name)
			{
				return (int)i;
			}
		}
		Assert.Throw($"Unknown action name '{name}'!", null);
		return 11;
	}

	public static int GetActionNumber()
	{
		return 11;
	}

	public CharacterBerserker GetCharacter()
	{
		return m_character;
	}

	protected override Character GetCharacterInside()
	{
		return GetCharacter();
	}

	public virtual void Init()
	{
		m_character = GetComponent<CharacterBerserker>();
	}

	protected void ResetStates()
	{
		for (int i = 0; i < 11; i++)
		{
			m_states[i] = 0f;
		}
	}

	public void SetState(Action action, bool value)
	{
		SetState(action, (!value) ? 0f : 1f);
	}

	/// <summary>
	/// Only a larger magnitude replaces the stored value. For example, if MoveX gets 1 and then -1
	/// in the same frame, it stays 1, so J beats G when both are held.
	/// </summary>
	public void SetState(Action action, float value)
	{
		if (Mathf.Abs(value) > Mathf.Abs(m_states[(int)action]))
		{
			m_states[(int)action] = value;
		}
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

	public virtual void Tick()
	{
		ResetStates();
		if (!GetCharacter().IsEnabled() && !GetCharacter().GetHealth().IsDead())
		{
			UpdateKeyb();
		}
	}

	private void UpdateKeyb()
	{
		if (Input.GetKey(KeyCode.Y))
		{
			SetState(Action.MoveY, 1f);
		}
		if (Input.GetKey(KeyCode.J))
		{
			SetState(Action.MoveX, 1f);
		}
		if (Input.GetKey(KeyCode.G))
		{
			SetState(Action.MoveX, -1f);
		}
		SetState(Action.Frenzy, Input.GetKey(KeyCode.T));
		SetState(Action.LimperingUp, Input.GetKey(KeyCode.U));
		// GetKeyDown makes the attack actions 1 only on the frame of the press, while GetKey keeps
		// movement, frenzy, warm-up and block active while held.
		SetState(Action.Attack1, Input.GetKeyDown(KeyCode.I));
		SetState(Action.Attack2, Input.GetKeyDown(KeyCode.O));
		SetState(Action.Attack3, Input.GetKeyDown(KeyCode.P));
		SetState(Action.Special, Input.GetKeyDown(KeyCode.LeftBracket));
		SetState(Action.AttackCombo1, Input.GetKeyDown(KeyCode.L));
		SetState(Action.AttackCombo2, Input.GetKeyDown(KeyCode.Semicolon));
		SetState(Action.Block, Input.GetKey(KeyCode.B));
		// M detaches the right weapon only when the arming type is Axe. K locks the berserker onto
		// the player.
		if (Input.GetKeyDown(KeyCode.M) && GetCharacter().GetArmingType() == CharacterBerserker.ArmingType.Axe)
		{
			GetCharacter().DetachWeapon(GetCharacter().GetWeaponRight());
		}
		if (Input.GetKeyDown(KeyCode.K))
		{
			CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
			SingletonManual<LockManager>.Instance.Lock(GetCharacter(), new Target(player), false);
		}
	}
}
