/*
 * Full-screen panel that shows a scrolling set of banner images inside mirrored frame pieces, with
 * a caption group per image and buy and close buttons. Init loads the images once, then shows the
 * current item's labels and hides the rest. Tick keeps the labels in step with the scroll list,
 * and Draw renders everything and handles the buttons. Close unloads the images and clears the
 * loaded flag, so Show does nothing until Init loads them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BunnersScreen : SingletonGameObject<BunnersScreen>, IPanel
{
	[SerializeField] private Atlas m_atlas;
	
	[SerializeField] private HUDTextureWH m_top = new HUDTextureWH("frame_top");
	[SerializeField] private HUDTextureWH m_left = new HUDTextureWH("frame_left");
	/// <summary>
	/// Screen-fraction rectangles for the bottom and right frame pieces. Init turns them into pixel
	/// rectangles that draw the top and left textures mirrored.
	/// </summary>
	[SerializeField] private Rect m_bottom;
	[SerializeField] private Rect m_right;
	[SerializeField] private HUDLabel m_title;

	[SerializeField] private FrontendScrollList m_scrollList = new FrontendScrollList();
	
	[SerializeField] private ButtonOneStateWithText m_buyNow;
	[SerializeField] private ButtonOneState m_close;

	/// <summary>
	/// Indexed like the scroll list items: entry i holds the labels shown while item i is current.
	/// </summary>
	[SerializeField] private List<HelpScreen.ItemsHelpScreenText> m_listItemsLabels = new List<HelpScreen.ItemsHelpScreenText>();
	
	[SerializeField] private float m_alpha = 1f;
	[SerializeField] private List<string> m_itemsPaths;
	
	private float m_checkTime = 3f;
	private Rect m_rightScreen;
	private Rect m_bottomScreen;
	private Action m_closeAction;
	private bool m_isVisible;
	private float m_currentCheckTime;
	private bool m_texturesLoaded;
	private int m_curItemsIndex;
	private bool m_isHideElements = false;

	public event Action<IPanel> EventAppearStart;
	public event Action<IPanel> EventHideFinish;

	[System.Diagnostics.Conditional("DEBUG_BUNNERS_SCREEN")]
	private void Log(string message)
	{
	}
	
	protected override void Init()
	{
		base.Init();
		
		QualityManager.TexturePreference presset = new QualityManager.TexturePreference();
		presset.m_highTexture = QualityManager.Instance.GetQuality().m_highTextureHud;
		m_atlas.Init(presset);
		
		m_top.Init(m_atlas);
		m_left.Init(m_atlas);
		// A negative height with y at the bottom edge flips the top piece upside down. For
		// example, m_bottom (0, 0.9, 1, 0.1) on a 1920x1080 screen gives (0, 1080, 1920, -108).
		// The right rectangle does the same horizontally, using a negative width from the right
		// edge.
		m_bottomScreen.Set(m_bottom.x*Screen.width, (m_bottom.y+m_bottom.height)*Screen.height, m_bottom.width*Screen.width, -m_bottom.height*Screen.height);
		m_rightScreen.Set((m_right.x+m_right.width)*Screen.width, m_right.y*Screen.height, -m_right.width*Screen.width, m_right.height*Screen.height);
		
		foreach (HelpScreen.ItemsHelpScreenText item in m_listItemsLabels)
		{
			foreach (var t in item.m_itemsLabels)
			{
				t.Init();
			}
		}
		
		// Images load only while m_texturesLoaded is false, and Close resets that flag after
		// unloading them.
		if(!m_texturesLoaded)
		{
			List<Texture2D> textures = new List<Texture2D>();
			for (int i = 0; i < m_itemsPaths.Count; ++i)
			{
				textures.Add(ResourcesProvider.LoadSync(m_itemsPaths[i]) as Texture2D);
			}
			m_scrollList.Init(textures);
			m_texturesLoaded = true;
		}
		
		m_scrollList.OnShow();
		
		m_curItemsIndex = m_scrollList.GetCurItem();
		
		// Every label group is force-hidden first, and only the current item's group is then
		// shown.
		for (int i = 0; i < m_listItemsLabels.Count; ++i)
		{
			if (i == m_curItemsIndex)
			{
				foreach (var t in m_listItemsLabels[i].m_itemsLabels)
				{
					t.ForceHide();
					t.OnShow();
				}
			}
			else
			{
				foreach (var t in m_listItemsLabels[i].m_itemsLabels)
				{
					t.ForceHide();
				}
			}
		}
		
		
		m_currentCheckTime = Time.time + m_checkTime;
		
		m_title.Init();
		m_buyNow.Init(m_atlas);
		m_close.Init(m_atlas);
		
		Assert.Throw("Need call InitSelectableItems after it!!!");
	}
	
	/// <summary>
	/// Registers the panel with the gamepad processor. The panel offers the scroll list as its
	/// gamepad input item and the two buttons as selectable items, with buy selected first.
	/// </summary>
	public virtual void InitSelectableItems(UIJoystickProcessor processor)
	{
		processor.RegisterOwner(this);
	}
	
	public virtual void DeInitSelectableItems(UIJoystickProcessor processor)
	{
		processor.DeRegisterOwner(this);
	}
	
	public virtual List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		return new List<IInputableGamepadItem>{m_scrollList};
	}
	
	public virtual List<ISelectableItem> GetSelectableItems()
	{
		return new List<ISelectableItem>{m_buyNow, m_close};
	}
	
	public virtual ISelectableItem GetStartSelectableItem()
	{
		return m_buyNow;
	}
	
	public virtual ISelectableItem GetItemForButtonStart()
	{
		return null;
	}
	
	/// <summary>
	/// Ignored until Init has loaded the images.
	/// </summary>
	public void Show(Action closeAction)
	{
		if(!m_texturesLoaded)
			return;
		
		m_isVisible = true;
		m_closeAction = closeAction;
		
		EventAppearStart.SafeInvoke(this);
	}
	
	public bool IsVisible()
	{
		return m_isVisible;
	}
	
	public void Tick()
	{
		if(!m_isVisible)
			return;
	
		m_scrollList.Tick(Time.deltaTime);
		
		foreach (HelpScreen.ItemsHelpScreenText item in m_listItemsLabels)
		{
			foreach (var t in item.m_itemsLabels)
			{
				t.Tick();
			}
		}
		
		// While the list scrolls, the current labels hide. When it settles on a different item,
		// the old labels hide and the new ones show. When it settles back on the same item, that
		// item's labels show again.
		if (!m_scrollList.IsStable())
		{
			m_isHideElements = true;
			
			foreach (var t in m_listItemsLabels[m_curItemsIndex].m_itemsLabels)
			{
				t.OnHide();
			}
		}
		else if (m_curItemsIndex != m_scrollList.GetCurItem())
		{	
			foreach (var t in m_listItemsLabels[m_curItemsIndex].m_itemsLabels)
			{
				t.OnHide();
			}
			
			m_curItemsIndex = m_scrollList.GetCurItem();
			
			foreach (var t in m_listItemsLabels[m_curItemsIndex].m_itemsLabels)
			{
				t.OnShow();
			}
			
			m_currentCheckTime = Time.time + m_checkTime;
		}
		else if (m_isHideElements)
		{
			m_isHideElements = false;
			m_curItemsIndex = m_scrollList.GetCurItem();
			
			foreach (var t in m_listItemsLabels[m_curItemsIndex].m_itemsLabels)
			{
				t.OnShow();
			}
		}
		
		if (Time.time >= m_currentCheckTime)
		{
			m_currentCheckTime = float.PositiveInfinity;
		}
		
		m_buyNow.Tick();
		m_close.Tick();
	}
	
	public void Draw()
	{
		if(!m_isVisible)
			return;
		
		m_top.Draw();
		m_top.Draw(m_bottomScreen);
		m_left.Draw();
		m_left.Draw(m_rightScreen);
		
		// Only the scroll list draws at m_alpha. The previous alpha is restored before the labels
		// and buttons are drawn.
		Color color = GUI.color;
		float colorAplha = color.a;
		color.a = m_alpha;
		GUI.color = color;

		m_scrollList.Draw(false);
		
		color.a = colorAplha;
		GUI.color = color;

		foreach (HelpScreen.ItemsHelpScreenText item in m_listItemsLabels)
		{
			foreach (var t in item.m_itemsLabels)
			{
				t.Draw();
			}
		}
		
		m_title.Draw();
		
		// Close is checked first, and buy is not drawn in a pass where close was clicked. Buy
		// closes the panel before opening the store page.
		if (m_close.Draw())
		{
			Close();
		}
		else if (m_buyNow.Draw())
		{
			Close();
			StoreManager.OpenAppStorePageFromBigBanner();
		}
		
	}
	
	/// <summary>
	/// State and images are reset before the close callback and EventHideFinish run, so handlers
	/// already see the panel hidden.
	/// </summary>
	private void Close()
	{
		m_texturesLoaded = false;
		m_isVisible = false;
		m_scrollList.UnloadItems();
		m_closeAction.SafeInvoke();
		EventHideFinish.SafeInvoke(this);
	}
}
