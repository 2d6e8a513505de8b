/// <summary>
/// Правило проверки наличия QTE со львом
/// </summary>
public class FSMLionRule : FSMRule
{
    public FSMLionRule(string name) : base(name)
    {
    }

    protected override bool CheckTriggered(FSMState state)
    {
        // Triggers only for a human character with an active lion QTE.
        CharacterHuman character = state.GetCallback().GetChar() as CharacterHuman;
        return character != null && character.GetQTELion() != null;
    }
}
