/*
 * Tracks a character's progress through the combos of the current mode of its combo description.
 * Init builds one ComboCursor per combo per mode. Each Process call tests an input ID against the
 * next action of every live combo, or its jump target, marks the cursors that match and keeps one
 * pending Cursor in m_nextAction. GoToNextAction then commits that pending action, moves all
 * cursors and records the input in the history. ForceReset, Reset and SwichMode rewind the cursors
 * along with the combo counter, punch counts and history. Init must run first, and GoToNextAction
 * needs a pending action from Process.
 */
using System.Collections.Generic;
using System.Diagnostics;

public class CharacterComboController
{
  private Character m_character = null;
  /// <summary>
  /// m_curAction is the committed action and m_nextAction the pending one from Process; each is
  /// null or points at one of the two reserve cursors.
  /// </summary>
  private CharacterComboController.Cursor m_curAction = null;
  private CharacterComboController.Cursor m_nextAction = null;
  private int m_curMode = 0;
  /// <summary>
  /// Two preallocated cursors used in turn: Process fills whichever one m_curAction does not point
  /// at, so building a candidate never changes the committed action's fields and no Cursor is
  /// allocated per input.
  /// </summary>
  private CharacterComboController.Cursor m_actionReserve1 = new CharacterComboController.Cursor();
  private CharacterComboController.Cursor m_actionReserve2 = new CharacterComboController.Cursor();
  private bool m_penalty = false;
  private int m_comboCounter = 0;
  /// <summary>
  /// Hits per target character, cleared by ForceReset; GetPunchCount gives 0 for a character that
  /// has no entry.
  /// </summary>
  private Dictionary<Character, int> m_punchCount = new Dictionary<Character, int>();
  /// <summary>
  /// Indexed like GetDesc().GetModes(): per mode, one ComboCursor per Combo in the same order, so
  /// m_curMode selects both the cursors and the description's super attacks.
  /// </summary>
  private List<List<CharacterComboController.ComboCursor>> m_modes;
  private CharacterComboControllerDesc m_desc;
  /// <summary>
  /// Input IDs of committed actions in commit order, read by CheckVariability.
  /// </summary>
  private List<int> m_history;
  /// <summary>
  /// Number acts as the no-action value before the first commit and after ForceReset.
  /// </summary>
  private CharacterComboControllerDesc.ActionType m_lastActionType;

  public CharacterComboController()
  {
    this.m_history = new List<int>();
    this.m_lastActionType = CharacterComboControllerDesc.ActionType.Number;
  }

  [Conditional("DEBUG_CHARACTER_COMBO_CONTROLLER")]
  private void Log(string message)
  {
    if (this.GetCharacter().IsPlayer())
      return;
  }

  /// <summary>
  /// Returns false when the latest committed input repeats the one two steps back, e.g. history 3,
  /// 5, 3 gives false and 3, 5, 4 gives true; with fewer than three entries it returns true.
  /// </summary>
  public bool CheckVariability()
  {
    if (this.m_history.Count >= 3)
      return this.m_history[this.m_history.Count - 1] != this.m_history[this.m_history.Count - 3];
    return true;
  }

  public HashSet<int> GetAttackTasks()
  {
    return this.GetDesc().GetAttackTasks();
  }

  public Character GetCharacter()
  {
    return this.m_character;
  }

  public int GetComboCounter()
  {
    return this.m_comboCounter;
  }

  public CharacterComboController.Cursor GetCurAction()
  {
    return this.m_curAction;
  }

  private int GetCurMode()
  {
    return this.m_curMode;
  }

  public CharacterComboControllerDesc GetDesc()
  {
    return this.m_desc;
  }

  public CharacterComboControllerDesc.ActionType GetLastActionType()
  {
    return this.m_lastActionType;
  }

  public CharacterComboController.Cursor GetNextAction()
  {
    return this.m_nextAction;
  }

  public int GetPunchCount(Character character)
  {
    int punchCount;
    if (this.m_punchCount.TryGetValue(character, out punchCount))
      return punchCount;
    return 0;
  }

  /// <summary>
  /// Indexes the description's modes with m_curMode, which matches the order m_modes was built in.
  /// </summary>
  public CharacterComboControllerDesc.SuperAttacks GetSuperAttacks()
  {
    return this.GetDesc().GetModes()[this.m_curMode].m_super;
  }

