/// <summary>
/// Transit state that locks the controller's target character onto this lion, the opposite
/// direction to FSMLionLockState. When that character is the player and this character is a lion,
/// it also plays the lion's penetrate effect at the lion's transform, using its locomotion's
/// offset.
/// </summary>
public class FSMLionTargetLockState : FSMState
{
    public FSMLionTargetLockState(string name) : base(name) {}

    public override bool IsFinished()
    {
        return true;
    }

    public override bool IsTransit()
    {
        return true;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        Character character = GetCallback().GetController().GetTarget().GetCharacter();
        Target target = new Target(GetCallback().GetChar());

        SingletonManual<LockManager>.Instance.Lock(character, target, false); 

        if (character.IsPlayer())
        {
            if (target.GetCharacter().IsLion())
            {
                // The effect id is looked up by the name the lion's locomotion provides.
                int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(target.GetCharacter().GetLocomotion().GetPenetrateEffectName());
                SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, target.GetCharacter().GetTransform(), target.GetCharacter().GetLocomotion().GetPenetrateOffset(), UnityEngine.Quaternion.identity, false, false, 0);
            }
        }
    }
}
