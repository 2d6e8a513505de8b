/*
 * Loads and holds the combo description for one character type: an array of modes, each with a
 * super-attack block and a list of combos, where a combo is an ordered list of actions, an action
 * lists the inputs that trigger it and each input carries attack tasks and optional gore groups.
 * Init reads the compiled binary asset and then gathers every attack task ID into a set.
 * InitFromXML builds the same tree from the XML asset through ParseMode, ParseCombo,
 * ParseSuperAttacks and ParseDeadGore. Both loaders set m_type first, because the asset path, the
 * mode count and the input and arming-type lookups depend on it. CharacterComboController reads
 * the result through GetModes and GetAttackTasks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using UnityEngine;

public class CharacterComboControllerDesc
{
  /// <summary>
  /// One slot per arming type from GetArmingTypeNumber; null until a loader runs, and slots a
  /// loader does not fill stay null.
  /// </summary>
  private CharacterComboControllerDesc.Mode[] m_modes = null;
  /// <summary>
  /// Union of task IDs used by the combos and super attacks, rebuilt by CollectAttackTasks.
  /// </summary>
  private HashSet<int> m_attackTasks = new HashSet<int>();
  private Character.Type m_type = Character.Type.Number;

  /// <summary>
  /// Loads the binary data only. Attack tasks are collected even when loading fails, and stay
  /// empty if no modes were loaded.
  /// </summary>
  public bool Init(Character.Type charType)
  {
    bool loaded = this.InitFromBin(charType);
    this.CollectAttackTasks();
    return loaded;
  }

  /// <summary>
  /// Builds the modes from the XML asset at GetXmlPath, turning task names into IDs through the
  /// character type's locomotion description; returns false without touching m_modes when the asset
  /// is missing.
  /// </summary>
  public bool InitFromXML(Character.Type charType)
  {
    this.m_type = charType;
    CharacterLocomotionDesc locomotionDesc = Singleton<CharacterLocomotionManager>.Instance.GetLocomotionDesc(this.m_type);
    UnityEngine.Object asset = ResourcesProvider.LoadSync(this.GetXmlPath());
    if (asset == null)
      return false;
    XmlDocument xmlDocument = new XmlDocument();
    xmlDocument.LoadXml((asset as TextAsset).text);
    XmlNode xmlNode = xmlDocument["Combos"];
    bool parsed = true;
    this.m_modes = new CharacterComboControllerDesc.Mode[this.GetArmingTypeNumber()];
    foreach (XmlNode current in xmlNode)
    {
      string name = current.Attributes["Name"].Value;
      // Each child of the Combos root is a mode whose Name attribute picks its slot through
      // GetArmingTypeByName, so modes can appear in any order and a name listed twice replaces the
      // earlier mode.
      parsed &= this.ParseMode(current, out this.m_modes[this.GetArmingTypeByName(name)], locomotionDesc);
    }
    ResourcesProvider.UnloadAsset(asset);
    return parsed;
  }

  /// <summary>
  /// Reads, in order: a byte mode count; per mode four floats (power, stamina, stamina burn,
  /// amplifier), a byte super-attack count with start and end task bytes plus a gore block each,
  /// then a byte combo count; per combo a byte action count; per action a signed type byte, a
  /// signed jump byte, power and stamina floats and a byte input count; per input an input byte, a
  /// byte task count with id and start-point byte pairs, and a gore block. A gore block is a byte
  /// count, then per group a float minimum and three part bytes. Returns false when the asset is
  /// missing.
  /// </summary>
  private bool InitFromBin(Character.Type charType)
  {
    this.m_type = charType;
    CharacterLocomotionDesc locomotionDesc = Singleton<CharacterLocomotionManager>.Instance.GetLocomotionDesc(this.m_type);
    // Same path as the XML with Bin appended, e.g. Config/Characters/Druid/ComboBin.
    UnityEngine.Object asset = ResourcesProvider.LoadSync(string.Concat(this.GetXmlPath(), "Bin"));
    if (asset == null)
      return false;
    BinaryReader binaryReader = new BinaryReader(new MemoryStream((asset as TextAsset).bytes));
    this.m_modes = new CharacterComboControllerDesc.Mode[this.GetArmingTypeNumber()];
    int modeCount = binaryReader.ReadByte();
    // Modes fill slots 0, 1, 2 and on in file order rather than by name, so the mode count must
    // not exceed GetArmingTypeNumber and the file order decides each mode's index.
    for (int modeIndex = 0; modeIndex < modeCount; ++modeIndex)
    {
      this.m_modes[modeIndex] = new CharacterComboControllerDesc.Mode();
      this.m_modes[modeIndex].m_super.m_power = binaryReader.ReadSingle();
      this.m_modes[modeIndex].m_super.m_stamina = binaryReader.ReadSingle();
      this.m_modes[modeIndex].m_super.m_staminaBurn = binaryReader.ReadSingle();
      this.m_modes[modeIndex].m_super.m_amplifier = binaryReader.ReadSingle();
      int superAttackCount = binaryReader.ReadByte();
      for (int superAttackIndex = 0; superAttackIndex < superAttackCount; ++superAttackIndex)
      {
        CharacterComboControllerDesc.SuperAttack superAttack;
        superAttack.m_startTaskID = binaryReader.ReadByte();
        superAttack.m_endTaskID = binaryReader.ReadByte();
        byte count = binaryReader.ReadByte();
        // A zero count stores null rather than an empty DeadGore, matching the XML loader when no
        // DeadGore element exists.
        if (count != 0)
        {
          superAttack.m_deadGore = new CharacterComboControllerDesc.DeadGore(count);
          for (byte goreIndex = 0; goreIndex < count; ++goreIndex)
          {
            CharacterComboControllerDesc.GoreGroup goreGroup = new CharacterComboControllerDesc.GoreGroup();
            goreGroup.m_minValue = binaryReader.ReadSingle();
            // Part bytes come in cutoff, hide, precut order, which differs from the field order of
            // GoreGroup.
            goreGroup.m_cutoff = (CharacterPart) binaryReader.ReadByte();
            goreGroup.m_hide = (CharacterPart) binaryReader.ReadByte();
            goreGroup.m_precut = (CharacterPart) binaryReader.ReadByte();
            superAttack.m_deadGore.Add(goreGroup);
          }
        }
        else
          superAttack.m_deadGore = null;
        this.m_modes[modeIndex].m_super.m_attacks.Add(superAttack);
      }
      int comboCount = binaryReader.ReadByte();
      for (int comboIndex = 0; comboIndex < comboCount; ++comboIndex)
      {
        CharacterComboControllerDesc.Combo combo = new CharacterComboControllerDesc.Combo();
        int actionCount = binaryReader.ReadByte();
        for (int actionIndex = 0; actionIndex < actionCount; ++actionIndex)
        {
          CharacterComboControllerDesc.Action action = new CharacterComboControllerDesc.Action();
          // Type and jump are signed bytes so a jump of -1 (no jump) survives; inputs, task IDs
          // and start points are unsigned bytes, 0 to 255.
          action.m_type = (CharacterComboControllerDesc.ActionType) binaryReader.ReadSByte();
          action.m_mayJump = binaryReader.ReadSByte();
          action.m_power = binaryReader.ReadSingle();
          action.m_stamina = binaryReader.ReadSingle();
          int inputCount = binaryReader.ReadByte();
          for (int inputIndex = 0; inputIndex < inputCount; ++inputIndex)
          {
            CharacterComboControllerDesc.ActionInput actionInput = new CharacterComboControllerDesc.ActionInput();
            actionInput.m_input = binaryReader.ReadByte();
            int taskCount = binaryReader.ReadByte();
            for (int taskIndex = 0; taskIndex < taskCount; ++taskIndex)
            {
              CharacterComboControllerDesc.Task task;
              task.m_id = binaryReader.ReadByte();
              task.m_startPoint = binaryReader.ReadByte();
              actionInput.m_tasks.Add(task);
            }
            byte goreCount = binaryReader.ReadByte();
            if (goreCount != 0)
            {
              actionInput.m_deadGore = new CharacterComboControllerDesc.DeadGore(goreCount);
              for (byte goreIndex = 0; goreIndex < goreCount; ++goreIndex)
              {
                CharacterComboControllerDesc.GoreGroup goreGroup = new CharacterComboControllerDesc.GoreGroup();
                goreGroup.m_minValue = binaryReader.ReadSingle();
                goreGroup.m_cutoff = (CharacterPart) binaryReader.ReadByte();
                goreGroup.m_hide = (CharacterPart) binaryReader.ReadByte();
                goreGroup.m_precut = (CharacterPart) binaryReader.ReadByte();
                actionInput.m_deadGore.Add(goreGroup);
              }
            }
            else
              actionInput.m_deadGore = null;
            action.m_inputs.Add(actionInput);
          }
          combo.m_actions.Add(action);
        }
        this.m_modes[modeIndex].m_combos.Add(combo);
      }
    }
    binaryReader.Close();
    ResourcesProvider.UnloadAsset(asset);
    return true;
  }

  [Conditional("UNITY_EDITOR")]
  public void SaveAsBin()
  {
  }

  /// <summary>
  /// Keeps the part of the type name after its last underscore, e.g. AI_Boss_Kolhid gives
  /// Config/Characters/Kolhid/Combo, and Player_Standard, AI_Standard and MP_Standard all share
  /// Config/Characters/Standard/Combo; a name without an underscore is used whole because
  /// LastIndexOf returns -1.
  /// </summary>
  private string GetXmlPath()
  {
    string name = this.m_type.ToString();
    string str = name.Substring(name.LastIndexOf("_") + 1);
    return "Config/Characters/" + str + "/Combo";
  }

  [Conditional("UNITY_EDITOR")]
  private void CheckAttackMarkers()
  {
  }

  [Conditional("UNITY_EDITOR")]
  private void CheckAttacksInfo()
  {
  }

  /// <summary>
  /// Walks every mode, combo, action, input and task to add task IDs, and adds each super attack's
  /// end task ID but not its start task ID; the set drops duplicates. With m_modes null the set is
  /// left empty.
  /// </summary>
  private void CollectAttackTasks()
  {
    this.m_attackTasks.Clear();
    if (this.m_modes == null)
      return;
    foreach (CharacterComboControllerDesc.Mode mode in this.m_modes)
    {
      using (List<CharacterComboControllerDesc.Combo>.Enumerator enumerator = mode.m_combos.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CharacterComboControllerDesc.Combo combo = enumerator.Current;
          using (List<CharacterComboControllerDesc.Action>.Enumerator actionEnumerator = combo.m_actions.GetEnumerator())
          {
            while (actionEnumerator.MoveNext())
            {
              CharacterComboControllerDesc.Action action = actionEnumerator.Current;
              using (List<CharacterComboControllerDesc.ActionInput>.Enumerator inputEnumerator = action.m_inputs.GetEnumerator())
              {
                while (inputEnumerator.MoveNext())
                {
                  CharacterComboControllerDesc.ActionInput actionInput = inputEnumerator.Current;
                  using (List<CharacterComboControllerDesc.Task>.Enumerator taskEnumerator = actionInput.m_tasks.GetEnumerator())
                  {
                    while (taskEnumerator.MoveNext())
                    {
                      CharacterComboControllerDesc.Task task = taskEnumerator.Current;
                      this.m_attackTasks.Add(task.m_id);
                    }
                  }
                }
              }
            }
          }
        }
      }
      using (List<CharacterComboControllerDesc.SuperAttack>.Enumerator enumerator = mode.m_super.m_attacks.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CharacterComboControllerDesc.SuperAttack current = enumerator.Current;
          this.m_attackTasks.Add(current.m_endTaskID);
        }
      }
    }
  }

  /// <summary>
  /// Maps an input name to its ID through the state controller of the character's family: the
  /// human-like types share one table, each listed boss has its own, and other types reach
  /// Assert.Throw and 0.
  /// </summary>
  private int GetActionByName(string name)
  {
    switch (this.m_type)
    {
      case Character.Type.Player_Standard:
      case Character.Type.AI_Thin:
      case Character.Type.AI_Standard:
      case Character.Type.AI_Fat:
      case Character.Type.AI_Giant:
      case Character.Type.MP_Standard:
        return CharacterStateControllerHuman.GetActionByName(name);
      case Character.Type.AI_Boss_Druid:
        return CharacterStateControllerDruid.GetActionByName(name);
      case Character.Type.AI_Boss_Kolhid:
        return CharacterStateControllerKolhid.GetActionByName(name);
      case Character.Type.AI_Boss_Berserker:
        return CharacterStateControllerBerserker.GetActionByName(name);
      case Character.Type.AI_Boss_Spiculus:
        return CharacterStateControllerSpiculus.GetActionByName(name);
      default:
        Assert.Throw("Unknown CharacterType '" + this.m_type + "'!");
        return 0;
    }
  }

  /// <summary>
  /// Linear, case-sensitive search over the enum names from Regular to GrandMasterFin; Number is
  /// never matched and is what an unknown name yields after Assert.Throw.
  /// </summary>
  private CharacterComboControllerDesc.ActionType GetActionTypeByName(string name)
  {
    for (CharacterComboControllerDesc.ActionType actionType = CharacterComboControllerDesc.ActionType.Regular; actionType < CharacterComboControllerDesc.ActionType.Number; ++actionType)
    {
      if (actionType.ToString() == name)
        return actionType;
    }
    Assert.Throw(string.Format("Unknown action type name '{0}'!", name));
    return CharacterComboControllerDesc.ActionType.Number;
  }

  /// <summary>
  /// Maps a mode name to its slot in m_modes; AI_Lion has one slot, so every name maps to 0.
  /// </summary>
  private int GetArmingTypeByName(string name)
  {
    switch (this.m_type)
    {
      case Character.Type.Player_Standard:
      case Character.Type.AI_Thin:
      case Character.Type.AI_Standard:
      case Character.Type.AI_Fat:
      case Character.Type.AI_Giant:
      case Character.Type.MP_Standard:
        return CharacterHuman.GetArmingTypeByName(name);
      case Character.Type.AI_Boss_Druid:
        return CharacterDruid.GetArmingTypeByName(name);
      case Character.Type.AI_Boss_Kolhid:
        return CharacterKolhid.GetArmingTypeByName(name);
      case Character.Type.AI_Boss_Berserker:
        return CharacterBerserker.GetArmingTypeByName(name);
      case Character.Type.AI_Lion:
        return 0;
      case Character.Type.AI_Boss_Spiculus:
        return CharacterSpiculus.GetArmingTypeByName(name);
      default:
        Assert.Throw("Unknown CharacterType '" + this.m_type + "'!");
        return 0;
    }
  }

  /// <summary>
  /// Sets the length of m_modes in both loaders; AI_Lion gets a single mode.
  /// </summary>
  private int GetArmingTypeNumber()
  {
    switch (this.m_type)
    {
      case Character.Type.Player_Standard:
      case Character.Type.AI_Thin:
      case Character.Type.AI_Standard:
      case Character.Type.AI_Fat:
      case Character.Type.AI_Giant:
      case Character.Type.MP_Standard:
        return CharacterHuman.GetArmingTypeNumber();
      case Character.Type.AI_Boss_Druid:
        return CharacterDruid.GetArmingTypeNumber();
      case Character.Type.AI_Boss_Kolhid:
        return CharacterKolhid.GetArmingTypeNumber();
      case Character.Type.AI_Boss_Berserker:
        return CharacterBerserker.GetArmingTypeNumber();
      case Character.Type.AI_Lion:
        return 1;
      case Character.Type.AI_Boss_Spiculus:
        return CharacterSpiculus.GetArmingTypeNumber();
      default:
        Assert.Throw("Unknown CharacterType '" + this.m_type + "'!");
        return 0;
    }
  }

  public HashSet<int> GetAttackTasks()
  {
    return this.m_attackTasks;
  }

  public CharacterComboControllerDesc.Mode[] GetModes()
  {
    return this.m_modes;
  }

  /// <summary>
  /// Appends one Combo to mode: each child of xmlCombo is an action, and each child of an action is
  /// an input with a Tasks list and an optional DeadGore block.
  /// </summary>
  private bool ParseCombo(XmlNode xmlCombo, CharacterComboControllerDesc.Mode mode, CharacterLocomotionDesc locomotion)
  {
    bool parsed = true;
    CharacterComboControllerDesc.Combo combo = new CharacterComboControllerDesc.Combo();
    foreach (XmlNode xmlAction in xmlCombo)
    {
      CharacterComboControllerDesc.Action action = new CharacterComboControllerDesc.Action();
      // Type is optional; without it the action keeps the enum default, Regular.
      XmlAttribute attribute = xmlAction.Attributes["Type"];
      if (attribute != null)
        action.m_type = this.GetActionTypeByName(attribute.Value);
      // Without MayJumpToAction the action keeps -1, which CharacterComboController reads as no
      // jump target.
      XmlAttribute xmlAttribute = xmlAction.Attributes["MayJumpToAction"];
      if (xmlAttribute != null)
        action.m_mayJump = Convert.ToInt32(xmlAttribute.Value);
      // Power and Stamina must be present and are parsed with the invariant culture, so 1.5 reads
      // as one and a half whatever the machine's locale.
      action.m_power = Convert.ToSingle(xmlAction.Attributes["Power"].Value, System.Globalization.CultureInfo.InvariantCulture);
      action.m_stamina = Convert.ToSingle(xmlAction.Attributes["Stamina"].Value, System.Globalization.CultureInfo.InvariantCulture);
      foreach (XmlNode xmlInput in xmlAction)
      {
        CharacterComboControllerDesc.ActionInput actionInput = new CharacterComboControllerDesc.ActionInput();
        string name = xmlInput.Attributes["Name"].Value;
        actionInput.m_input = this.GetActionByName(name);
        // Every input needs a Tasks element; task names become IDs through the locomotion
        // description and StartPoint is read as an integer.
        foreach (XmlNode xmlTask in xmlInput["Tasks"])
        {
          CharacterComboControllerDesc.Task task;
          string taskName = xmlTask.Attributes["Name"].Value;
          task.m_id = locomotion.GetTaskIDByName(taskName);
          task.m_startPoint = Convert.ToInt32(xmlTask.Attributes["StartPoint"].Value);
          actionInput.m_tasks.Add(task);
        }
        this.ParseDeadGore(xmlInput, ref actionInput.m_deadGore);
        action.m_inputs.Add(actionInput);
      }
      combo.m_actions.Add(action);
    }
    mode.m_combos.Add(combo);
    return parsed;
  }

  /// <summary>
  /// Fills deadGore only when xmlAttack has a DeadGore child, otherwise leaves it as passed in.
  /// Each element child becomes a GoreGroup with a MinValue threshold and part flags.
  /// </summary>
  private void ParseDeadGore(XmlNode xmlAttack, ref CharacterComboControllerDesc.DeadGore deadGore)
  {
    XmlElement xmlElement = xmlAttack["DeadGore"];
    if (xmlElement == null)
      return;
    // Capacity counts every child node, comments included, while only element children are added.
    deadGore = new CharacterComboControllerDesc.DeadGore(xmlElement.ChildNodes.Count);
    int index = 0;
    foreach (XmlNode goreNode in xmlElement)
    {
      if (!(goreNode is XmlElement))
        continue;
      CharacterComboControllerDesc.GoreGroup goreGroup = new CharacterComboControllerDesc.GoreGroup();
      goreGroup.m_minValue = Convert.ToSingle(goreNode.Attributes["MinValue"].Value, System.Globalization.CultureInfo.InvariantCulture);
      foreach (XmlElement partElement in goreNode)
      {
        CharacterPart validDismemberment = Punchable.GetPartTypeByName(partElement.Attributes["Value"].Value);
        string name = partElement.Name;
        // Parts are combined with bitwise OR, so two PartCutoff children naming different parts
        // both end up in m_cutoff.
        if (name == "PartCutoff")
          goreGroup.m_cutoff = goreGroup.m_cutoff | validDismemberment;
        else if (name == "PartPrecut")
          goreGroup.m_precut = goreGroup.m_precut | validDismemberment;
        else if (name == "PartHide")
          goreGroup.m_hide = goreGroup.m_hide | validDismemberment;
        else
          Assert.Throw("Unknown gore type '" + name + "'");
      }
      deadGore.Add(goreGroup);
      ++index;
    }
  }

  /// <summary>
  /// Creates a fresh Mode and dispatches each child: each Combo section adds one combo,
  /// SuperAttacks fills the super block, and comment nodes are skipped; any other name goes to
  /// Assert.Throw.
  /// </summary>
  private bool ParseMode(XmlNode xmlMode, out CharacterComboControllerDesc.Mode mode, CharacterLocomotionDesc locomotion)
  {
    bool parsed = true;
    mode = new CharacterComboControllerDesc.Mode();
    foreach (XmlNode current in xmlMode)
    {
      if (current.Name == "Combo")
        this.ParseCombo(current, mode, locomotion);
      else if (current.Name == "SuperAttacks")
        this.ParseSuperAttacks(current, mode, locomotion);
      else if (!(current.Name == "#comment"))
        Assert.Throw("Unknown section in combo.xml '" + current.Name + "'!");
    }
    return parsed;
  }

  /// <summary>
  /// Reads four float attributes with the invariant culture, then turns each child into a
  /// SuperAttack from its StartTask and EndTask names, with optional gore. A second SuperAttacks
  /// section overwrites the floats and appends its attacks.
  /// </summary>
  private bool ParseSuperAttacks(XmlNode xmlCombo, CharacterComboControllerDesc.Mode mode, CharacterLocomotionDesc locomotion)
  {
    bool parsed = true;
    mode.m_super.m_power = Convert.ToSingle(xmlCombo.Attributes["Power"].Value, System.Globalization.CultureInfo.InvariantCulture);
    mode.m_super.m_stamina = Convert.ToSingle(xmlCombo.Attributes["Stamina"].Value, System.Globalization.CultureInfo.InvariantCulture);
    mode.m_super.m_staminaBurn = Convert.ToSingle(xmlCombo.Attributes["StaminaBurn"].Value, System.Globalization.CultureInfo.InvariantCulture);
    mode.m_super.m_amplifier = Convert.ToSingle(xmlCombo.Attributes["Amplifier"].Value, System.Globalization.CultureInfo.InvariantCulture);
    foreach (XmlNode current in xmlCombo)
    {
      CharacterComboControllerDesc.SuperAttack superAttack;
      string startTaskName = current["StartTask"].Attributes["Name"].Value;
      superAttack.m_startTaskID = locomotion.GetTaskIDByName(startTaskName);
      string endTaskName = current["EndTask"].Attributes["Name"].Value;
      superAttack.m_endTaskID = locomotion.GetTaskIDByName(endTaskName);
      // The ref argument must be definitely assigned, and null also stands for an attack without a
      // DeadGore element.
      superAttack.m_deadGore = null;
      this.ParseDeadGore(current, ref superAttack.m_deadGore);
      mode.m_super.m_attacks.Add(superAttack);
    }
    return parsed;
  }

  /// <summary>
  /// One gore threshold: the three part fields hold CharacterPart values for cutoff, precut and
  /// hide.
  /// </summary>
  public class GoreGroup
  {
    public float m_minValue;
    public CharacterPart m_cutoff;
    public CharacterPart m_precut;
    public CharacterPart m_hide;
  }

  public class DeadGore : List<CharacterComboControllerDesc.GoreGroup>
  {
    public DeadGore(int capacity)
      : base(capacity)
    {
    }

    /// <summary>
    /// Returns the first group in stored order whose m_minValue is at most value, or null. With
    /// groups 0.8 then 0.3, value 0.9 gives the first, 0.5 the second and 0.2 null; with 0.3 stored
    /// first, 0.9 would give the 0.3 group, so order decides.
    /// </summary>
    public CharacterComboControllerDesc.GoreGroup FindGoreGroup(float value)
    {
      using (List<CharacterComboControllerDesc.GoreGroup>.Enumerator enumerator = this.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CharacterComboControllerDesc.GoreGroup current = enumerator.Current;
          if (value >= current.m_minValue)
            return current;
        }
      }
      return null;
    }
  }

  public class SuperAttacks
  {
    public float m_power;
    public float m_stamina;
    public float m_staminaBurn;
    public float m_amplifier;
    public List<CharacterComboControllerDesc.SuperAttack> m_attacks;

    public SuperAttacks()
    {
      this.m_attacks = new List<CharacterComboControllerDesc.SuperAttack>();
    }
  }

  /// <summary>
  /// A value type, so List.Add stores a copy of the local each loader fills.
  /// </summary>
  public struct SuperAttack
  {
    public int m_startTaskID;
    public int m_endTaskID;
    public CharacterComboControllerDesc.DeadGore m_deadGore;
  }

  /// <summary>
  /// One input that triggers an action, with the attack tasks it runs; m_input stays -1 until a
  /// loader sets it.
  /// </summary>
  public class ActionInput
  {
    public int m_input = -1;
    public List<CharacterComboControllerDesc.Task> m_tasks = new List<CharacterComboControllerDesc.Task>();
    public CharacterComboControllerDesc.DeadGore m_deadGore;
  }

  public struct Task
  {
    public int m_id;
    public int m_startPoint;
  }

  public class Action
  {
    public List<CharacterComboControllerDesc.ActionInput> m_inputs = new List<CharacterComboControllerDesc.ActionInput>();
    public CharacterComboControllerDesc.ActionType m_type;
    public float m_power;
    public float m_stamina;
    /// <summary>
    /// Index of an action in the same combo that may be matched instead of the next one; -1 means
    /// none.
    /// </summary>
    public int m_mayJump = -1;
  }

  /// <summary>
  /// Number counts the real types and also serves as the none value in GetActionTypeByName and the
  /// controller.
  /// </summary>
  public enum ActionType
  {
    Regular,
    Final,
    PreMaster,
    Combo,
    ComboFin,
    Master,
    MasterFin,
    GrandMaster,
    GrandMasterFin,
    Number,
  }

  public class Combo
  {
    public List<CharacterComboControllerDesc.Action> m_actions = new List<CharacterComboControllerDesc.Action>();
  }

  /// <summary>
  /// Super-attack settings plus the combos available in one arming mode.
  /// </summary>
  public class Mode
  {
    public CharacterComboControllerDesc.SuperAttacks m_super = new CharacterComboControllerDesc.SuperAttacks();
    public List<CharacterComboControllerDesc.Combo> m_combos = new List<CharacterComboControllerDesc.Combo>();
  }
}
