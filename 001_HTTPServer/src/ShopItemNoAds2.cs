using UnityEngine;

/// <summary>
/// Купили ли мы улучшение "убираем рекламу" по новой версии
/// </summary>
[SerializeField]
public class ShopItemNoAds2 : ShopItemInApp
{
	public ShopItemNoAds2()
		: base(Group.NoAds2)
    {
    }

    /// <summary>
    /// Sets the flag before base.Buy so the save includes it.
    /// </summary>
    public override void Buy(CharacterHuman owner)
    {
		SingletonGameObject<Profile>.Instance.GetCurrentSettings().NoAds2 = true;
		base.Buy(owner);
    }
}
