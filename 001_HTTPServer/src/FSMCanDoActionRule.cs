/// <summary>
/// Passes unless the character is stunned, flying or being hit, checked on the character cast to
/// CharacterHuman.
/// </summary>
public class FSMCanDoActionRule : FSMRule
{
    public FSMCanDoActionRule( string name ) : base( name )
    {
    }

    protected override bool CheckTriggered( FSMState state )
    {
        CharacterHuman character = GetState().GetCallback().GetChar() as CharacterHuman;
        if ( character.StateIsStunning() )
        {
            return false;
        }

        if ( character.StateIsFlying() )
        {
            return false;
        }

        if ( character.StateIsHitting() )
        {
            return false;
        }

        return true;
    }
}
