/// <summary>
/// Rule that fires when the target character is not the player, or when the player's current
/// opponent is this lion. It fails only when the player is engaged with someone else or with
/// nobody.
/// </summary>
public class FSMLionTargetLockedRule : FSMRule
{
    public FSMLionTargetLockedRule(string name) : base(name)
    {}

    protected override bool CheckTriggered(FSMState state)
    {
        Character character = GetState().GetCallback().GetController().GetTarget().GetCharacter();

        if (!character.IsPlayer())
        {
            return true;
        }

        if (character.GetOpponent() != null && character.GetOpponent().GetCharacter() == GetState().GetCallback().GetChar())
        {
            return true;
        }

        return false;
    }
}
