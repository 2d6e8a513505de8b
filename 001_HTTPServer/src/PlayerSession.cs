/*
 * Counts the player's own activity for the session: deaths, distinct weapons swung, cutters
 * broken, steps, stamina spent and shop purchases. Several of the running totals go to
 * IPlayerSessionListener. Init subscribes to the player's death and punch events, its diverse
 * listeners and the BuyManager, and loads the profile's weapon name lists. DeInit unsubscribes by
 * calling GetPlayer again, so the same player object must still be current then.
 */
using System.Collections.Generic;

public class PlayerSession : BaseSession, ICharacterDiverseListener, IBuyManagerListener
{
	private ListenersContainer<IPlayerSessionListener>	m_listener;
	private List<string>					m_usedDiffWeapons = new List<string>();
	private List<string>					m_allWeapons = new List<string>();

	public PlayerSession(ListenersContainer<IPlayerSessionListener> listener)
	{
		m_listener = listener;
	}

	public override void		Init()
	{
		CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		player.EventCharacterDead += OnCharacterDead;
		player.EventCharacterPunch += OnCharacterPunch;
		player.GetDiverseListeners().AddListener(this);
		Singleton<BuyManager>.Instance.AddListener(this);

		// Loaded from the profile, so weapons used in earlier sessions are not counted again.
		m_usedDiffWeapons = SingletonGameObject<Profile>.Instance.GetNamesDifferentUsedWeapons();
		m_allWeapons = SingletonGameObject<Profile>.Instance.GetNamesAllWeapons();
	}

	public override void		DeInit()
	{
		CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		player.EventCharacterDead -= OnCharacterDead;
		player.EventCharacterPunch -= OnCharacterPunch;
		player.GetDiverseListeners().RemoveListener(this);
		Singleton<BuyManager>.Instance.RemoveListener(this);
	}

	public void		OnCharacterDead(Character current, CharacterDeadInfo deadInfo)
	{
		m_statistics[StGeneral.Key.st_death_count]++;
	}

	public void		OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		//rightHands / left hand in weapons, 
		if (current.GetWeaponLeft() && !m_usedDiffWeapons.Contains(current.GetWeaponLeft().GetName()) && m_allWeapons.Contains(current.GetWeaponLeft().GetName()))
		{
			m_usedDiffWeapons.Add(current.GetWeaponLeft().GetName());
			m_statistics[StGeneral.Key.st_used_different_weapons]++;
		}

		if (current.GetWeaponRight() && !m_usedDiffWeapons.Contains(current.GetWeaponRight().GetName()) && m_allWeapons.Contains(current.GetWeaponRight().GetName()))
		{
			m_usedDiffWeapons.Add(current.GetWeaponRight().GetName());
			m_statistics[StGeneral.Key.st_used_different_weapons]++;
		}
	}

	public void		OnCutterBroken(Character character, Cutter cutter)
	{
		m_statistics[StGoodFighting.Key.st_kill_statue]++;
		m_listener.CallMethod((IPlayerSessionListener i) => { i.OnBrokeCutter(GetCount(StGoodFighting.Key.st_kill_statue)); });
	}

	public void		OnPlayerNeutralStep()
	{
		m_statistics[StGeneral.Key.st_meters_run]++;
		m_listener.CallMethod((IPlayerSessionListener i) => { i.OnStep(GetCount(StGeneral.Key.st_meters_run)); });
	}
	
	public void		OnPlayerStaminaUse(float percent)
	{
		// The cast drops the fraction on each call, so 2.7 adds 2 and the leftover parts are never
		// summed.
		m_statistics[StGeneral.Key.st_calories] += (int)percent;
		m_listener.CallMethod((IPlayerSessionListener i) => { i.OnWeightLoss(GetCount(StGeneral.Key.st_calories)); });
	}

	public void		BuyMaclerItem(ShopItem item, bool isRent)
	{
		// Every purchase counts here, rentals included. Potions other than the two types checked
		// below only add to this total.
		m_statistics[StInventory.Key.st_how_many_times_buy_in_shop]++;
		
		if (item.m_group == ShopItem.Group.Potion)
		{
			ShopItemPotion potion = item as ShopItemPotion;
			if (potion.GetPotionType() == Potion.PotionType.GarlicPotion)
			{
				m_statistics[StInventory.Key.st_how_many_times_buy_blue_potion]++;
			}
			else if (potion.GetPotionType() == Potion.PotionType.SalviaPotions)
			{
				m_statistics[StInventory.Key.st_how_many_times_buy_salvia_potion]++;
			}
		}
	}

	public void		BuyAllHelmetsAndArmors()
	{}

	public void		SellMaclerItem(ShopItem item)
	{}

	public void		RepairMaclerItem(ShopItem item)
	{}

	public void		BuyGold(int sum)
	{}

	public void		BuyDenarius(int sum)
	{}

	public void		OnCutterBrokenPart(Character character, Cutter cutter)
	{}
}
