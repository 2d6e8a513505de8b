/*
 * Runs a paused shop panel for the merchant's items, kept in a scroll list with buy, rent and
 * close buttons. SetActive pauses the game, shows the cursor and rebuilds the item list and icons.
 * Tick keeps the selection and its stat lines current. Draw paints the panel and handles both
 * button presses and answers from the message board. Potions are bought; other items are rented
 * once their prefab has loaded; a shortfall of gold opens a store purchase for the smallest gold
 * pack that covers it. Init must run before SetActive. As a BuyManager listener, the panel also
 * keeps analytics totals that the getters read and clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MaclerScreen : IPanel, IBuyManagerListener
{
	[SerializeField]
	private ButtonOneStateWithText m_buyButton;
	[SerializeField]
	private ButtonOneStateWithText m_closeButton;
	[SerializeField]
	private FrontendScrollList m_scrollList = new FrontendScrollList();
	[SerializeField]
	private HUDTexture m_dinariusIcon;
	[SerializeField]
	private HUDLabel m_dinariusLabel;
	[SerializeField]
	private HUDTexture m_goldIcon;
	[SerializeField]
	private HUDLabel m_goldLabel;
	[SerializeField]
	private HUDLabel m_shopItemLabel;
	[SerializeField]
	private HUDLabel m_potionItemLabel;
	[SerializeField]
	private HUDLabel m_title;

	[SerializeField]
	private HUDLabel m_dinariusCost;
	[SerializeField]
	private HUDLabel m_goldCost;
	[SerializeField]
	private HUDTexture m_dinariusCostIcon;
	[SerializeField]
	private HUDTexture m_goldCostIcon;

	[SerializeField]
	private HUDTexture m_leftLeafGold;
	[SerializeField]
	private HUDTexture m_rightLeafGold;

	[SerializeField]
	private FrontendMultiParamLabel m_multiParam1;
	[SerializeField]
	private FrontendMultiParamLabel m_multiParam2;
	[SerializeField]
	private FrontendMultiParamLabel m_multiParam3;

	[SerializeField]
	private Sound m_clickSound = new Sound();
	[SerializeField]
	private AudioClip m_audioClip1 = new AudioClip();
	[SerializeField]
	private AudioClip m_audioClip2 = new AudioClip();
	[SerializeField]
	private AudioClip m_moneyAudioClip = new AudioClip();

	[SerializeField]
	private HUDTextureWH m_leftFrame;
	[SerializeField]
	private Rect m_rightFrame;
	[SerializeField]
	private HUDTextureWH m_upFrame;
	[SerializeField]
	private Rect m_downFrame;
	[SerializeField]
	private HUDTextureWH m_frameLayout;

	[SerializeField]
	private float m_strengthMult = 0.01f;

	[SerializeField]
	private float m_layoutAlpha = 0.5f;
	private Texture2D m_layout;

	[SerializeField]
	private QualityManager.TexturePreference m_texturePreference;

	/// <summary>
	/// Maps each gold pack's discounted gold amount to its shop item id. Dictionary.Add throws on a
	/// repeated key, so two gold packs with the same discounted price would fail Init.
	/// </summary>
	Dictionary<int, int> m_payDictionary = new Dictionary<int, int>();
	List<ShopItem> m_items;

	/// <summary>
	/// Icons loaded by Reset for the scroll list. Money packages and specific packs get no icon.
	/// </summary>
	List<Texture2D> m_images = new List<Texture2D>();

	MessageBoardManager m_messageBoardManager;
	/// <summary>
	/// -1 means no selection has been processed yet, which makes the next Tick rebuild the stat
	/// lines for the current item.
	/// </summary>
	int m_lastItem = -1;

	string m_healthText;

	private bool m_active;
	private bool m_lockClose;
	private bool m_tutorialTask;
	private float m_prevTime;

	private int m_curGarlicPrice = 0;
	private int m_curSalviaPrice = 0;

	// analytics stuff
	private int m_denariiPurchasedForReal = 0;
	private int m_goldPurchasedForReal = 0;
	private string m_namesOfRentedItems;
	private int m_rentedForSum = 0;

	public event Action<IPanel> EventAppearStart;
	public event Action<IPanel> EventHideFinish;

	public void InitSelectableItems(UIJoystickProcessor processor)
	{
		processor.RegisterOwner(this);
	}

	public void DeInitSelectableItems(UIJoystickProcessor processor)
	{
		processor.DeRegisterOwner(this);
	}

	/// <summary>
	/// Only the scroll list takes gamepad input. The buy and close buttons are the selectable
	/// items, and focus starts on buy.
	/// </summary>
	public List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		return new List<IInputableGamepadItem>(new IInputableGamepadItem[]
		                                       {
			m_scrollList
		});
	}



	public List<ISelectableItem> GetSelectableItems()
	{
		return new List<ISelectableItem>()
		{
			m_buyButton,
			m_closeButton
		};
	}

	public ISelectableItem GetStartSelectableItem()
	{
		return m_buyButton;
	}

	public virtual ISelectableItem GetItemForButtonStart()
	{
		return null;
	}

	/// <summary>
	/// Potions, money packages and specific packs are bought; every other group is rented, and the
	/// label follows.
	/// </summary>
	void ApplyBuyText()
	{
		ShopItem item = m_items[m_scrollList.GetCurItem()];

		switch (item.m_group)
		{
		case ShopItem.Group.MoneyPackage:
		case ShopItem.Group.SpecificPack:
		case ShopItem.Group.Potion:
			{
				m_buyButton.SetTextById("btn_buy");
			}
			break;
		default:
			{
				m_buyButton.SetTextById("btn_rent");
			}
			break;
		}
	}

	/// <summary>
	/// A sound type outside these three keeps whichever clip was last assigned, but it is still
	/// played.
	/// </summary>
	public void OnButtonPressed(FrontendManager.SoundType soundType)
	{
		switch (soundType)
		{
		case FrontendManager.SoundType.MoveForward:
			{
				m_clickSound.m_audioSource.clip = m_audioClip1;
			}
			break;
		case FrontendManager.SoundType.MoveBack:
			{
				m_clickSound.m_audioSource.clip = m_audioClip2;
			}
			break;
		case FrontendManager.SoundType.MoneySound:
			{
				m_clickSound.m_audioSource.clip = m_moneyAudioClip;
			}
			break;
		}

		m_clickSound.Play();
	}

	public void SetActive()
	{
		// The shop does not open while an in-game cutscene is running.
		if(SingletonManual<ScenarioManager>.Instance.IngameCutscenes.GetCurrentCutscene() != null)
			return;

		ThumzapSDK.enterShopEvent ();

		SingletonManual<PauseManager>.Instance.SetPause(true);
		SingletonManual<PauseManager>.Instance.SetReason(true);

		Reset();

		if (!m_active)
		{
			SingletonGameObject<CursorController>.Instance.IsNeedShowCursor = true;
			m_active = true;
		}
		
		// Restarting the real-time reference keeps the first Tick from treating the whole time the
		// panel was closed as one step.
		m_prevTime = Time.realtimeSinceStartup;

		EventAppearStart.SafeInvoke(this);
	}

	public void SetLockClose(bool lockClose)
	{
		m_lockClose = lockClose;
	}

	public void SetTutorialTask(bool tutorialTask)
	{
		m_tutorialTask = tutorialTask;
	}

	public void Init()
	{
		Atlas atlas = SingletonManual<HudManager>.Instance.GetAtlas();

		m_buyButton.Init(atlas);
		m_closeButton.Init(atlas);
		m_dinariusIcon.Init(atlas);
		m_goldIcon.Init(atlas);
		m_goldLabel.Init();
		m_dinariusLabel.Init();
		m_shopItemLabel.Init();
		m_potionItemLabel.Init();

		m_rightLeafGold.Init(atlas);
		m_leftLeafGold.Init(atlas);

		m_dinariusCost.Init();
		m_goldCost.Init();
		m_dinariusCostIcon.Init(atlas);
		m_goldCostIcon.Init(atlas);

		m_leftFrame.Init(atlas);
		// The stored rect is in screen fractions and is converted to pixels in place. It is
		// mirrored horizontally: x becomes the right edge and the width turns negative. For
		// example, x 0.9, width 0.1 on a 1000-pixel screen gives x 1000 and width -100, so the
		// left frame drawn into it appears flipped.
		m_rightFrame.Set((m_rightFrame.x + m_rightFrame.width) * Screen.width, m_rightFrame.y * Screen.height, -m_rightFrame.width * Screen.width, m_rightFrame.height * Screen.height);
		m_upFrame.Init(atlas);
		// The same in-place conversion mirrors the bottom frame vertically, starting at the bottom
		// edge with a negative height, so the top frame can be reused for it.
		m_downFrame.Set(m_downFrame.x * Screen.width, (m_downFrame.y + m_downFrame.height) * Screen.height, m_downFrame.width * Screen.width, -m_downFrame.height * Screen.height);

		m_frameLayout.Init(atlas);

		m_goldLabel.CalcFixedFont("8");
		m_dinariusLabel.CalcFixedFont("8");
		m_dinariusCost.CalcFixedFont("8");
		m_goldCost.CalcFixedFont("8");

		m_multiParam1.Init(Screen.width);
		m_multiParam2.Init(Screen.width);
		m_multiParam3.Init(Screen.width);

		m_title.Init();

		m_messageBoardManager = SingletonGameObject<MessageBoardManager>.Instance;
		m_layout = new Texture2D(1, 1, TextureFormat.RGB24, false);

		List<ShopItemMoney> shopItemMoneys = Singleton<ShopManager>.Instance.GetMoneyPackages();

		foreach(ShopItemMoney itemMoney in shopItemMoneys)
		{
			// Only gold packs are indexed. They back the "buy gold" flow in Draw.
			if(itemMoney.m_type == MoneyPack.MoneyType.Gold)
				m_payDictionary.Add(itemMoney.DiscountedGoldPrice, itemMoney.m_shopItemId);
		}

		Singleton<CompareItemHelper>.Instance.SetStrengthMult(m_strengthMult);
		DefineGarlicPrices();
		m_healthText = StringExt.Translate("HEALTH");
		// The salvia price and the analytics totals start at zero. Reset records the real salvia
		// price when it loads the items.
		m_curSalviaPrice = m_rentedForSum = m_denariiPurchasedForReal = m_goldPurchasedForReal = 0;
		m_namesOfRentedItems = string.Empty;
		Singleton<BuyManager>.Instance.AddListener(this);
	}

	public void DeInit()
	{
		Singleton<BuyManager>.Instance.RemoveListener(this);
	}

	public void DefineGarlicPrices()
	{
		int level = SingletonGameObject<GameManager>.Instance.GetCurrentLevel();
		m_curGarlicPrice = SingletonGameObject<Profile>.Instance.GetMoney().GetGarlicPricesOnLevel(level);
	}

	public void Tick()
	{
		if (!m_active)
		{
			return;
		}

		m_buyButton.Tick();
		m_closeButton.Tick();

		// Elapsed time comes from realtimeSinceStartup, which ignores Time.timeScale and so keeps
		// running while the game is paused.
		float time = Time.realtimeSinceStartup - m_prevTime;

		// While a message box or the waiting overlay is up, the scroll list freezes. m_prevTime is
		// still refreshed below, so the frozen time is not replayed afterwards.
		if (!m_messageBoardManager.IsActive() && !SingletonGameObject<WaitingManager>.Instance.IsActive())
		{
			m_scrollList.Tick(time);

			int curItem = m_scrollList.GetCurItem();

			// Stat lines are rebuilt only when the selection changes. Garlic potions show +30%
			// health and other potions +100%; for other items, CompareItemHelper fills the three
			// lines against the player's arming type.
			if (curItem > -1 && m_lastItem != curItem)
			{
				m_lastItem = m_scrollList.GetCurItem();

				m_multiParam1.Reset();
				m_multiParam2.Reset();
				m_multiParam3.Reset();

				if(m_items[curItem].m_group == ShopItem.Group.Potion)
				{
					var potion = m_items[curItem] as ShopItemPotion;

					if(potion.GetPotionType() == Potion.PotionType.GarlicPotion)
					{
						m_multiParam1.SetShopLinePotion(m_healthText, "+30%");
					}
					else
					{
						m_multiParam1.SetShopLinePotion(m_healthText, "+100%");
					}
				}
				else
				{
					Singleton<CompareItemHelper>.Instance.ItemInfoCalculate(m_items[curItem], m_multiParam1, m_multiParam2, m_multiParam3, SingletonManual<CharacterManager>.Instance.GetPlayer().GetArmingType());
				}



				// During a tutorial task only potions can be bought, so the button is hidden for
				// every other item.
				if (m_tutorialTask && m_items[curItem].m_group != ShopItem.Group.Potion)
				{
					m_buyButton.SetVisible(false);
				}
				else
				{
					m_buyButton.SetVisible(true);
				}
			}
		}

		m_prevTime = Time.realtimeSinceStartup;

		if (m_messageBoardManager.IsActive())
		{
			m_messageBoardManager.Tick();
		}
	}

	public bool IsEnabled()
	{
		return m_active;
	}

	public void Draw()
	{
		if (!m_active)
		{
			return;
		}


		Util.DrawWithAlpha(m_layout, m_layoutAlpha);

		Profile profile = SingletonGameObject<Profile>.Instance;

		m_frameLayout.Draw();
		m_upFrame.Draw();
		m_upFrame.Draw(m_downFrame);
		m_leftFrame.Draw();
		m_leftFrame.Draw(m_rightFrame);
		m_title.Draw();

		SingletonGameObject<WaitingManager>.Instance.Draw();

		if (m_messageBoardManager.Draw(true))
		{
			// Draw returns true with an answer ready. Accept carries out the action behind the
			// message type; Cancel only plays the back sound.
			if (m_messageBoardManager.GetMessageState() == MessageBoardManager.MessageBoardState.Accept)
			{
				switch (m_messageBoardManager.GetMessageType())
				{
				case MessageBoardManager.Messages.BuyMessage:
					{
						if (m_items.Count != 0)
						{
							OnButtonPressed(FrontendManager.SoundType.MoneySound);
							ShopItem item = m_items[m_scrollList.GetCurItem()];

							// Garlic potions cost the current level's denarius price. In a
							// tutorial, other potions are made free in gold before buying.
							if (item is ShopItemPotion)
							{
								var potion = item as ShopItemPotion;

								if (potion.IsGarlicPotion())
								{
									item.DenariusPrice = m_curGarlicPrice;
								}
								else if (m_tutorialTask)
								{
									item.GoldPrice = 0;
								}

								
							}

							if (Singleton<BuyManager>.Instance.Buy(item, SingletonManual<CharacterManager>.Instance.GetPlayer(), false))
							{
								// After a successful buy, a salvia potion stays on offer, and in a
								// tutorial its gold price is restored from m_curSalviaPrice. Every
								// other bought item is removed from the merchant. If nothing is
								// left, the panel closes and drawing stops for this frame.
								if (item is ShopItemPotion && (item as ShopItemPotion).IsSalviaPotion())
								{
									if (m_tutorialTask)
									{
										item.GoldPrice = m_curSalviaPrice;
									}
								}
								else
								{
									Singleton<ShopManager>.Instance.DeleteMaclerItem(item);
								}

								Reset();

								if (Singleton<ShopManager>.Instance.IsEmptyMacler())
								{
									SetNotActive();
									return;
								}
							}
						}
					} break;
				case MessageBoardManager.Messages.RentMessage:
					{
						if (m_items.Count != 0)
						{
							OnButtonPressed(FrontendManager.SoundType.MoneySound);
							ShopItem item = m_items[m_scrollList.GetCurItem()];

							// Renting waits until the item's prefab has loaded asynchronously. The
							// closure keeps the item that was selected when the rent was
							// confirmed.
							Action loadSync = () =>
							{
								if (Singleton<BuyManager>.Instance.Buy(item, SingletonManual<CharacterManager>.Instance.GetPlayer(), true))
								{
									Singleton<ShopManager>.Instance.DeleteMaclerItem(item);
									Reset();
									
									if (Singleton<ShopManager>.Instance.IsEmptyMacler())
									{
										SetNotActive();
									}
								}
							};

							ResourcesProvider.LoadASync(StringUtils.ToResourcePath(item.m_prefabName), loadSync);
						}
					} break;
				case MessageBoardManager.Messages.BuyGoldMessageBuyItem:
				case MessageBoardManager.Messages.BuyGoldMessageRentItem:
					{
						int deltaGold;
						// deltaGold is the gold still missing, either for the rent price or for
						// the selected item's discounted gold price.
						if(m_messageBoardManager.GetMessageType() == MessageBoardManager.Messages.BuyGoldMessageRentItem)
						{
							deltaGold = profile.GetMoney().GetRentPrice() - profile.GetMoney().GetGold();
						}
						else
						{
							ShopItem shopItem = m_items[m_scrollList.GetCurItem()];
							deltaGold = shopItem.DiscountedGoldPrice - profile.GetMoney().GetGold();
						}

						// Picks the smallest gold pack that covers the shortfall. With packs of
						// 100, 500 and 1200 and a shortfall of 300, the 500 pack is chosen. If no
						// pack is big enough, delta stays at int.MaxValue, the lookup below fails,
						// and nothing is bought.
						int delta = int.MaxValue;
						foreach (int i in m_payDictionary.Keys)
						{
							if (deltaGold <= i && delta >= i)
							{
								delta = i;
							}
						}
						int packId;
						if (!m_payDictionary.TryGetValue(delta, out packId))
						{
							break;
						}
						ShopItemMoney select = Singleton<ShopManager>.Instance.GetItemById(packId) as ShopItemMoney;
						string id = Singleton<StoreManager>.Instance.GetStoreID(select);
						Singleton<StoreManager>.Instance.BuyWithAskAlternativeInApp(id, null);
					} 
					break;

				case MessageBoardManager.Messages.NotEnoughMoney:
					{
					} break;
				default:
					break;

				}
			}
			else if (m_messageBoardManager.GetMessageState() == MessageBoardManager.MessageBoardState.Cancel)
			{
				OnButtonPressed(FrontendManager.SoundType.MoveBack);
			}
		}

		ApplyBuyText();

		// A press counts only when the list is not sliding, no message box or waiting overlay is
		// shown, and there are items. The press opens a confirmation box rather than buying at
		// once.
		if (m_buyButton.DrawWithText() && !m_scrollList.IsSliding() && !m_messageBoardManager.IsActive() && !SingletonGameObject<WaitingManager>.Instance.IsActive() && m_items.Count != 0)
		{
			OnButtonPressed(FrontendManager.SoundType.MoveForward);
			ShopItem item = m_items[m_scrollList.GetCurItem()];

			// A garlic potion is offered at the level's denarius price, and a tutorial potion for
			// nothing. Otherwise an affordable potion gets a buy box and an unaffordable one gets
			// the buy-gold prompt.
			if (item.m_group == ShopItem.Group.Potion)
			{
				var potion = item as ShopItemPotion;

				if(potion.IsGarlicPotion())
				{
					m_messageBoardManager.SetActive(MessageBoardManager.Messages.BuyMessage, item, m_curGarlicPrice, 0, null);
				}
				else if (m_tutorialTask) 
				{

						m_messageBoardManager.SetActive(MessageBoardManager.Messages.BuyMessage, item, 0, 0, null);
				}
				else if (Singleton<BuyManager>.Instance.IsCanBuy(item))
				{
					m_messageBoardManager.SetActive(MessageBoardManager.Messages.BuyMessage, item, null);
				}
				else
				{
					m_messageBoardManager.SetActive(MessageBoardManager.Messages.BuyGoldMessageBuyItem, item, null);
				}
			}
			else
			{
				// Non-potions are rented if the rent can be paid, or else the buy-gold prompt for
				// the rent appears. In a tutorial the press does nothing.
				if (!m_tutorialTask && Singleton<BuyManager>.Instance.IsCanRent())
				{
					m_messageBoardManager.SetActive(MessageBoardManager.Messages.RentMessage, item, null);
				}
				else if (!m_tutorialTask)
				{
					m_messageBoardManager.SetActive(MessageBoardManager.Messages.BuyGoldMessageRentItem, item, null);
				}
			}
		}

		// When close is locked, the && short-circuits and the close button is neither drawn nor
		// clickable.
		if (!m_lockClose && m_closeButton.DrawWithText() && !m_messageBoardManager.IsActive() && !SingletonGameObject<WaitingManager>.Instance.IsActive())
		{
			OnClose();
			return;
		}

		ShopItem shopItem1 = m_items[m_scrollList.GetCurItem()];

		m_dinariusIcon.Draw();
		m_goldIcon.Draw();
		m_goldCostIcon.Draw();
		m_dinariusCostIcon.Draw();

		m_scrollList.Draw(false);
		m_dinariusLabel.Draw(SingletonGameObject<Profile>.Instance.GetMoney().GetDenarius().ToString(), false);
		m_goldLabel.Draw(SingletonGameObject<Profile>.Instance.GetMoney().GetGold().ToString(), false);
		if (shopItem1.m_group == ShopItem.Group.Potion)
		{
			m_potionItemLabel.SetTextById(shopItem1.m_name);
			m_potionItemLabel.Draw();
		}
		else
		{
			m_shopItemLabel.SetTextById(shopItem1.m_name);
			m_shopItemLabel.Draw();
		}

		// The two gold leaves sit flush against the left and right edges of the item name label,
		// and only for weapons and shields.
		if (shopItem1.m_group == ShopItem.Group.Weapon || shopItem1.m_group == ShopItem.Group.Shield)
		{
			Rect r = m_leftLeafGold.GetRect();
			r.x = m_shopItemLabel.GetRect().x - m_leftLeafGold.GetRect().width;
			m_leftLeafGold.Draw(r);
			r = m_rightLeafGold.GetRect();
			r.x = m_shopItemLabel.GetRect().x + m_shopItemLabel.GetRect().width;
			m_rightLeafGold.Draw(r);
		}


		m_multiParam1.Draw();
		m_multiParam2.Draw();
		m_multiParam3.Draw();

		// Garlic potions show their denarius price; salvia potions show their gold price, or 0 in
		// a tutorial. Non-potions show the current rent price, whatever the item.
		if (shopItem1.m_group == ShopItem.Group.Potion)
		{
			var potion = shopItem1 as ShopItemPotion;
			switch(potion.GetPotionType())
			{
			case Potion.PotionType.GarlicPotion:
				m_dinariusCost.Draw(m_curGarlicPrice.ToString(), false);
				m_goldCost.Draw("0", false);
				break;
			case Potion.PotionType.SalviaPotions:
				m_dinariusCost.Draw("0", false);
				if (m_tutorialTask)
				{
					m_goldCost.Draw("0", false);
				}
				else
				{
					m_goldCost.Draw(shopItem1.GoldPrice.ToString(), false);
				}
				break;
			}
		}
		else
		{
			m_dinariusCost.Draw("0", false);
			m_goldCost.Draw(profile.GetMoney().GetRentPrice().ToString(), false);
		}
	}

	public void OnClose()
	{
		OnButtonPressed(FrontendManager.SoundType.MoveBack);

		m_images.Clear();

		SetNotActive();
	}

	/// <summary>
	/// Closes without the back sound, unlike OnClose.
	/// </summary>
	public void OutsideClose()
	{
		m_images.Clear();

		SetNotActive();
	}

	/// <summary>
	/// The pause is always released and EventHideFinish always raised. The cursor is hidden only if
	/// the panel was active.
	/// </summary>
	private void SetNotActive()
	{
		SingletonManual<PauseManager>.Instance.SetPause(false);
		SingletonManual<PauseManager>.Instance.SetReason(false);

		m_images.Clear();

		if (m_active)
		{
			SingletonGameObject<CursorController>.Instance.IsNeedShowCursor = false;
			m_active = false;
		}

		EventHideFinish.SafeInvoke(this);
	}

	/// <summary>
	/// Reloads the merchant's items, records the salvia gold price for restoring after a free
	/// tutorial purchase, and hands the icons to the scroll list.
	/// </summary>
	private void Reset()
	{
		m_lastItem = -1;

		m_images.Clear();

		m_items = Singleton<ShopManager>.Instance.GetMaclerItems();

		for (int i = 0; i < m_items.Count; ++i)
		{
			if (m_items[i].m_group == ShopItem.Group.MoneyPackage)
			{
				continue;
			}

			if (m_items[i].m_group == ShopItem.Group.SpecificPack)
			{
				continue;
			}
			if (m_items[i].m_group == ShopItem.Group.Potion)
			{
				var potion = m_items[i] as ShopItemPotion;
				if (potion.GetPotionType() == Potion.PotionType.SalviaPotions)
				{
					m_curSalviaPrice = (m_items[i] as ShopItemPotion).GoldPrice;
				}
			}

			// The icon's file name after the last '/' can be rewritten by QualityManager for the
			// texture preference. If no rewrite is found, the full icon path is used.
			string path = m_items[i].m_icon.Substring(m_items[i].m_icon.LastIndexOf("/") + 1);

			if (!SingletonGameObject<QualityManager>.Instance.GetTexturePath(ref path, m_texturePreference))
			{
				path = m_items[i].m_icon;
			}

			Texture2D t = ResourcesProvider.LoadSync(path) as Texture2D;

			// A missing texture is reported through Assert.Throw and then replaced with the 1x1
			// layout texture.
			if (t == null)
			{
				Assert.Throw("Texture '" + path + "' not found!", null);
				t = m_layout;
			}

			m_images.Add(t);
		}

		m_scrollList.Init(m_images);
	}
	// Analytics stuff, oh yea
	public int GetGoldPurchasedForReal()
	{
		// Each analytics getter returns its total and clears it, so every amount is reported once.
		int goldPurchasedForReal = m_goldPurchasedForReal;
		m_goldPurchasedForReal = 0;
		return goldPurchasedForReal;
	}

	public int GetDenariiPurchasedForReal()
	{
		int denariiPurchasedForReal = m_denariiPurchasedForReal;
		m_denariiPurchasedForReal = 0;
		return denariiPurchasedForReal;
	}

	public int GetRentedForSum()
	{
		int rentedForSum = m_rentedForSum;
		m_rentedForSum = 0;
		return rentedForSum;
	}

	public string GetRentedNames()
	{
		string namesOfRentedItems = m_namesOfRentedItems;
		m_namesOfRentedItems = string.Empty;
		return namesOfRentedItems;
	}

	public int GetSalviaPrice()
	{
		return m_curSalviaPrice;
	}

	public void BuyGold(int sum)
	{
		m_goldPurchasedForReal += sum;
	}

	public void BuyDenarius(int sum)
	{
		m_denariiPurchasedForReal += sum;
	}

	public void BuyMaclerItem(ShopItem item, bool isRent)
	{
		// Only rentals are tracked. Names are joined with ", ", so renting A then B gives "A, B",
		// and each rental adds the current rent price to the sum.
		if (isRent)
		{
			if (m_namesOfRentedItems != string.Empty)
			{
				m_namesOfRentedItems += ", ";
			}
			m_namesOfRentedItems += item.m_name;
			m_rentedForSum += SingletonGameObject<Profile>.Instance.GetMoney().GetRentPrice();
		}
	}

	public void SellMaclerItem(ShopItem item)
	{
	}

	public void BuyAllHelmetsAndArmors()
	{
	}
}
