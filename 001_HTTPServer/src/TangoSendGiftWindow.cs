/*
 * Top window for sending a gift to chosen friends. After Init, Draw shows the title and friends
 * list and handles three buttons, each acting only when neither the waiting nor the message-board
 * overlay is active. Send collects the selected TangoIDs and shows an error when none are
 * selected. Otherwise it picks a random gift id and raises EventGiftMessageSent with true.
 * Unselect-all clears the selection, and cancel hides the window. While active, Tick forwards to
 * the base window, the list and the buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TangoSendGiftWindow: TopWindow
{
	public	Action<bool>					EventGiftMessageSent;
	
	[SerializeField]	private	string					m_messageTextID = "giftMessageText";
	[SerializeField]	private	string					m_linkText;
	[SerializeField]	private HUDLabel				m_title;
	[SerializeField]	private ButtonOneStateWithText			m_cancelbutton;
	[SerializeField]	private FriendsListSubWindow	m_friendsListSubWindow = new FriendsListSubWindow();
	[SerializeField]	private ButtonOneStateWithText			m_unselectAllButton;
	[SerializeField]	private ButtonOneStateWithText			m_sendGiftButton;
	[SerializeField]	private	string							m_boosterTextID = string.Empty;
	[SerializeField]	private List<int>						m_giftIdsList = new List<int>();
	
	private	List<string>					m_recipientsIds = new List<string>();
	private int								m_currentRecipientIndex;

	/// <summary>
	/// Reads through the base IsActive but writes the field directly.
	/// </summary>
	public override	bool					IsActive
	{ 
		get
		{
			return base.IsActive;
		}
		
		set
		{
			m_isActive = value;
		}
	}

	public override void Init(Atlas atlas)
	{
		base.Init(atlas);
		m_friendsListSubWindow.Init(atlas);
		m_title.Init();
		m_sendGiftButton.Init(atlas);
		m_unselectAllButton.Init(atlas);
		m_cancelbutton.Init(atlas);
		IsActive = false;
		// The id is replaced by its translation, so after Init this field holds display text
		// rather than an id.
		m_messageTextID = m_messageTextID.Translate();
	}
	
	public void Deinit()
	{
		
	}
	
	public override void Draw()
	{	
		if(!IsActive)
		{
			return;
		}
				
		base.Draw();
		
		m_title.Draw();
		m_friendsListSubWindow.Draw();
		
		bool isButtonsEnable = !SingletonGameObject<WaitingManager>.Instance.IsActive() && !SingletonGameObject<MessageBoardManager>.Instance.IsActive();
		
		if(m_sendGiftButton.DrawWithText() && isButtonsEnable)
		{
			m_recipientsIds = m_friendsListSubWindow.SelectedItemsTgIDsList;
			
			if(m_recipientsIds.Count == 0)
			{
				SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.NeedSelectFriendsError);
				return;
			}
			
			ShopItem shopItem = GetRandomGift();
			
			// Invoke is called directly rather than SafeInvoke, so a handler must be attached
			// before the send button is pressed.
			EventGiftMessageSent.Invoke(true);
		}
		
		if(m_unselectAllButton.DrawWithText() && isButtonsEnable)
		{
			m_friendsListSubWindow.UnselectAllItems();
		}
		
		if(m_cancelbutton.DrawWithText() && isButtonsEnable)
		{
			IsActive = false;
		}
	}
	
	public override void Tick()
	{
		if(!IsActive)
		{
			return;
		}
		
		base.Tick();
		m_friendsListSubWindow.Tick();
		m_unselectAllButton.Tick();
		m_sendGiftButton.Tick();
		m_cancelbutton.Tick();
	}
	
	private ShopItem GetRandomGift()
	{
		if(m_giftIdsList.Count == 0)
		{
			// An empty gift list calls Assert.Throw and then returns null.
			Assert.Throw("List of gifts IDs is empty!!");
			return null;
		}
		
		// Range with int arguments excludes the maximum, so the index is 0..Count-1. For example,
		// 3 ids give 0, 1 or 2.
		int giftNum = UnityEngine.Random.Range(0, m_giftIdsList.Count);
		
		return Singleton<ShopManager>.Instance.GetItemById(m_giftIdsList[giftNum]);
	}
}
