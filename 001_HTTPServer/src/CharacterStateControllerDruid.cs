/*
 * Collects the druid's input for each frame as one float per Action. Tick clears every value to 0,
 * then reads keys into them when the character's IsEnabled is false and it is not dead. Within a
 * frame, SetState keeps whichever value has the larger magnitude, and State returns a value by
 * Action index. Init must run before Tick, since Tick reads the character that Init finds.
 */
using UnityEngine;

// This class is controller, which put character into corresponding state.
public class CharacterStateControllerDruid: CharacterStateController
{
	// ---------------------------
	// Types
	//
    public enum Action
    {
        MoveX = 0, 
        MoveY, 
        CastHealth, 
        CastSpeed, 
        Block, 
        Attack1, 
        Attack2, 
        Attack3, 
        AttackCombo1, 
        AttackCombo2, 
        AttackCombo3, 
        /// <summary>
        /// Number is the count of real actions; it sizes m_states and serves as the "no action"
        /// result.
        /// </summary>
        Number
    }

	// ---------------------------
    // Methods
    //
    // PUBLIC

    // Deinits
    public virtual void DeInit()
    {
        m_character = null;
    }

    // Returns action by name
    public static int GetActionByName(string name)
    {
        // Matches the enum name exactly, so "Attack2" gives 6. An unknown name reaches
        // Assert.Throw, and Number is returned if execution continues.
        for (Action a = Action.MoveX; a < Action.Number; ++a)
            if (a.ToString() == name)
                return (int) a;

        Assert.Throw(string.Format("Unknown action name '{0}'!", name), null);
        return (int) Action.Number;
    }

    // Gets action number
    public static int GetActionNumber()
    {
        return (int)Action.Number;
    }

    // Returns character
    public CharacterDruid GetCharacter()
    {
        return m_character;
    }

    // Returns player
    protected override Character GetCharacterInside()
    {
        return GetCharacter();
    }

    // Inits
    public virtual void Init()
    {
        // Get character
        m_character = GetComponent<CharacterDruid>();
    }

    // Resets states to 0
    protected void ResetStates()
    {
        for (int i = 0; i < (int)Action.Number; ++i)
            m_states[i] = 0.0f;
    }

    // Sets state
    public void SetState(Action action, bool value)
    {
        // true maps to 1 and false to 0, and a false never lowers a value, since 0 is never larger
        // in magnitude.
        SetState(action, value ? 1.0f : 0.0f);
    }

    // Sets state
    public void SetState(Action action, float value)
    {
        // The larger magnitude wins. With Y and H both held, MoveY is set to 1 and then offered
        // -1, which is rejected because |-1| is not greater than |1|, so forward wins.
        if (Mathf.Abs(value) > Mathf.Abs(m_states[(int)action]))
            m_states[(int)action] = value;
    }

    // Returns state
    public float State(Action action)
    {
        return m_states[(int)action];
    }

    // Returns state block
    public override float StateBlock()
    {
        return State(Action.Block);
    }

    // Returns state
    public float StateCastHealth()
    {
        return State(Action.CastHealth);
    }

    // Returns state
    public float StateCastSpeed()
    {
        return State(Action.CastSpeed);
    }

    // Returns state
    public float StateMoveX()
    {
        return State(Action.MoveX);
    }

    // Returns state
    public float StateMoveY()
    {
        return State(Action.MoveY);
    }

    // Updates survivors controller
    public virtual void Tick()
    {
        // Reset
        ResetStates();

        // Update keyb
        if (!GetCharacter().IsEnabled() && !GetCharacter().GetHealth().IsDead())
            UpdateKeyb();
    }
	
	// PRIVATE
	
	// Updates keyboard
    private void UpdateKeyb()
    {
        // Move
        if (Input.GetKey(KeyCode.Y))
            SetState(Action.MoveY, 1.0f);

        if (Input.GetKey(KeyCode.H))
            SetState(Action.MoveY, -1.0f);

        if (Input.GetKey(KeyCode.J))
            SetState(Action.MoveX, 1.0f);

        if (Input.GetKey(KeyCode.G))
            SetState(Action.MoveX, -1.0f);

        // Cast
        SetState(Action.CastHealth, Input.GetKeyDown(KeyCode.T));
        // Casts and attacks use GetKeyDown, so they are non-zero only on the frame the key goes
        // down; moves and block use GetKey and stay set while the key is held.
        SetState(Action.CastSpeed, Input.GetKeyDown(KeyCode.U));

        // Attack
        SetState(Action.Attack1, Input.GetKeyDown(KeyCode.I));
        SetState(Action.Attack2, Input.GetKeyDown(KeyCode.O));
        SetState(Action.Attack3, Input.GetKeyDown(KeyCode.P));

        SetState(Action.AttackCombo1, Input.GetKeyDown(KeyCode.K));
        SetState(Action.AttackCombo2, Input.GetKeyDown(KeyCode.L));
		
		// Block
        SetState(Action.Block, Input.GetKey(KeyCode.V));
        // M detaches the right weapon, but only when it is a sword.
        if (Input.GetKeyDown(KeyCode.M) && GetCharacter().GetWeaponRight().IsSword())
            GetCharacter().DetachWeapon(GetCharacter().GetWeaponRight());

        // L also sets AttackCombo2 above, so one press does both; here it locks the druid onto the
        // player.
        if (Input.GetKeyDown(KeyCode.L))
        {
            Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
            SingletonManual<LockManager>.Instance.Lock(GetCharacter(), new Target(player), false);
        }
    }

    // ---------------------------
    // Data
    //
    // PRIVATE
    private CharacterDruid m_character = null;
    private float[] m_states = new float[(int)Action.Number];
}
