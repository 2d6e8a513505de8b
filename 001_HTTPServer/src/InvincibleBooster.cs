/// <summary>
/// While it runs, hits on its owner are ignored.
/// </summary>
public class InvincibleBooster : Booster
{
    public override BoosterType BoostType
    {
        get { return BoosterType.InvincibleBooster; }
    }

    protected override void OnActivate()
    {
        Owner.BoosterHitImmune = true;
    }

    protected override void OnComplete()
    {
        Owner.BoosterHitImmune = false;
    }
}
