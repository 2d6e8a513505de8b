/*
 * Holds a scrollable list of friend items inside a frame, and is used by the brag, send-gift and
 * invite windows. Init prepares the frame and the scroll list and must run before Tick or Draw.
 * Each frame, Tick advances scrolling and gives every item its absolute screen offset. Draw clips
 * the list to its frame and draws only the items that overlap it. Selection lives in each item's
 * IsActive flag. The selection properties, the select and unselect helpers and the timer methods
 * all read or write that flag or the item's timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FriendsListSubWindow
{
	[SerializeField]	private HUDFrame				m_feFrame;
	[SerializeField]	private UniversalScrollList		m_scrollist;
	[SerializeField]	private FriendInfoScrollistItem	m_scrollListItem;
	
	/// <summary>
	/// Item i is paired with rect i from the scroll list in both Tick and Draw, so this order must
	/// match the scroll list's layout.
	/// </summary>
	private List<FriendInfoScrollistItem>	m_scrollistItemsList = new List<FriendInfoScrollistItem>();
	/// <summary>
	/// Scratch vector that is overwritten for each item in Tick and in Draw.
	/// </summary>
	private	Vector2							m_scrollistItemOffset = new Vector2();
	private	Atlas							m_atlas;
	private	Rect							m_currentScrollistItemRect;
	
	public void Init(Atlas atlas)
	{
		m_feFrame.Init(atlas);
		m_scrollist.Init(0, 1, null);
		m_scrollist.CalcItemsRects();
		m_atlas =  atlas;
		
	}
	
	public void DeInit()
	{
		m_scrollistItemsList.ForEach(item => { item.DeInit(); });
	}
	
	public void Draw()
	{	
		m_feFrame.Draw();
		DrawScrollist();
	}
	
	public void Tick()
	{
		Rect screlistFrame = m_scrollist.GetFrame();
		m_scrollist.Tick(Time.deltaTime);
		
		// While a waiting or message-board overlay is up, touches are dropped so the list does not
		// scroll under the overlay.
		if(SingletonGameObject<WaitingManager>.Instance.IsActive() || SingletonGameObject<MessageBoardManager>.Instance.IsActive())
		{
			m_scrollist.ResetTouch();
		}		
		
		for(int i = 0; i < m_scrollistItemsList.Count; ++i)
		{
			m_currentScrollistItemRect = m_scrollist.GetRect(i);
			// Tick passes absolute coordinates (frame origin plus item rect). For example, a frame
			// at (100,50) and an item rect at (0,80) give (100,130). Draw passes group-relative
			// ones instead, because GUI.BeginGroup already shifts the origin.
			float x = screlistFrame.x + m_currentScrollistItemRect.x;
			float y = screlistFrame.y + m_currentScrollistItemRect.y;
			m_scrollistItemOffset.Set(x, y);
			m_scrollistItemsList[i].Tick(m_scrollistItemOffset);
		}
	}
	
	
	private void DrawScrollist()
	{
		// Inside the group, coordinates are relative to the scroll list frame, and drawing outside
		// it is clipped.
		GUI.BeginGroup(m_scrollist.GetFrame());
	
		for(int i = 0; i < m_scrollistItemsList.Count; ++i)
		{	
			m_currentScrollistItemRect = m_scrollist.GetRect(i);
			
			// Culls items that lie wholly outside the frame along the scroll axis. On a horizontal
			// list, an item whose right edge is at or left of 0, or whose left edge is past the
			// frame width, is skipped. Vertical lists test y and height the same way.
			if(m_scrollist.IsHorisontal() && m_currentScrollistItemRect.xMin + m_currentScrollistItemRect.width <= 0.0f || 
			   m_scrollist.IsHorisontal() && m_currentScrollistItemRect.xMin > m_scrollist.GetFrame().width  ||
			   !m_scrollist.IsHorisontal()  && m_currentScrollistItemRect.yMin + m_currentScrollistItemRect.height <= 0.0f ||
			   !m_scrollist.IsHorisontal()  && m_currentScrollistItemRect.yMin > m_scrollist.GetFrame().height)
			{
				continue;
			}
			
			m_scrollistItemOffset.Set(m_currentScrollistItemRect.x, m_currentScrollistItemRect.y);
			m_scrollistItemsList[i].Draw(m_scrollistItemOffset);
		}	
		
		GUI.EndGroup();
	}
	
	public List<string> SelectedItemsTgIDsList
	{ 
		get
		{
			List<string> selectedItemsIDsList = new List<string>();
			m_scrollistItemsList.ForEach(item =>{ if(item.IsActive) selectedItemsIDsList.Add(item.TangoID); });
			return selectedItemsIDsList;
		}
	}
	
	public List<int> SelectedItemsUsersIDsList
	{ 
		get
		{
			List<int> selectedItemsIDsList = new List<int>();
			m_scrollistItemsList.ForEach(item =>{ if(item.IsActive) selectedItemsIDsList.Add(item.UserID); });
			return selectedItemsIDsList;
		}
	}
	
	public List<FriendInfoScrollistItem> SeletedScrolListItemsList
	{
		get
		{
			List<FriendInfoScrollistItem> selectedItemsIDsList = new List<FriendInfoScrollistItem>();
			m_scrollistItemsList.ForEach(item =>{ if(item.IsActive) selectedItemsIDsList.Add(item); });
			return selectedItemsIDsList;
		}
	}
			
	public bool IsAllElementsSelected
	{ 
		// True when no item is unselected, so an empty list also counts as all selected.
		get{ return m_scrollistItemsList.Find(item => !item.IsActive) == null; }
	}
	
	public void SelectAllItems()
	{ 
		// Items with a running timer are left as they are, so select-all only picks friends whose
		// timer is not active.
		m_scrollistItemsList.ForEach(item =>{ if(!item.IsTimerActive) item.IsActive = true; });
	}
	
	public void UnselectAllItems()
	{ 
		m_scrollistItemsList.ForEach(item =>{ item.IsActive = false; });
	}
	
	public List<FriendInfoScrollistItem> GetItemsByTgIDs(List<string> m_tgIDsList)
	{
		// Keeps the items whose TangoID matches some entry of the given list; List.Find returns
		// null when nothing matches.
		return m_scrollistItemsList.FindAll(item => m_tgIDsList.Find(tgID => item.TangoID == tgID) != null);
	}
		
	public void SetTimers(Dictionary<string, int> frDiffsTimes)
	{
		foreach(    var diffTimeItem in frDiffsTimes)
		{
			// Each key is a TangoID, and the value is subtracted from DAY_IN_SECONDS to give the
			// remaining time. For example, a value of 3600 sets DAY_IN_SECONDS minus 3600.
			var friendItem = m_scrollistItemsList.Find(item => item.TangoID == diffTimeItem.Key);
			friendItem.IsTimerActive = true;
			friendItem.SetRemainingTime(SettingsManager.DAY_IN_SECONDS - diffTimeItem.Value);
		}
	}
	
	public void ResetAllTimers()
	{
		m_scrollistItemsList.ForEach(item => { item.IsTimerActive = false; });
	}
}
