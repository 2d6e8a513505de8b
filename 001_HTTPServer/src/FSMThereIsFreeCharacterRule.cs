/// <summary>
/// FSM Есть свободный персонаж
/// </summary>
public class FSMThereIsFreeCharacterRule : FSMRule
{

    #region Constructors

    public FSMThereIsFreeCharacterRule(string name) : base(name)
    {
    }

    #endregion

    protected override bool CheckTriggered(FSMState state)
    {
        // List.Find returns the first character that is AI, alive, not our own character and has
        // no Distributor target, or null when none matches.
        Character free = SingletonManual<CharacterManager>.Instance.GetCharacters().Find(i => i.IsAI() && i.GetHealth().IsAlive() && i != state.GetCallback().GetChar() && SingletonManual<Distributor>.Instance.GetTarget(i) == null);
        return free != null;
    }
}
