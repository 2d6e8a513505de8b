/// <summary>
/// The local player's boosters: counts from the profile's inventory, the equipped ones from the
/// profile's time-shift settings.
/// </summary>
public class PlayerBoosterCountController : IBoosterCountController
{
    /// <summary>
    /// -1 when the inventory has none of it.
    /// </summary>
    public int GetCount(int shopId)
    {
        return SingletonGameObject<Profile>.Instance.GetInventory().GetBoosterCount(shopId);
    }

    public void IncCount(int shopId)
    {
        SingletonGameObject<Profile>.Instance.GetInventory().AddBooster(shopId, 1);
    }

    public void DecCount(int shopId)
    {
        SingletonGameObject<Profile>.Instance.GetInventory().DecreaseBoosterCount(shopId, 1);
    }

    public int[] GetBootersIDs()
    {
        TimeShiftSettings settings = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
        return new int[] { settings.FirstBoosterID, settings.SecondBoosterID, settings.ThirdBoosterID };
    }
}
