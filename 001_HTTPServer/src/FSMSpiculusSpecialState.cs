/// <summary>
/// State that issues the controller's counter-attack on start and finishes once the
/// CharacterSpiculus no longer has a QTE human. Its finish hook only calls the base.
/// </summary>
public class FSMSpiculusSpecialState : FSMState
{
    public FSMSpiculusSpecialState(string name) : base(name) {}

    public override bool IsFinished()
    {
        CharacterSpiculus spiculus = GetCallback().GetChar() as CharacterSpiculus;

        return spiculus.GetQTEHuman() == null;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        GetCallback().GetController().ConterAttack();
    }

    public override void OnStateFinished()
    {
        base.OnStateFinished();
    }
}
