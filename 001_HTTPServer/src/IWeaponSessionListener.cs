/// <summary>
/// Callbacks for mace stuns, spear penetrations and sword bleeds, each with a count.
/// </summary>
public interface IWeaponSessionListener 
{
    void OnMaceStun(int differentCount);
    void OnSpearPenetrate(int differentCount);
    void OnSwordBleed(int differentCount);
}
