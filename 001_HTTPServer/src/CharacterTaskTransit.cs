/// <summary>
/// Hands its locomotion and description to the CharacterTask base, then reads that description back
/// with its specific type.
/// </summary>
public class CharacterTaskTransit : CharacterTask
{
    public CharacterTaskTransit(CharacterLocomotion locomotion, CharacterTaskTransitDesc desc) :
        base(locomotion, desc)
    {
    }

    public CharacterTaskTransitDesc GetDesc()
    {
        // The as cast returns null rather than throwing when the stored description is of another
        // type.
        return base.GetDesc() as CharacterTaskTransitDesc;
    }
}
