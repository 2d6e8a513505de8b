/*
 * Singleton window for inviting friends toward a reward. It shows a dimmed backdrop, labels, a
 * progress bar of invite slots and a selectable friends list. Init takes the atlas from the HUD
 * manager when one exists, initialises every element and restores the saved progress. It then
 * subscribes to the bar's reset event, which grants a configured gift as boosters. Draw and Tick
 * do nothing while inactive, and buttons act only when no waiting or message-board overlay is up.
 * OnTimersSent advances the bar by the newly invited count, saves progress and shows a result
 * message that closes the window.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

internal class TangoInviteFriendsWindow : SingletonGameObject<TangoInviteFriendsWindow>
{
[DebuggerStepThrough]
[Conditional("TANGO_INVITE_FRIENDS_WINDOW_DEBUG")]
	private void Log(string message){}
		
	[Serializable]
	private class TitleLabel
	{
		[SerializeField]	private HUDLabel	m_labelOne;
		[SerializeField]	private HUDLabel	m_labelTwo;
		
		public void Init(int numberFriendsToInvite)
		{
			m_labelOne.Init();
			m_labelTwo.Init();
			var messageTextOne = m_labelOne.GetText();
			m_labelOne.SetText(string.Format(messageTextOne, numberFriendsToInvite.ToString()), true); 
		}
		
		public void Draw()
		{
			m_labelOne.Draw();
			m_labelTwo.Draw();
		}
	} 
	
	[Serializable]
	private class GiftSetup
	{
		[SerializeField]	private int					m_id;
		[SerializeField]	private int					m_count;
		[SerializeField]	private Texture2D			m_Texture;
		
		public int ID
		{ 
			get { return m_id; }
		}
		
		public int Count
		{
			get { return m_count; }
		}
		
		public Texture2D Image
		{ 
			get { return m_Texture; }
		}
	}
	
	public	const	float							InvitePeriod = SettingsManager.DAY_IN_SECONDS;
		
	[SerializeField]	private string					m_boosterTextId = string.Empty;
	[SerializeField]	private int						m_numberFriendsToInvite;
	[SerializeField]	private string					m_messageTextID = "inviteTextID";
	[SerializeField]	private	string					m_inviteLink = string.Empty;
	[SerializeField]	private Atlas					m_atlas;
	[SerializeField]	private	QualityManager.TexturePreference	m_texturePreference;
	[SerializeField]	private	HUDFrame						m_feFrame;
	[SerializeField]	private	Texture2D						m_backgroundPixel;
	[SerializeField]	private	float							m_backgroundPixelAlpha = 0.7f;	
	[SerializeField]	private	List<GiftSetup>					m_giftsList = new List<GiftSetup>();
	
	[SerializeField]	private		TitleLabel					m_titleLabel;
	[SerializeField]	private		HUDLabel					m_rewardLabel;
	[SerializeField]	private		HUDLabel					m_rewardNameLabel;
	[SerializeField]	private		HUDLabel					m_progressLabel;
	[SerializeField]	private		ButtonOneStateWithText				m_cancelButton;
	[SerializeField]	private		ButtonOneStateWithText				m_selectAllButton;
	[SerializeField]	private		ButtonOneStateWithText				m_sendButton;
	
	[SerializeField]	private		FEImage							m_rewardImage;
	[SerializeField]	private		InviteProgressBar						m_inviteProgressBar;
	[SerializeField]	private		FriendsListSubWindow						m_friendsListSubWindow;
	[SerializeField]	private		string				sm_selectButtonTag;
	[SerializeField]	private		string				sm_UnSelectButtonTag;
	
	private	Rect							m_screenRect;
	private	Color							m_backgroundColor;
	private	Color							m_guiColor;
	private	List<string>					m_recipientsIDs = new List<string>();
	private	bool							m_isActive;
	private int								m_giftNumber;
	private	bool							m_isUnselectButtonActive;
				
	protected override void Init()
	{
		base.Init();
		
		// Uses the HUD manager's atlas when it exists. Otherwise this window's own atlas is
		// initialised with the configured texture preference.
		if(SingletonManual<HudManager>.TryInstance != null)
		{
			m_atlas = SingletonManual<HudManager>.Instance.GetAtlas();
		}
		else
		{
			m_atlas.Init(m_texturePreference);
		}

		// Remembers the button's initial text id, so select-all can switch back to it after
		// showing the unselect text.
		sm_selectButtonTag = m_selectAllButton.TextId;

		
		m_titleLabel.Init(m_numberFriendsToInvite);
		
		m_rewardLabel.Init();
		m_rewardNameLabel.Init();
		m_progressLabel.Init();
		m_cancelButton.Init(m_atlas);
		m_selectAllButton.Init(m_atlas);
		m_sendButton.Init(m_atlas);
		m_inviteProgressBar.Init(m_numberFriendsToInvite, m_atlas);
		
		m_guiColor = GUI.color;
		m_screenRect = Util.GetScreenRect();
		// The tint keeps the current GUI colour's RGB and replaces only alpha. For example, white
		// becomes white at 0.7 alpha by default.
		m_backgroundColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_backgroundPixelAlpha);
		m_feFrame.Init(m_atlas);
		m_friendsListSubWindow.Init(m_atlas);
		
		m_rewardImage.Init(); 
		
		int progress = SingletonGameObject<Profile>.Instance.GetCurrentSettings().TgInvtFrndPrgrsScore;
		
		// Progress is restored before subscribing to EventReseted. The Reset inside the Progress
		// setter therefore cannot grant a reward here.
		m_inviteProgressBar.Progress = progress;
		
		m_inviteProgressBar.EventReseted += OnInviteProgressBarReseted;
	}
	
	protected override void DeInit()
	{
		m_inviteProgressBar.EventReseted -= OnInviteProgressBarReseted;
		base.DeInit();
	}
	
	public void Draw()
	{
		if(!IsActive)
		{
			return;
		}
				
		// The tint covers the whole screen. GUI.color is restored afterwards, so later elements
		// are drawn untinted.
		if(m_backgroundPixel != null)
		{
			GUI.color = m_backgroundColor;
			GUI.DrawTexture(m_screenRect, m_backgroundPixel);
			GUI.color = m_guiColor;
		}
		
		bool isButtonsEnable = !SingletonGameObject<WaitingManager>.Instance.IsActive() && !SingletonGameObject<MessageBoardManager>.Instance.IsActive();
		
		m_feFrame.Draw();
		m_titleLabel.Draw();
		m_rewardLabel.Draw();
		m_rewardNameLabel.Draw();
		m_rewardImage.Draw();
		m_progressLabel.Draw();
		
		// DrawWithText is evaluated first, so each button is always drawn; the overlay check only
		// gates its action.
		if(m_cancelButton.DrawWithText() && isButtonsEnable)
		{
			IsActive = false;
		}
		
		if(m_selectAllButton.DrawWithText() && isButtonsEnable)
		{
			if(m_isUnselectButtonActive)
			{
				m_selectAllButton.SetText(sm_selectButtonTag.Translate());
				m_friendsListSubWindow.UnselectAllItems();
				m_isUnselectButtonActive = false;
			}
			else
			{
				m_selectAllButton.SetText(sm_UnSelectButtonTag.Translate());
				m_friendsListSubWindow.SelectAllItems();
				m_isUnselectButtonActive = true;
			}
		}
		
		if(m_sendButton.DrawWithText() && isButtonsEnable)
		{
			// The selected TangoIDs become the recipients. An empty selection shows an error and
			// ends Draw early, so the progress bar and list are skipped that frame.
			m_recipientsIDs = m_friendsListSubWindow.SelectedItemsTgIDsList;
						
			if(m_recipientsIDs.Count == 0)
			{
				SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.NeedSelectFriendsError);
				return;
			}
			
			// Showing the waiting overlay disables every button here until OnTimersSent clears it.
			SingletonGameObject<WaitingManager>.Instance.SetActive(true);
		}
		
		m_inviteProgressBar.Draw();
		m_friendsListSubWindow.Draw();
	}
	
	public void Tick()
	{
		if(!IsActive)
		{
			return;
		}
		
		m_cancelButton.Tick();
		m_selectAllButton.Tick();
		m_sendButton.Tick();
		m_friendsListSubWindow.Tick();
	}

	private void OnInviteProgressBarReseted()
	{
		// Grants entry m_giftNumber of m_giftsList. That field is not assigned in this class, so
		// it stays at 0 and the first entry is used.
		SingletonGameObject<Profile>.Instance.GetInventory().AddBooster(m_giftsList[m_giftNumber].ID, m_giftsList[m_giftNumber].Count);
	}
	
	private void OnTimersSent(bool isSuccess, int newInvitedFriendsCount)
	{
		SingletonGameObject<WaitingManager>.Instance.SetActive(false);
		
		if(!isSuccess)
		{
			SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.TangoError);
			return;
		}
		
		// Each new invite lights one slot, and reaching the last slot resets the bar, which grants
		// the reward. For example, with 5 slots and progress 3, two invites light slot 3 and then
		// reset, leaving progress 0.
		for(int i = 0; i < newInvitedFriendsCount; ++i)
		{
			m_inviteProgressBar.ActivateNext();	
		}
		
		// Saves the bar's progress so that the next Init can restore it.
		SingletonGameObject<Profile>.Instance.GetCurrentSettings().TgInvtFrndPrgrsScore = m_inviteProgressBar.Progress;
		SingletonGameObject<Profile>.Instance.SaveAll();
		// The callback ignores its arguments, so any response to the message closes the window.
		SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FreeFacebookResultsShared, 0, 0, (messageType, state) => { SingletonGameObject<TangoInviteFriendsWindow>.Instance.IsActive = false;} );
	}
	
	public bool IsActive
	{
		get
		{
			return m_isActive;
		}
		
		set
		{
			m_isActive = value;
		}
	}
}
