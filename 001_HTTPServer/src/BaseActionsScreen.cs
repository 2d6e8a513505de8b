/*
 * Shows an advertisement popup with immediate-mode GUI and turns a click on it into an in-game
 * action. Show copies the profile's current advertisement into the banner, labels, link and id,
 * and converts its rectangle to screen pixels. Draw, called from an outside GUI pass, renders the
 * popup. Unity's Update reads mouse, keys, gamepad or touch, hides the popup and runs the close
 * callback on a release. When that release lands on the banner or comes from the action button,
 * Update logs the click to the server and dispatches the link by its prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Diagnostics;


public class BaseActionsScreen<T> : SingletonGameObject<T> where T : BaseActionsScreen<T>, new()
{
	public Action EventScreenClosed;

	/// <summary>
	/// Fallback rectangle used when the advertisement's own rectangle is zero. The default covers
	/// the whole screen.
	/// </summary>
	[SerializeField] private Rect m_defRect = new Rect(0f,0f,1f,1f);
	[SerializeField] private ButtonOneStateWithText m_close;
	[SerializeField] private HUDLabel m_title;
	[SerializeField] private HUDLabel m_description;
	/// <summary>
	/// Stretched over the whole screen beneath the banner and tinted to m_offsetPixelAlpha, so it
	/// dims what lies behind.
	/// </summary>
	[SerializeField] private Texture2D m_offsetPixel;
	[SerializeField] private float m_offsetPixelAlpha = 0.5f;

	[SerializeField] protected Atlas m_atlas;
	[SerializeField] protected QualityManager.TexturePreference m_texturePreference;
	[SerializeField] protected List<string> m_IGFreeBunners;

	private Action m_closeCallback;
	private Texture2D m_background;
	private Color m_guiColor;
	private Color m_tempColor;
	private Rect m_curRect = new Rect();
	private string m_resourceLink = string.Empty;
	/// <summary>
	/// Starts at -1 so the first increment in ShowIGFreeBunner selects index 0.
	/// </summary>
	private int m_currentBackgroundIndex = -1;

	protected bool m_visible = false;
	/// <summary>
	/// Set on a successful Show. Later Show calls then do nothing until ResetShowed clears it.
	/// </summary>
	private bool m_showed = false;

	private int m_advirtesmentId = -1;
	/// <summary>
	/// Previous frame's button states, which UpdateGamepad compares against so that actions fire on
	/// release rather than on press.
	/// </summary>
	private bool m_isActionPressed = false;
	private bool m_isBackPressed = false;

	[Conditional("DEBUG_ACTIONS_SCREEN")]
	private void Log(string message)
	{
	}
	
	public virtual void Draw()
	{
		if (!m_visible)
			return;
		
		if (m_offsetPixel != null)
		{
			// The faded colour is used only for the overlay. Restoring the colour captured in Init
			// lets the banner and labels draw at full opacity.
			GUI.color = m_tempColor;
			GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
			GUI.color = m_guiColor;
		}
		
		if (m_background != null)
		{
			GUI.DrawTexture(m_curRect, m_background);
		}
		
		m_title.Draw();
		m_description.Draw();
		
		// The close button hides the popup only while no waiting or message overlay is active.
		if (m_close.DrawWithText())
		{
			if (!WaitingManager.Instance.IsActive() && !MessageBoardManager.Instance.IsActive())
			{
				m_visible = false;
			}
		}
	}

	public bool IsVisible()
	{ 
		return m_visible;
	}

	public bool IsShowed()
	{
		return m_showed;
	}

	public void ResetShowed()
	{
		m_showed = false;
	}
	
	/// <summary>
	/// Returns early if the popup was already shown in this cycle or the profile has no valid
	/// current advertisement. Otherwise it fills the screen from that advertisement before marking
	/// it visible.
	/// </summary>
	public void Show(Action act)
	{
		if (m_showed)
			return;
		
		AdvertisementDesc advertisementDesc = Profile.Instance.GetCurrentAdvertisement();

		if(advertisementDesc == null || !advertisementDesc.IsValid())
			return;

		m_background = advertisementDesc.AdvertisementTexture;
		m_title.SetText(advertisementDesc.LocalizedTitle, true);
		m_description.SetText(advertisementDesc.LocalizedDescription, true);
		m_resourceLink = advertisementDesc.LinkToResource;
		m_advirtesmentId = advertisementDesc.AdvertisementId; 
		
		m_visible = true;
		m_showed = true;
		m_closeCallback = act;
			
		// A zero rectangle falls back to m_defRect. Either way the result lands in m_curRect,
		// which Draw and the hit tests in UpdateGamepad and UpdateTouch use.
		if (advertisementDesc.IsRectZero())
		{ 
			Utils.ToScreenPos(m_defRect, out m_curRect);
		}
		else
		{		
			Utils.ToScreenPos(advertisementDesc.Rect, out m_curRect);
		}
	}

	/// <summary>
	/// Present only in builds that define IG_FREE. Each call advances to the next banner path and
	/// wraps around; with three paths the index goes 0, 1, 2, 0. It sets a url link so that a click
	/// opens the store page through Update.
	/// </summary>
	[Conditional("IG_FREE")]
	private void ShowIGFreeBunner(Action act)
	{
		++m_currentBackgroundIndex;
		m_currentBackgroundIndex %= m_IGFreeBunners.Count;
		m_background = ResourcesProvider.LoadSync(m_IGFreeBunners[m_currentBackgroundIndex]) as Texture2D;
		
		m_resourceLink = "url: "+StoreManager.GetAppStorePage();
		
		m_visible = true;
		m_showed = true;
		m_closeCallback = act;
	}
	
	
	protected override void Init()
	{
		base.Init();

		m_atlas.Init(m_texturePreference);
		m_close.Init(m_atlas);		
		m_title.Init();
		m_title.CalcFixedFont("8");
		m_description.Init();
		
		// Captures the GUI colour once. m_tempColor is the same colour with m_offsetPixelAlpha as
		// its alpha, for example white at 0.5.
		m_guiColor = GUI.color;
		m_tempColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_offsetPixelAlpha);
		Screen.EventResolutionChange += OnResolutionChange;
	}

	protected override void DeInit()
	{
		Screen.EventResolutionChange -= OnResolutionChange;
		base.DeInit();
	}
	
	private void OnResolutionChange(int widht, int height)
	{
		m_title.OnResolutionChange();
		m_description.OnResolutionChange();
	}
	
	/// <summary>
	/// showResource is filled by the input readers and means that this release should follow the
	/// advertisement's link.
	/// </summary>
	private void Update()
	{	
		bool showResource = false;
		if (m_visible)
		{
			// The close button keeps ticking while a waiting or message overlay is up, but input
			// is ignored until the overlay goes away.
			m_close.Tick();
			if (WaitingManager.Instance.IsActive() || MessageBoardManager.Instance.IsActive())
				return;
			
			bool touchProcessed = false;
			switch (CursorController.Instance.LastInputType)
			{
				case CursorController.InputType.Gamepad:
				case CursorController.InputType.MouseKeyboard:{
					touchProcessed = UpdateGamepad(ref showResource);
					break;
				}
				case CursorController.InputType.Touch:{
					touchProcessed = UpdateTouch(ref showResource);
					break;
				}
				default:{
					Assert.Throw("Unknown inputType " + CursorController.Instance.LastInputType);
					break;
				}
			}

			// Skipped while the close button is pressed, so dismissing the popup does not also
			// follow the link.
			if (showResource && !m_close.IsPressed())
			{
				SendLogOnAction();
				// Prefixes are tested from most to least specific, because both buy prefixes
				// contain 'shop_item_id: '. Each branch removes the prefix length from the front;
				// for example, 'buy_shop_item_id: 42' leaves '42', which is matched against each
				// shop item's id text.
				if (m_resourceLink.IndexOf("buy_alternative_shop_item_id: ") >= 0)
				{
					string itemId = m_resourceLink.Remove(0, "buy_alternative_shop_item_id: ".Length);
					ShopItem shopItem = ShopManager.ShopItemsList.Find(item=>itemId == item.m_id.ToString());
					StoreManager.Instance.BuyProduct(shopItem, true);
				}
				else if (m_resourceLink.IndexOf("buy_shop_item_id: ") >= 0)
				{
					string itemId = m_resourceLink.Remove(0, "buy_shop_item_id: ".Length);
					ShopItem shopItem = ShopManager.ShopItemsList.Find(item=>itemId == item.m_id.ToString());
					StoreManager.Instance.BuyProduct(shopItem, false);
				}
				else if (m_resourceLink.IndexOf("shop_item_id: ") >= 0)
				{
					int itemId;
					// A non-numeric id is ignored. A number switches to the workshop panel and
					// then asks it to show that item.
					if (int.TryParse(m_resourceLink.Remove(0, "shop_item_id: ".Length), out itemId))
					{
						FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Workshop, FrontendManager.SoundType.MoveForward);
						FrontendManager.Instance().OnPanelSwitch();
						FrontendManager.Instance().GetWorkshopScreen().ShowItem(itemId);
					}
				}
				else if (m_resourceLink.IndexOf("panel: ") >= 0)
				{
					int currentPanelId;
					// Only ids 0 through 17 are cast to a panel. For example, 'panel: 3' switches
					// to panel 3, while 'panel: 20' does nothing.
					if (int.TryParse(m_resourceLink.Remove(0, "panel: ".Length), out currentPanelId) && 
						currentPanelId >= 0 && currentPanelId < 18)
					{
						FrontendManager.Instance().OnButtonPressed((FrontendManager.Panels) currentPanelId, FrontendManager.SoundType.MoveForward);
						FrontendManager.Instance().OnPanelSwitch();
					}
				}
				else if (m_resourceLink.IndexOf("url: ") >= 0)
				{
					string url = m_resourceLink.Remove(0, "url: ".Length);
					Application.OpenURL(url);
				}
				else if (m_resourceLink.IndexOf("start_register_procedure") >= 0)
				{
					FrontendManager.Instance().MainMenu.ShowRegisterBox();
				}
			}

			// The close-button press is cleared after EventScreenClosed is raised, so one press
			// raises it once.
			if (touchProcessed || m_close.IsPressed())
			{
				EventScreenClosed.SafeInvoke();
				m_close.ClearPress();
			}
		}
	}
	
	/// <summary>
	/// On any error this schedules SendLogOnAction again after 15 seconds, so each failed send
	/// queues another attempt.
	/// </summary>
	private void OnLogAdvirtsmentClick(HTTPServer.Error error) 
	{
		if (error != HTTPServer.Error.None)
		{
			SceneHelper.Instance.ScheduleNotRepeatedAction(SendLogOnAction, 15f, SceneHelper.ActionType.Simple);
		}
	}
	
	/// <summary>
	/// Sends m_advirtesmentId, which Show took from the displayed advertisement, together with the
	/// player, device, platform and store details.
	/// </summary>
	private void SendLogOnAction()
	{
		int playerId = Profile.Instance.GetOnlineSetting().PlayerId;
		
		HTTPServer.Misc.LogAdvirtsmentClick(playerId, InfoHelper.AdvertisingIdentifier, InfoHelper.VendorId, 
			Application.platform.ToString(), StoreManager.GetStoreType().ToString(), m_advirtesmentId, OnLogAdvirtsmentClick);
	}
	
	/// <summary>
	/// Returns true when this frame closes the popup. Because the checks include GetKeyUp, a key
	/// still reads as pressed on its release frame, so the action fires on the following frame.
	/// </summary>
	private bool UpdateGamepad(ref bool showResource)
	{
		bool touchProcessed = false;
		bool inputPressed = false;

		if (m_isActionPressed && !IsActionButtonPressed())
		{
			showResource = true;
		}
		m_isActionPressed = IsActionButtonPressed();

		if (m_isBackPressed && !IsBackButtonPressed())
		{
			inputPressed = true;
		}
		m_isBackPressed = IsBackButtonPressed();

		// The action button both follows the link and closes the popup; the back button only
		// closes it.
		inputPressed = inputPressed || showResource;

		// A left mouse release anywhere closes the popup. Only then is the cursor tested against
		// the banner, with y flipped because Input.mousePosition counts from the bottom while GUI
		// rectangles count from the top.
		if (Input.GetMouseButtonUp(0) || inputPressed)
		{
			touchProcessed = true;
			m_visible = false;
			m_closeCallback();
			m_closeCallback = null;
			
			if (!inputPressed)
			{
				if (m_curRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
				{
					showResource = true;
				}
			}
		}

		return touchProcessed;
	}

	private bool IsActionButtonPressed()
	{
		return InputUtils.GetAxisRawInt("UIButtonA") != 0
			|| Input.GetKey(KeyCode.KeypadEnter)
			|| Input.GetKeyUp(KeyCode.KeypadEnter)
			|| Input.GetKey(KeyCode.Return)
			|| Input.GetKeyUp(KeyCode.Return);
	}

	private bool IsBackButtonPressed()
	{
		return InputUtils.GetAxisRawInt("UIButtonB") != 0
			|| Input.GetKey(KeyCode.Escape)
			|| Input.GetKeyUp(KeyCode.Escape);
	}
	
	/// <summary>
	/// Handles only the first touch that ended or was cancelled this frame. That touch closes the
	/// popup, and it counts as a banner click if it lifted inside m_curRect, with y flipped as in
	/// UpdateGamepad.
	/// </summary>
	private bool UpdateTouch(ref bool showResource)
	{
		bool touchProcessed = false;
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				touchProcessed = true;
				m_visible = false;
				m_closeCallback();
				m_closeCallback = null;
				
				if (m_curRect.Contains(new Vector2(touch.position.x, Screen.height - touch.position.y)))
				{
					showResource = true;
				}
				break;
			}
		}
		
		return touchProcessed;
	}
	
}
