/*
 * Holds one float per lion action for the current frame. Tick clears them all and then, only while
 * the character is not enabled and not dead, fills them from the keyboard. SetState keeps
 * whichever value has the largest magnitude, so a stronger input for an action is never replaced
 * by a weaker one in the same frame. Callers read the values back through State or the named
 * accessors.
 */
using System;
using UnityEngine;

public class CharacterStateControllerLion : CharacterStateController
{
	public enum Action
	{
		MoveX,
		MoveY,
		Departure,
		AggressiveGrowl,
		Eating,
		Number
	}

	private CharacterLion m_character;

	/// <summary>
	/// The size 5 matches Action.Number, and the constant 5 in the loops and return values below
	/// depends on it.
	/// </summary>
	private float[] m_states = new float[5];

	public virtual void DeInit()
	{
		this.m_character = null;
	}

	/// <summary>
	/// Compares the name with each action's enum name in order. An unknown name raises an assert
	/// and returns 5, the Number count.
	/// </summary>
	public static int GetActionByName(string name)
	{
		for (CharacterStateControllerLion.Action action = CharacterStateControllerLion.Action.MoveX; action < CharacterStateControllerLion.Action.Number; action++)
		{
			if (action.ToString() == name)
			{
				return (int)action;
			}
		}
		Assert.Throw(string.Format("Unknown action name '{0}'!", name), null);
		return 5;
	}

	public static int GetActionNumber()
	{
		return 5;
	}

	public CharacterLion GetCharacter()
	{
		return this.m_character;
	}

	protected override Character GetCharacterInside()
	{
		return this.GetCharacter();
	}

	public virtual void Init()
	{
		this.m_character = base.GetComponent<CharacterLion>();
	}

	protected void ResetStates()
	{
		for (int i = 0; i < 5; i++)
		{
			this.m_states[i] = 0f;
		}
	}

	public void SetState(CharacterStateControllerLion.Action action, bool value)
	{
		this.SetState(action, (!value) ? 0f : 1f);
	}

	/// <summary>
	/// Magnitude wins over order. With Y held the value is 0.4, and H then sets -1 because 1 &gt;
	/// 0.4. With RightShift+Y the value is 1, and H's -1 does not replace it because the magnitudes
	/// are equal.
	/// </summary>
	public void SetState(CharacterStateControllerLion.Action action, float value)
	{
		if (Mathf.Abs(value) > Mathf.Abs(this.m_states[(int)action]))
		{
			this.m_states[(int)action] = value;
		}
	}

	public float State(CharacterStateControllerLion.Action action)
	{
		return this.m_states[(int)action];
	}

	public float StateAggressiveGrowl()
	{
		return this.State(CharacterStateControllerLion.Action.AggressiveGrowl);
	}

	public float StateDeparture()
	{
		return this.State(CharacterStateControllerLion.Action.Departure);
	}

	/// <summary>
	/// Reads the same AggressiveGrowl slot as StateAggressiveGrowl.
	/// </summary>
	public float StateGrowl()
	{
		return this.State(CharacterStateControllerLion.Action.AggressiveGrowl);
	}

	public float StateMoveX()
	{
		return this.State(CharacterStateControllerLion.Action.MoveX);
	}

	public float StateMoveY()
	{
		return this.State(CharacterStateControllerLion.Action.MoveY);
	}

	public float StateEating()
	{
		return this.State(CharacterStateControllerLion.Action.Eating);
	}

	public virtual void Tick()
	{
		this.ResetStates();
		if (!this.GetCharacter().IsEnabled() && !this.GetCharacter().GetHealth().IsDead())
		{
			this.UpdateKeyb();
		}
	}

	/// <summary>
	/// The human to act against is the player, replaced by the last AI human in the list if there
	/// is one.
	/// </summary>
	private void UpdateKeyb()
	{
		CharacterHuman character = SingletonManual<CharacterManager>.Instance.GetPlayer();
		foreach (CharacterHuman current in SingletonManual<CharacterManager>.Instance.GetHumans())
		{
			if (current.IsAI())
			{
				character = current;
			}
		}
		if (Input.GetKey(KeyCode.Y))
		{
			if (Input.GetKey(KeyCode.RightShift))
			{
				this.SetState(CharacterStateControllerLion.Action.MoveY, 1f);
			}
			else
			{
				this.SetState(CharacterStateControllerLion.Action.MoveY, 0.4f);
			}
		}
		if (Input.GetKey(KeyCode.H))
		{
			this.SetState(CharacterStateControllerLion.Action.MoveY, -1f);
		}
		if (Input.GetKey(KeyCode.J))
		{
			this.SetState(CharacterStateControllerLion.Action.MoveX, 1f);
		}
		if (Input.GetKey(KeyCode.G))
		{
			this.SetState(CharacterStateControllerLion.Action.MoveX, -1f);
		}
		this.SetState(CharacterStateControllerLion.Action.AggressiveGrowl, Input.GetKey(KeyCode.T));
		this.SetState(CharacterStateControllerLion.Action.Departure, Input.GetKey(KeyCode.N));
		this.SetState(CharacterStateControllerLion.Action.Eating, Input.GetKey(KeyCode.I));
		// K turns the lion toward that human on the flat plane and locks the two onto each other.
		if (Input.GetKeyDown(KeyCode.K))
		{
			Vector3 position = character.GetPosition();
			Vector3 lionPosition = this.GetCharacter().GetPosition();
			Vector3 a = position - lionPosition;
			a.y = 0f;
			a.Normalize();
			this.GetCharacter().SetDirection(a);
			SingletonManual<LockManager>.Instance.Lock(this.GetCharacter(), new Target(character), false);
			SingletonManual<LockManager>.Instance.Lock(character, new Target(this.GetCharacter()), false);
		}
		if (Input.GetKey(KeyCode.P))
		{
			Vector3 targetPosition = character.GetPosition();
			Vector3 lionPosition = this.GetCharacter().GetPosition();
			Vector3 vector = targetPosition - lionPosition;
			vector.y = 0f;
			// 0.0174532924 converts degrees to radians, and the angle is turned into a steering
			// pair. With the human straight ahead the angle is 0, which gives MoveY = cos 0 = 1
			// and MoveX = -sin 0 = 0.
			float angleRadians = Helper.Angle360(vector, this.GetCharacter().GetDirection()) * 0.0174532924f;
			this.SetState(CharacterStateControllerLion.Action.MoveX, -Mathf.Sin(angleRadians));
			this.SetState(CharacterStateControllerLion.Action.MoveY, Mathf.Cos(angleRadians));
		}
	}
}
