/*
 * Tutorial step that finishes when the player buys a Salvia potion in the shop screen. SetActive
 * skips the base reset: it hides messages, locks the shop screen open in tutorial mode and
 * registers with BuyManager. BuyMaclerItem sets the flag. On the next Tick, or after a forced
 * finish, the step unlocks and closes the screen, unregisters and shows messages again.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskBuyPotion : TutorialTask, IBuyManagerListener
{
	private bool 	m_isDone = false;

	public TutorialTaskBuyPotion()
	{}

	public override void Init ( TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init ( hands, TaskName.TN_buyPotion, joystickAtlas, keyboardAtlas);
	}

	protected override void Init ( TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{		
		base.Init ( hands, name, joystickAtlas, keyboardAtlas);
	}
	
	protected override bool IsDone()
	{	
		return m_isDone;
	}
	
	public override void Tick()
	{
		if ( m_active)
		{
			if (IsDone () || m_forceDone )
			{
				m_active = false;
				m_done = true;

				HudManager hudManager = SingletonManual<HudManager>.Instance;
				hudManager.m_maclerScreen.SetLockClose ( false );
				hudManager.m_maclerScreen.SetTutorialTask ( false );
				hudManager.m_maclerScreen.OutsideClose();

				Singleton<BuyManager>.Instance.RemoveListener ( this );

				SingletonGameObject<MessageManager>.Instance.SetActive ( true );
			}
		}
	}
	
	public override void SetActive ( CursorController.InputType lastInputType )
	{
		m_active = true;
		m_needDrawAlpha = false;
		
		SingletonGameObject<MessageManager>.Instance.SetActive ( false );
			
		HudManager hudManager = SingletonManual<HudManager>.Instance;
		hudManager.m_maclerScreen.SetLockClose ( true );
		hudManager.m_maclerScreen.SetTutorialTask ( true );
		
		Singleton<BuyManager>.Instance.AddListener ( this );
	}
	
	#region IBuyManagerListener implementation
	
	/// <summary>
	/// Only a potion-group item whose potion type is SalviaPotions completes the task; other
	/// purchases are ignored.
	/// </summary>
	public void BuyMaclerItem (ShopItem item, bool isRent)
	{
		if ( item.m_group == ShopItem.Group.Potion )
		{
			ShopItemPotion itemPotion = item as ShopItemPotion;
			if ( itemPotion.GetPotionType() == Potion.PotionType.SalviaPotions )
			{
				m_isDone = true;
			}
		}
	}
	
	public void SellMaclerItem (ShopItem item)
	{
		
	}
	
	public void BuyAllHelmetsAndArmors ()
	{
		
	}
	
	public void BuyGold (int sum)
	{

	}
	
	public void BuyDenarius (int sum)
	{
		
	}
	
	#endregion
}