  /// <summary>
  /// Commits the pending action from Process, so m_nextAction must be non-null here; it is then
  /// cleared, the input is appended to m_history and m_lastActionType takes the action's type.
  /// </summary>
  public CharacterComboController.Cursor GoToNextAction(bool force = false)
  {
    this.m_curAction = this.m_nextAction;
    this.m_nextAction = null;
    this.m_history.Add(this.m_curAction.m_input.m_input);
    using (List<CharacterComboController.ComboCursor>.Enumerator enumerator = this.m_modes[this.m_curMode].GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        CharacterComboController.ComboCursor current = enumerator.Current;
        // Every cursor of the mode copies its Process result: matching ones advance, ones Process
        // set to -2 drop out until the next reset, and ones Process skipped keep their position.
        current.m_curAction = current.m_nextAction;
      }
    }
    this.m_lastActionType = this.m_curAction.m_action.m_type;
    return this.m_curAction;
  }

  public void IncComboCounter()
  {
    ++this.m_comboCounter;
  }

  public void IncPunchCount(Character character)
  {
    int punchCount;
    if (this.m_punchCount.TryGetValue(character, out punchCount))
      this.m_punchCount[character]++;
    else
      this.m_punchCount[character] = 1;
  }

  /// <summary>
  /// Must run before Process, GoToNextAction or any reset: it fetches the description for the
  /// character's type from CharacterLocomotionManager and builds fresh cursors at -1, meaning
  /// before each combo's first action.
  /// </summary>
  public void Init(Character character)
  {
    this.m_character = character;
    this.m_desc = Singleton<CharacterLocomotionManager>.Instance.GetComboControllerDesc(this.GetCharacter().GetCharacterType());
    this.m_modes = new List<List<CharacterComboController.ComboCursor>>(this.GetDesc().GetModes().Length);
    foreach (CharacterComboControllerDesc.Mode mode in this.GetDesc().GetModes())
    {
      List<CharacterComboController.ComboCursor> cursorList = new List<CharacterComboController.ComboCursor>(mode.m_combos.Count);
      foreach (CharacterComboControllerDesc.Combo combo in mode.m_combos)
        cursorList.Add(new CharacterComboController.ComboCursor(combo));
      this.m_modes.Add(cursorList);
    }
  }

  public bool IsPenalty()
  {
    return this.m_penalty;
  }

  /// <summary>
  /// Returns whether m_nextAction was set, replaced or cleared. Example with a 3-action combo at
  /// -1: an input listed on action 0 sets that cursor's m_nextAction to 0 and makes a candidate;
  /// once committed the cursor sits at 0 and the next call tests action 1, while a cursor at index
  /// 2 is on its last action and is skipped.
  /// </summary>
  public bool Process(int inputAction)
  {
    CharacterComboController.Cursor candidate = null;
    for (int index = 0; index < this.m_modes[this.m_curMode].Count; ++index)
    {
      CharacterComboController.ComboCursor comboCursor = this.m_modes[this.m_curMode][index];
      // -2 marks a combo that failed an earlier input; a cursor on its last action has nothing
      // left to match.
      if (comboCursor.m_curAction != -2 && comboCursor.m_curAction < comboCursor.m_desc.m_actions.Count - 1)
      {
        // Assume no match; only a match on the next action or on the jump target below overwrites
        // this.
        comboCursor.m_nextAction = -2;
        CharacterComboControllerDesc.Action action = comboCursor.m_desc.m_actions[comboCursor.m_curAction + 1];
        using (List<CharacterComboControllerDesc.ActionInput>.Enumerator enumerator = action.m_inputs.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            CharacterComboControllerDesc.ActionInput current = enumerator.Current;
            if (current.m_input == inputAction)
            {
              comboCursor.m_nextAction = comboCursor.m_curAction + 1;
              // Only the first matching combo in list order supplies the candidate, but later
              // combos still record their own match and advance in parallel on commit.
              if (candidate == null)
              {
                if (this.m_curAction == this.m_actionReserve1)
                  candidate = this.m_actionReserve2;
                else
                  candidate = this.m_actionReserve1;
                candidate.m_combo = comboCursor;
                candidate.m_action = action;
                candidate.m_input = current;
                break;
              }
              break;
            }
          }
        }
        // The jump target is tried only when this combo's next action did not match. For example, with
        // m_mayJump = 0 a chain can restart at its first action.
        if (comboCursor.m_nextAction == -2 && action.m_mayJump >= 0)
        {
          CharacterComboControllerDesc.Action jumpAction = comboCursor.m_desc.m_actions[action.m_mayJump];
          using (List<CharacterComboControllerDesc.ActionInput>.Enumerator enumerator = jumpAction.m_inputs.GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              CharacterComboControllerDesc.ActionInput current = enumerator.Current;
              if (current.m_input == inputAction)
              {
                comboCursor.m_nextAction = action.m_mayJump;
                if (candidate == null)
                {
                  if (this.m_curAction == this.m_actionReserve1)
                    candidate = this.m_actionReserve2;
                  else
                    candidate = this.m_actionReserve1;
                  candidate.m_combo = comboCursor;
                  candidate.m_action = jumpAction;
                  candidate.m_input = current;
                  break;
                }
                break;
              }
            }
          }
        }
      }
    }
    // No combo matched: a pending action is dropped and that change is reported; with nothing
    // pending there is no change.
    if (candidate == null)
    {
      if (this.m_nextAction == null)
        return false;
      this.m_nextAction = null;
      return true;
    }
    if (this.m_nextAction == null)
    {
      this.m_nextAction = candidate;
      return true;
    }
    if (candidate.m_combo != this.m_nextAction.m_combo)
    {
      this.m_nextAction = candidate;
      return true;
    }
    if (candidate.m_action != this.m_nextAction.m_action)
    {
      this.m_nextAction = candidate;
      return true;
    }
    // Same combo, action and input as the pending one counts as no change.
    if (candidate.m_input == this.m_nextAction.m_input)
      return false;
    this.m_nextAction = candidate;
    return true;
  }

  /// <summary>
  /// As a real-time multiplayer client only the penalty flag is set and the combo state is left as
  /// is; otherwise the full ForceReset runs.
  /// </summary>
  public void Reset(bool isPenalty = true)
  {
    if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
      this.SetPenalty(isPenalty);
    else
      this.ForceReset(isPenalty);
  }

  /// <summary>
  /// Only the current mode's cursors go back to -1; cursors of other modes keep their positions
  /// until that mode is selected through SwichMode.
  /// </summary>
  public void ForceReset(bool isPenalty = true)
  {
    using (List<CharacterComboController.ComboCursor>.Enumerator enumerator = this.m_modes[this.m_curMode].GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        CharacterComboController.ComboCursor current = enumerator.Current;
        current.m_curAction = -1;
      }
    }
    this.m_curAction = null;
    this.m_nextAction = null;
    this.m_comboCounter = 0;
    this.m_punchCount.Clear();
    this.m_history.Clear();
    this.m_lastActionType = CharacterComboControllerDesc.ActionType.Number;
    this.SetPenalty(isPenalty);
  }

  private void SetPenalty(bool penalty)
  {
    this.m_penalty = penalty;
  }

  /// <summary>
  /// The mode changes before ForceReset so the reset rewinds the new mode's cursors; the penalty
  /// flag is set to true.
  /// </summary>
  public void SwichMode(int mode)
  {
    this.m_curMode = mode;
    this.ForceReset(true);
  }

  /// <summary>
  /// Position of one combo: m_curAction is the index of the last committed action, -1 before the
  /// first and -2 once the combo failed; m_nextAction holds the Process result for the coming
  /// commit.
  /// </summary>
  public class ComboCursor
  {
    public int m_curAction = -1;
    public int m_nextAction = -1;
    public CharacterComboControllerDesc.Combo m_desc;

    public ComboCursor(CharacterComboControllerDesc.Combo desc)
    {
      this.m_desc = desc;
    }
  }

  /// <summary>
  /// A chosen step: the combo cursor it belongs to, the action and the specific input that matched.
  /// </summary>
  public class Cursor
  {
    public CharacterComboControllerDesc.ActionInput m_input;
    public CharacterComboController.ComboCursor m_combo;
    public CharacterComboControllerDesc.Action m_action;
  }
}
