/*
 * Shows a help screen as a scrolling list of images, with a group of text labels for each image.
 * On start it picks the touch or gamepad image paths from the last input type, adjusts each path
 * for wide screens or high-quality HUD textures, loads the images and passes them to the scroll
 * list. Tick keeps only the current image's labels visible, hiding them while the list moves and
 * showing them again once it settles. Once an image has stayed current for m_checkTime seconds, an
 * analytics event is logged for it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HelpScreen : FrontendPanel
{
	[SerializeField]
	private FrontendScrollList m_scrollList = new FrontendScrollList();
	
	[SerializeField]
	private List<string> m_itemsPaths;
	[SerializeField]
	private List<string> m_gamepadItemsPaths;
	[SerializeField]
	private QualityManager.TexturePreference m_texturePreference;

	[SerializeField]
	private List<ItemsHelpScreenText> m_listItemsLabels = new List<ItemsHelpScreenText>();

	[SerializeField]
	private List<ItemsHelpScreenText> m_gamepadListItemsLabels = new List<ItemsHelpScreenText>();
	[SerializeField]
	private float m_alpha = 1.0f;

	private List<Texture2D> m_items = new List<Texture2D>();
	private float m_checkTime = 3.0f;
	private float m_currentCheckTime = 0.0f;
	private bool m_texturesLoaded = false;
	/// <summary>
	/// Remembers which input mode the loaded textures were chosen for, so OnStart can tell when the
	/// player has switched between touch and other input.
	/// </summary>
	private bool m_texturesLoadedForTouch = true;
	private int m_curItemsIndex = 0;
	private bool m_isHideElements = false;
	private List<ItemsHelpScreenText> m_curTextList;

	[System.Serializable]
	public class ItemsHelpScreenText
	{		
		public List<FrontendHelpScreenText> m_itemsLabels = new List<FrontendHelpScreenText>();
	};
	
	public override void Init (Atlas atlas)
	{
		base.Init(atlas);

		foreach (var l in m_listItemsLabels)
		{
			foreach (var il in l.m_itemsLabels)
			{
				il.Init();
			}
		}

		foreach (var l in m_gamepadListItemsLabels)
		{
			foreach (var il in l.m_itemsLabels)
			{
				il.Init();
			}
		}


	}
	
	public override List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		List<IInputableGamepadItem> itemsBase = base.GetInputableGamepadItems();
		itemsBase.Add( m_scrollList );
		return itemsBase;
	}

	public override void OnStart()
	{
		base.OnStart();

		// If the loaded textures belong to the other input mode, unload them and reset the flag so
		// the block below loads the matching set.
		if (m_texturesLoaded && m_texturesLoadedForTouch != (CursorController.InputType.Touch == CursorController.Instance.LastInputType))
		{
			foreach (var item in m_items)
				ResourcesProvider.UnloadAsset(item);
			m_items.Clear();
			m_texturesLoaded = false;
		}

		if(!m_texturesLoaded)
		{
			m_texturesLoadedForTouch = (CursorController.InputType.Touch == CursorController.Instance.LastInputType);


			QualityManager man = QualityManager.Instance;
			float aspectRatio = (float)Screen.width / Screen.height;
			// The path lists are copied so that renaming entries below leaves the serialized lists
			// unchanged.
			List<string> curItemsPath = new List<string>(m_itemsPaths);
			if (!m_texturesLoadedForTouch)
			{
				curItemsPath = new List<string>(m_gamepadItemsPaths);
			}
			for (int i = 0; i < curItemsPath.Count; i++)
			{
				// An aspect ratio of 1.6 or more (1920x1080 gives about 1.78) picks the _wide
				// variant. Below that, the _H variant is used only when the quality setting asks
				// for high-texture HUD, otherwise the path is left as it is.
				if (aspectRatio >= 1.6f)
					curItemsPath[i] = curItemsPath[i].DeleteSuffix("_L") + "_wide";
				else if (man.GetQuality().m_highTextureHud)
					curItemsPath[i] = curItemsPath[i].DeleteSuffix("_L") + "_H";
			}

			// Runs after the first path finishes its asynchronous load, then loads every path
			// synchronously in order. Tick and Draw do nothing until m_texturesLoaded is set here.
			System.Action action = delegate()
			{
				for (int i = 0; i < curItemsPath.Count; i++)
				  m_items.Add(ResourcesProvider.LoadSync(curItemsPath[i]) as Texture2D);
				m_scrollList.Init(m_items);
				m_texturesLoaded = true;
				ShowScrollList();
			};

			// The path list must contain at least one entry, because index 0 is read here.
			ResourcesProvider.LoadASync(curItemsPath[0], action);
		}
		else
		{
			ShowScrollList();
		}
	}

	void ShowScrollList()
	{
		m_scrollList.OnShow();
		// Only the label group at the scroll list's current index is shown. ForceHide resets every
		// label first, so no group stays visible from an earlier visit.
		m_curItemsIndex = m_scrollList.GetCurItem();
		m_curTextList = m_listItemsLabels;
		if (!m_texturesLoadedForTouch)
		{
			m_curTextList = m_gamepadListItemsLabels;
		}
		for (int j = 0; j < m_curTextList.Count; j++ )
		{
			if (j == m_curItemsIndex)
			{
				foreach (var lbl in m_curTextList[j].m_itemsLabels)
				{
					lbl.ForceHide();
					lbl.OnShow();
				}
			}
			else
			{
				foreach (var lbl in m_curTextList[j].m_itemsLabels)
				{
					lbl.ForceHide();
				}
			}
		}

		// Starts the view timer that Tick checks before logging.
		m_currentCheckTime = Time.time + m_checkTime;
	}
	
	void CloseButtonPressed()
	{	
		Hide ();
		// Tells the listener to open the Options panel with the LettersOut sound.
		m_listener.CallMethod((IFrontendButtonListener i) => i.OnButtonPressed(FrontendManager.Panels.Options, FrontendManager.SoundType.LettersOut));
		m_scrollList.OnHide();
	}
	
	public override void Tick( float delta )
	{
		if (!m_active || !m_texturesLoaded) return;
		base.Tick(delta);
		
		// While a message board is active, it receives the tick, and the scroll list and labels
		// pause.
		if (MessageBoardManager.Instance.IsActive())
		{
			MessageBoardManager.Instance.Tick();
			return;
		}
		
		m_scrollList.Tick(Time.deltaTime);
		
		foreach (var l in m_curTextList)
		{
			foreach (var il in l.m_itemsLabels)
			{
				il.Tick();
			}
		}


		// While the list is moving, the current labels are hidden. m_isHideElements records this
		// so they come back if the list settles on the same image.
		if (!m_scrollList.IsStable())
		{
			m_isHideElements = true;
			foreach (var l in m_curTextList[m_curItemsIndex].m_itemsLabels)
			{
				l.OnHide();
			}
		}
		else
		{
			// When the list settles on a different image, the labels are swapped and the view
			// timer restarts.
			if (m_curItemsIndex != m_scrollList.GetCurItem())
			{
				foreach (var l in m_curTextList[m_curItemsIndex].m_itemsLabels)
				{
					l.OnHide();
				}
				m_curItemsIndex = m_scrollList.GetCurItem();
				foreach (var l in m_curTextList[m_curItemsIndex].m_itemsLabels)
				{
					l.OnShow();
				}
				m_currentCheckTime = Time.time + m_checkTime;
			}
			else
			{
				if (m_isHideElements)
				{
					m_isHideElements = false;
					m_curItemsIndex = m_scrollList.GetCurItem();
					foreach (var l in m_curTextList[m_curItemsIndex].m_itemsLabels)
					{
						l.OnShow();
					}
				}
			}
		}

		// With m_checkTime at 3, index 1 held for 3 seconds logs "Help screen number 2 viewed".
		// Setting the timer to infinity stops further logging until a page change or
		// ShowScrollList resets it.
		if (Time.time >= m_currentCheckTime)
		{
			Flurry.LogEvent("Help screen number " + (m_curItemsIndex + 1).ToString() + " viewed");
			m_currentCheckTime = float.PositiveInfinity;
		}


	}
	
	public override void Draw()
	{
		if (!m_active || !m_texturesLoaded) return;

		MessageBoardManager.Instance.Draw(true);
		
		// The previous alpha is saved and restored so that m_alpha affects only the scroll list.
		Color color = GUI.color;
		float prevAlpha = color.a;
		color.a = m_alpha;
		GUI.color = color;
		m_scrollList.Draw(false);
		color.a = prevAlpha;
		GUI.color = color;

		// Button presses are ignored while a waiting or message-board overlay is active, or while
		// the panel is hiding.
		bool canHandle = !(WaitingManager.Instance.IsActive() || MessageBoardManager.Instance.IsActive());
		int tag = m_buttons.Draw(true);

		if (tag != -1 && !m_isHiding && canHandle)
		{
			switch (tag)
			{
				case 0:
					CloseButtonPressed();
					break;
			}
		}

		foreach (var l in m_curTextList)
		{
			foreach (var il in l.m_itemsLabels)
			{
				il.Draw();
			}
		}

		m_joystickKeyboardHelpButton.DrawWithText();
	}
}
