/*
 * Per-frame input table for the Kolhid character. Each Tick clears every action value and then,
 * unless the character is enabled or dead, fills the values from the keyboard. Other code reads
 * the values through State and the StateX helpers, and an action can be looked up by its enum
 * name.
 */
using System;
using UnityEngine;

public class CharacterStateControllerKolhid : CharacterStateController
{
  public enum Action
  {
    MoveX,
    MoveY,
    Block,
    AttackCombo1,
    AttackCombo2,
    AttackCombo3,
    Attack1,
    CounterAttack,
    Special,
    Frenzy,
    LimperingUp,
    Number
  }

  CharacterKolhid m_character;
  float[] m_states = new float[(int)Action.Number];

  public virtual void DeInit()
  {
    m_character = null;
  }
  /// <summary>
  /// Searches the enum names one by one. An unknown name raises an assert and, if that returns,
  /// yields Action.Number.
  /// </summary>
  public static int GetActionByName(string name)
  {
    for (Action a = Action.MoveX; a < Action.Number; ++a)
    {
      if (a.ToString() == name)
        return (int)a;
    }
    Assert.Throw(String.Format("Unknown action name '{0}'!", name));
    return (int)Action.Number;
  }
  public static int GetActionNumber()
  {
    return (int)Action.Number;
  }
  public CharacterKolhid GetCharacter()
  {
    return m_character;
  }
  protected override Character GetCharacterInside()
  {
    return GetCharacter();
  }
  public virtual void Init()
  {
    m_character = GetComponent<CharacterKolhid>();
  }
  protected void ResetStates()
  {
    for (Int32 i = 0; i != m_states.Length; ++i)
    {
      m_states[i] = 0;
    }
  }
  public void SetState(Action action, bool value)
  {
    SetState(action, value ? 1.0f : 0.0f);
  }
  /// <summary>
  /// Keeps whichever value has the larger magnitude this tick, so a weaker or zero input never
  /// overwrites a stronger one. With both J and G held, MoveX stays 1 because -1 is not larger in
  /// magnitude. A false bool therefore never clears a true one.
  /// </summary>
  public void SetState(Action action, float value)
  {
    if (Mathf.Abs(value) > Mathf.Abs(m_states[(int)action]))
      m_states[(int)action] = value;
  }
  public float State(Action action)
  {
    return m_states[(int)action];
  }
  public override float StateBlock()
  {
    return State(Action.Block);
  }
  public float StateCounterAttack()
  {
    return State(Action.CounterAttack);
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
    // Values are cleared before the early return, so a skipped tick leaves every action at zero.
    ResetStates();

    if (GetCharacter().IsEnabled() || GetCharacter().GetHealth().IsDead())
    {
      return;
    }

    UpdateKeyb();
  }

  void UpdateKeyb()
  {
    if (Input.GetKey(KeyCode.Y))
      SetState(Action.MoveY, 1.0f);

    if (Input.GetKey(KeyCode.J))
      SetState(Action.MoveX, 1.0f);

    if (Input.GetKey(KeyCode.G))
      SetState(Action.MoveX, -1.0f);

    SetState(Action.Frenzy, Input.GetKey(KeyCode.T));

    SetState(Action.LimperingUp, Input.GetKey(KeyCode.U));

    // Actions read with GetKeyDown are set only on the frame the key goes down, while those read
    // with GetKey stay set as long as the key is held.
    SetState(Action.Attack1, Input.GetKeyDown(KeyCode.I));
    SetState(Action.Special, Input.GetKeyDown(KeyCode.LeftBracket));
    SetState(Action.AttackCombo1, Input.GetKeyDown(KeyCode.L));
    SetState(Action.AttackCombo2, Input.GetKeyDown(KeyCode.Semicolon));
    SetState(Action.AttackCombo3, Input.GetKeyDown(KeyCode.Quote));
    SetState(Action.CounterAttack, Input.GetKey(KeyCode.C));
    SetState(Action.Block, Input.GetKey(KeyCode.B));

    if (Input.GetKeyDown(KeyCode.M) && GetCharacter().GetWeaponRight().IsShield())
      GetCharacter().DetachWeapon(GetCharacter().GetWeaponRight());


    //тестируем взятие на слабо игрока лупой
    if (Input.GetKeyDown(KeyCode.K))
    {
      CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
      SingletonManual<LockManager>.Instance.Lock(GetCharacter(), new Target(player), false);
    }
  }
}
