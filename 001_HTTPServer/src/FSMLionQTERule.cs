/// <summary>
/// Rule that fires while the lion's character is in its QTE state.
/// </summary>
public class FSMLionQTERule : FSMRule
{
    public FSMLionQTERule(string name) : base(name)
    {}

    protected override bool CheckTriggered(FSMState state)
    {
        CharacterLion lion = GetState().GetCallback().GetChar() as CharacterLion;

        return lion.StateIsQTE();
    }
}
