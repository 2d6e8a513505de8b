using UnityEngine;

/// <summary>
/// Купили ли мы улучшение "убираем рекламу"
/// </summary>
[SerializeField]
public class ShopItemNoAds : ShopItemInApp
{
    public ShopItemNoAds()
        : base(Group.NoAds)
    {
    }

    /// <summary>
    /// Sets the flag before base.Buy so the save includes it.
    /// </summary>
    public override void Buy(CharacterHuman owner)
    {
        SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetNoAds(true);
        base.Buy(owner);
    }
}
