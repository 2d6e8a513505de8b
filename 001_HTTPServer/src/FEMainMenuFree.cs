/*
 * Runs the free edition's main menu panel. Each frame, Tick advances its buttons, or only the
 * message board while that is up. Draw renders the buttons and acts on presses, handing navigation
 * to m_listener through OnButtonPressed calls. Presses are blocked while the panel is hiding or
 * the shared WaitingManager is active, and the social buttons also need internet reachability.
 * Starting play either offers the tutorial on level 0 or goes to the equipment menu once
 * PrepareForGloryMode has filled any unset weapon or armor set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class FEMainMenuFree : FrontendPanel
{
	[SerializeField]
	private ButtonOneState m_twitterButton;

	[SerializeField]
	private ButtonOneState m_faceBookButton;

	[SerializeField]
	private FrontendButton m_faceBookLoginButtonText;

	[SerializeField]
	private ButtonOneState m_inviteFriendsButton;

	[SerializeField]
	private FrontendButton m_inviteFriendsButtonText;

	[SerializeField]
	private FrontendAnimatedButton m_buyFullGameAnimated = new FrontendAnimatedButton();

	[SerializeField]
	private HUDLabelWithShadow m_buyFullGameLabel = new HUDLabelWithShadow();

	/// <summary>
	/// Cached in Init(Atlas); Tick and Draw both dereference it, so Init must run before either.
	/// </summary>
	protected MessageBoardManager m_messageBoardManager;

	[Conditional("DEBUG_LOG_MAIN_MENU_FREE")]
	private void Log(string message)
	{
	}

	/// <summary>
	/// Links each text button to its icon button with SetSelectionFriend; GetSelectableItems lists
	/// the text buttons but not m_faceBookButton or m_inviteFriendsButton.
	/// </summary>
	public override void Init(Atlas atlas)
	{
		base.Init(atlas);
		m_twitterButton.Init(atlas);
		m_faceBookButton.Init(atlas);
		m_faceBookLoginButtonText.Init(atlas);
		m_faceBookLoginButtonText.SetSelectionFriend(m_faceBookButton);
		m_inviteFriendsButton.Init(atlas);
		m_inviteFriendsButtonText.Init(atlas);
		m_inviteFriendsButtonText.SetSelectionFriend(m_inviteFriendsButton);
		m_messageBoardManager = SingletonGameObject<MessageBoardManager>.Instance;
	}

	/// <summary>
	/// Runs the single-atlas Init first, then pins the buy-full-game label to the bottom of the
	/// animated button.
	/// </summary>
	public void Init(Atlas baseAtlas, Atlas buyFullGameAtlas)
	{
		Init(baseAtlas);
		m_buyFullGameAnimated.Init(buyFullGameAtlas);
		m_buyFullGameLabel.Init();
		Rect rect = m_buyFullGameAnimated.GetRect();
		float sizeCoef = m_buyFullGameAnimated.GetSizeCoef();
		Rect labelRect = m_buyFullGameLabel.GetRect();
		// Scales the label height by Screen.width / Screen.height and divides by the button's size
		// coefficient; e.g. 0.05 on a 1920x1080 screen with coefficient 1 gives 0.05 / 1080 * 1920
		// ≈ 0.089.
		labelRect.height = labelRect.height / Screen.height * Screen.width / sizeCoef;
		// Places the label's top so its lower edge lines up with the button's lower edge.
		labelRect.y = rect.y + rect.height - labelRect.height;
		m_buyFullGameLabel.SetRect(labelRect);
	}

	public override List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		return base.GetInputableGamepadItems();
	}

	public override List<ISelectableItem> GetSelectableItems()
	{
		List<ISelectableItem> selectableItems = base.GetSelectableItems();
		selectableItems.Add(m_twitterButton);
		selectableItems.Add(m_faceBookLoginButtonText);
		selectableItems.Add(m_inviteFriendsButtonText);
		selectableItems.Add(m_buyFullGameAnimated);
		return selectableItems;
	}

	public override ISelectableItem GetStartSelectableItem()
	{
		// Requires m_buttons to hold at least one button; index 0 is also the play case in Draw.
		return m_buttons.GetButtons()[0];
	}

	public override void Tick(float delta)
	{
		// While ActionsScreen is visible, the two-argument Tick overload runs with false and the
		// social and buy buttons are not ticked.
		if (SingletonGameObject<ActionsScreen>.Instance.IsVisible())
		{
			Tick(delta, false);
			if (m_messageBoardManager.IsActive())
			{
				m_messageBoardManager.Tick();
			}
		}
		else
		{
			base.Tick(delta);
			// An active message board takes over ticking, so the menu buttons stay frozen behind
			// it.
			if (m_messageBoardManager.IsActive())
			{
				m_messageBoardManager.Tick();
			}
			else
			{
				m_twitterButton.Tick();
				m_faceBookButton.Tick();
				m_faceBookLoginButtonText.Tick(delta, !m_isHiding);
				m_inviteFriendsButton.Tick();
				m_inviteFriendsButtonText.Tick(delta, !m_isHiding);
				m_buyFullGameAnimated.Tick();
			}
		}
	}

	public override void Draw()
	{
		if (!m_active)
		{
			return;
		}
		// A true Draw result together with the OK state means a message was confirmed; only the
		// two logout messages are acted on here.
		if (m_messageBoardManager.Draw(true) && m_messageBoardManager.GetMessageState() == MessageBoardManager.MessageBoardState.OK)
		{
			switch (m_messageBoardManager.GetMessageType())
			{
			case MessageBoardManager.Messages.FacebookLogoutMessage:
				SingletonGameObject<SNManager>.Instance.Logout();
				m_listener.CallMethod(delegate(IFrontendButtonListener i)
				{
					i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
				});
				break;
			case MessageBoardManager.Messages.TwitterLogOutMessage:
				SingletonGameObject<WaitingManager>.Instance.SetActive(false);
				SingletonGameObject<SNManager>.Instance.LogOutTwitter();
				m_listener.CallMethod(delegate(IFrontendButtonListener i)
				{
					i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
				});
				break;
			}
		}
		// One gate for every press below; presses made while hiding or while the waiting overlay
		// is active are dropped, though the buttons are still drawn.
		bool canPress = !m_isHiding && !SingletonGameObject<WaitingManager>.Instance.IsActive();
		if (m_twitterButton.Draw() && canPress && SingletonGameObject<MessageBoardManager>.Instance.CheckInternetReachability(true))
		{
			Application.OpenURL("https://social.example/game_studio");
		}
		// The |= operator still evaluates its right side, so both the text and icon buttons are
		// drawn every frame and a press on either counts.
		bool pressed = m_faceBookLoginButtonText.Draw(true);
		pressed |= m_faceBookButton.Draw();
		if (pressed && canPress && SingletonGameObject<MessageBoardManager>.Instance.CheckInternetReachability(true))
		{
			// Logged out starts a login; logged in asks for logout confirmation, which the
			// message-board branch at the top of a later Draw carries out.
			if (!SingletonGameObject<SNManager>.Instance.IsLoggedIn())
			{
				SingletonGameObject<SNManager>.Instance.Login(null);
			}
			else
			{
				SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FacebookLogoutMessage, 0, 0, null);
			}
		}
		bool invitePressed = m_inviteFriendsButtonText.Draw(true);
		invitePressed |= m_inviteFriendsButton.Draw();
		if (invitePressed && canPress && SingletonGameObject<MessageBoardManager>.Instance.CheckInternetReachability(true))
		{
			if (!SingletonGameObject<SNManager>.Instance.IsLoggedIn())
			{
				// Passes InviteFriendsDialog as the login callback, so the dialog opens after
				// login succeeds rather than at once.
				SingletonGameObject<SNManager>.Instance.Login(new Action(SingletonGameObject<SNManager>.Instance.InviteFriendsDialog));
			}
			else
			{
				SingletonGameObject<SNManager>.Instance.InviteFriendsDialog();
			}
		}
		if (m_buyFullGameAnimated.Draw() && canPress)
		{
			StoreManager.OpenAppStorePageFromMainMenu();
		}
		m_buyFullGameLabel.Draw();
		if (m_curSubpanel != null)
		{
			m_curSubpanel.Draw();
		}
		// Gives the pressed button index, or -1 for none; an open subpanel is closed before the
		// press is handled.
		int pressedButton = m_buttons.Draw(true);
		if (pressedButton != -1 && canPress)
		{
			if (m_curSubpanel != null)
			{
				SwitchSubpanel(null);
			}
			// 0 starts play, 1 opens the free leaderboard and 2 opens options; cases 1 and 2 then
			// also send a Default press with the MoveForward sound.
			switch (pressedButton)
			{
			case 0:
				// Current level 0 means no story progress yet, so the tutorial prompt is shown and
				// its answer arrives in OnFreePlayTutorialPressed.
				if (SingletonGameObject<Profile>.Instance.GetStoryProgress().GetCurrentLevel() == 0)
				{
					SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FreePlayTutorial, 0, 0, OnFreePlayTutorialPressed);
				}
				else
				{
					GoToEquipMenu();
				}
				break;
			case 1:
				Hide();
				m_listener.CallMethod(delegate(IFrontendButtonListener i)
				{
					i.OnButtonPressed(FrontendManager.Panels.LeaderBoardScreenFree, FrontendManager.SoundType.LettersOut);
				});
				m_listener.CallMethod(delegate(IFrontendButtonListener i)
				{
					i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
				});
				break;
			case 2:
				Hide();
				m_listener.CallMethod(delegate(IFrontendButtonListener i)
				{
					i.OnButtonPressed(FrontendManager.Panels.Options, FrontendManager.SoundType.LettersOut);
				});
				m_listener.CallMethod(delegate(IFrontendButtonListener i)
				{
					i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
				});
				break;
			}
		}
		SingletonGameObject<WaitingManager>.Instance.Draw();
		m_joystickKeyboardHelpButton.DrawWithText();
	}

	/// <summary>
	/// OK hides the panel and plays the free tutorial; Cancel calls UpdateNextLevel on the story
	/// progress and then goes to the equipment menu.
	/// </summary>
	private void OnFreePlayTutorialPressed(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
	{
		if (state == MessageBoardManager.MessageBoardState.OK)
		{
			Hide();
			SingletonGameObject<MessageBoardManager>.Instance.ResetClick();
			SingletonGameObject<GameManager>.Instance.PlayTutorialFree();
		}
		else if (state == MessageBoardManager.MessageBoardState.Cancel)
		{
			SingletonGameObject<Profile>.Instance.GetStoryProgress().UpdateNextLevel();
			GoToEquipMenu();
		}
	}

	private void GoToEquipMenu()
	{
		// PrepareForGloryMode runs before the listener switches to EquipmentMenu, so the session
		// mode and sets are already set when that panel opens.
		Hide();
		PrepareForGloryMode();
		m_listener.CallMethod(delegate(IFrontendButtonListener i)
		{
			i.OnButtonPressed(FrontendManager.Panels.EquipmentMenu, FrontendManager.SoundType.MoveForward);
		});
	}

	/// <summary>
	/// Switches TimeShiftManager to Glory mode with a Forest level, then replaces a weapon set ID
	/// of -1 with a random unlocked weapon set from the timeshift shop items.
	/// </summary>
	public void PrepareForGloryMode()
	{
		SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(TimeShiftManager.GameMode.Glory, true);
		SingletonGameObject<TimeShiftManager>.Instance.GetSessionGlory().LevelType = GameManager.LevelType.Forest;
		TimeShiftSettings timeShiftSettings = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
		if (timeShiftSettings.WeaponSetID == -1)
		{
			List<ShopItem> list = Singleton<ShopManager>.Instance.GetTimeshiftShopItems().FindAll((ShopItem s) => s is ShopItemWeaponSet);
			list.RemoveAll((ShopItem item) => SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLocked(item.m_id));
			// The int overload of Random.Range excludes its maximum; e.g. 3 unlocked sets give
			// index 0, 1 or 2.
			timeShiftSettings.WeaponSetID = list[UnityEngine.Random.Range(0, list.Count)].m_id;
		}
		// Same fill for the armor set, chosen independently of the weapon set.
		if (timeShiftSettings.ArmorSetID == -1)
		{
			List<ShopItem> armorSets = Singleton<ShopManager>.Instance.GetTimeshiftShopItems().FindAll((ShopItem s) => s is ShopItemArmorSet);
			armorSets.RemoveAll((ShopItem item) => SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLocked(item.m_id));
			// The armor set is drawn at random from the unlocked armor sets in the shop.
			timeShiftSettings.ArmorSetID = armorSets[UnityEngine.Random.Range(0, armorSets.Count)].m_id;
		}
	}

	public override void OnStart()
	{
		base.OnStart();
		Singleton<BunnersManager>.InitInstance();
		m_faceBookLoginButtonText.OnStart();
		m_inviteFriendsButtonText.OnStart();
		// The character is reset, equipped and shown only when it is not already visible.
		if (!SingletonGameObject<CharacterManagerFrontend>.Instance.IsVisible)
		{
			SingletonGameObject<CharacterManagerFrontend>.Instance.Reset();
			SingletonGameObject<CharacterManagerFrontend>.Instance.Equip(true, null);
			SingletonGameObject<CharacterManagerFrontend>.Instance.OnOffVisible(true);
		}
	}

	public override void OnHidingEnd()
	{
		// Hiding the character is delayed 0.5 seconds through SceneHelper, while base.OnHidingEnd
		// runs right after the action is scheduled.
		SingletonGameObject<SceneHelper>.Instance.ScheduleAction(delegate
		{
			SingletonGameObject<CharacterManagerFrontend>.Instance.OnOffVisible(false);
		}, 0.5f, SceneHelper.ActionType.Simple);
		base.OnHidingEnd();
	}
}
