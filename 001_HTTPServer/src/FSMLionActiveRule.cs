/// <summary>
/// Rule that passes when the Distributor has no active lion for the controller's target character,
/// or when that active lion is this state's own character.
/// </summary>
public class FSMLionActiveRule : FSMRule
{
    public FSMLionActiveRule(string name) : base(name)
    {}

    protected override bool CheckTriggered(FSMState state)
    {
        Character result = SingletonManual<Distributor>.Instance.GetActiveLion(GetState().GetCallback().GetController().GetTarget().GetCharacter());
		if (result == null)
        {
            return true;
        }

		Character lion = GetState().GetCallback().GetChar();

        return result == lion;
    }
}
