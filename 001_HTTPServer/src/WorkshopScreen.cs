using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The workshop: the shop's workshop items one at a time, with their name, prices and whether the
/// player owns them. The bar's buttons are previous, next, buy and back; buying asks through the
/// buy board (or the board offering gold when the player lacks it) and buys on OK.
/// </summary>
[Serializable]
public class WorkshopScreen : FrontendPanel
{
    private const int ButtonPrev = 0;
    private const int ButtonNext = 1;
    private const int ButtonBuy = 2;
    private const int ButtonBack = 3;

    [SerializeField]
    private HUDLabel m_nameLabel = new HUDLabel();
    [SerializeField]
    private HUDLabel m_goldPriceLabel = new HUDLabel();
    [SerializeField]
    private HUDLabel m_denariusPriceLabel = new HUDLabel();
    [SerializeField]
    private HUDLabel m_ownedLabel = new HUDLabel();
    [SerializeField]
    private string m_ownedTextId = "workshop_owned";
    [SerializeField]
    private string m_packRemovedTextId = "workshop_pack_restored";

    private readonly List<ShopItem> m_items = new List<ShopItem>();
    private int m_curItem = 0;

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);
        m_nameLabel.Init();
        m_goldPriceLabel.Init();
        m_denariusPriceLabel.Init();
        m_ownedLabel.Init();
        ReloadItems();
    }

    /// <summary>
    /// Takes the workshop items of the shop again, keeping the shown item when it is still there.
    /// </summary>
    public void ReloadItems()
    {
        ShopItem shown = GetCurrentItem();
        m_items.Clear();
        m_items.AddRange(Singleton<ShopManager>.Instance.GetWorkshopItems());
        int index = shown != null ? m_items.IndexOf(shown) : -1;
        SetCurrent(index >= 0 ? index : 0);
    }

    public ShopItem GetCurrentItem()
    {
        return m_curItem >= 0 && m_curItem < m_items.Count ? m_items[m_curItem] : null;
    }

    /// <summary>
    /// Shows the item of that id, when the workshop has it.
    /// </summary>
    public void ShowItem(int itemId)
    {
        int index = m_items.FindIndex(i => i.m_id == itemId);
        if (index >= 0)
        {
            SetCurrent(index);
        }
    }

    public void OnResetProfile()
    {
        ReloadItems();
    }

    /// <summary>
    /// A special pack was bought for good: it leaves the workshop (and, when asked, the player is
    /// told it will come back on a restore).
    /// </summary>
    public void DeleteSpecialPack(int index, bool showRestoreMessage)
    {
        if (index < 0 || index >= Singleton<ShopManager>.Instance.GetWorkshopItems().Count)
        {
            return;
        }
        Singleton<ShopManager>.Instance.GetWorkshopItems().RemoveAt(index);
        ReloadItems();
        if (showRestoreMessage)
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.BoostersMovedToDeposit, null, m_packRemovedTextId.Translate());
        }
    }

    /// <summary>
    /// An item given outside the shop (an award) is now owned: the shown texts follow.
    /// </summary>
    public void AddShopItemInInventory(int itemId)
    {
        if (!SingletonGameObject<Profile>.Instance.GetInventory().IsOwned(itemId))
        {
            SingletonGameObject<Profile>.Instance.GetInventory().AddItem(itemId);
        }
        UpdateTexts();
    }

    public void AddKollhidSword()
    {
        AddShopItemInInventory(SingletonGameObject<Profile>.Instance.GetInventory().GetKolhidSwordId());
    }

    /// <summary>
    /// Moves by step through the items, wrapping at both ends.
    /// </summary>
    public void Move(int step)
    {
        if (m_items.Count == 0)
        {
            return;
        }
        SetCurrent(((m_curItem + step) % m_items.Count + m_items.Count) % m_items.Count);
    }

    private void SetCurrent(int index)
    {
        m_curItem = Mathf.Clamp(index, 0, Mathf.Max(0, m_items.Count - 1));
        UpdateTexts();
    }

    private void UpdateTexts()
    {
        ShopItem item = GetCurrentItem();
        if (item == null)
        {
            m_nameLabel.SetText(string.Empty);
            m_goldPriceLabel.SetText(string.Empty);
            m_denariusPriceLabel.SetText(string.Empty);
            m_ownedLabel.SetText(string.Empty);
            return;
        }
        m_nameLabel.SetText(item.GetName(true));
        m_goldPriceLabel.SetText(item.DiscountedGoldPrice.ToString());
        m_denariusPriceLabel.SetText(item.DiscountedDenariusPrice.ToString());
        bool owned = SingletonGameObject<Profile>.Instance.GetInventory().IsOwned(item.m_id);
        m_ownedLabel.SetText(owned ? m_ownedTextId.Translate() : string.Empty);
    }

    /// <summary>
    /// Asks to buy the shown item; an owned one is not offered again.
    /// </summary>
    public void BuyCurrent()
    {
        ShopItem item = GetCurrentItem();
        if (item == null || SingletonGameObject<Profile>.Instance.GetInventory().IsOwned(item.m_id))
        {
            return;
        }
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.BuyMessage, item, OnBuyAnswer);
    }

    private void OnBuyAnswer(MessageBoardManager.Messages message, MessageBoardManager.MessageBoardState state)
    {
        ShopItem item = GetCurrentItem();
        if (state != MessageBoardManager.MessageBoardState.Ok || item == null)
        {
            return;
        }
        if (!Singleton<BuyManager>.Instance.Buy(item, null, false))
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.BuyGoldMessageBuyItem, item, null);
            return;
        }
        SingletonGameObject<Profile>.Instance.SaveAll();
        m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoneySound));
        UpdateTexts();
    }

    public override bool Back()
    {
        Hide();
        m_listener.CallMethod(i => i.OnButtonPressed(m_prevPanel, FrontendManager.SoundType.MoveBack));
        return true;
    }

    public override void Draw()
    {
        if (!m_active)
        {
            return;
        }
        m_nameLabel.Draw();
        m_goldPriceLabel.Draw();
        m_denariusPriceLabel.Draw();
        m_ownedLabel.Draw();
        switch (m_buttons.Draw(!m_isHiding))
        {
            case ButtonPrev:
                Move(-1);
                break;
            case ButtonNext:
                Move(1);
                break;
            case ButtonBuy:
                BuyCurrent();
                break;
            case ButtonBack:
                Back();
                break;
        }
        m_joystickKeyboardHelpButton.DrawWithText();
    }
}
