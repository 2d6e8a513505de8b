/*
 * Top window in which the player picks friends to brag to about a score. Init must run before Draw
 * and Tick. It also captures the title's original text, so SetCurrentScore can substitute the {n}
 * placeholder from that template each time. In Draw, brag checks the friend selection and raises
 * EventBragMessageSent with true. Select-all toggles between selecting and clearing every friend,
 * and cancel hides the window.
 */
using System;
using UnityEngine;

[Serializable]
public class TangoBragWindow: TopWindow
{
	public	Action<bool>	  				EventBragMessageSent;

	[SerializeField]	private HUDLabel		m_title;
	[SerializeField]	private ButtonOneStateWithText	m_cancelbutton;
	[SerializeField]	private string			m_linkText;
	[SerializeField]	private FriendsListSubWindow	m_friendsListSubWindow = new FriendsListSubWindow();
	[SerializeField]	private ButtonOneStateWithText	m_selectAllButton;
	[SerializeField]	private	string					m_selectButtonTag;
	[SerializeField]	private	string					m_unSelectButtonTag;
	[SerializeField]	private ButtonOneStateWithText	m_bragButton;
						private string					m_titleText;
						/// <summary>
						/// Toggle state of the select-all button: true after a select-all, so the
						/// next press clears the selection.
						/// </summary>
						private	bool					m_isUnselectButtonActive;
	[SerializeField]	private	string					m_messageTextID;
	
						private string					m_messageText;

	public	override	bool					IsActive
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

	public override void Init(Atlas atlas)
	{
		base.Init(atlas);
		m_friendsListSubWindow.Init(atlas);
		m_title.Init();
		m_bragButton.Init(atlas);
		m_selectAllButton.Init(atlas);
		m_cancelbutton.Init(atlas);
		IsActive = false;
		// Kept unformatted, so every SetCurrentScore call starts from the {n} template rather than
		// from a previous score.
		m_titleText = m_title.GetText();
		m_messageText = m_messageTextID;
		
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
				
		if(m_bragButton.DrawWithText())
		{
			var ids = m_friendsListSubWindow.SelectedItemsTgIDsList;

			// With nothing selected, an error message is shown and Draw returns at once. The
			// select-all and cancel buttons are then not drawn for this frame.
			if(ids.Count == 0)
			{
				SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.NeedSelectFriendsError);
				return;
			}
			
			EventBragMessageSent.SafeInvoke(true);
		}
		
		if(m_selectAllButton.DrawWithText())
		{
			if(m_isUnselectButtonActive)
			{
				m_selectAllButton.SetText(m_selectButtonTag.Translate());
				m_friendsListSubWindow.UnselectAllItems();
				m_isUnselectButtonActive = false;
			}
			else
			{
				m_selectAllButton.SetText(m_unSelectButtonTag.Translate());
				m_friendsListSubWindow.SelectAllItems();
				m_isUnselectButtonActive = true;
			}
		}
		
		if(m_cancelbutton.DrawWithText())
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
		m_selectAllButton.Tick();
		m_bragButton.Tick();
		m_cancelbutton.Tick();
	}
	
	public void SetCurrentScore(int score)
	{		
		// For example, score 250 replaces every {n} with 250. The message id is translated first,
		// while the title uses the label text as read in Init.
		m_messageText = m_messageTextID.Translate().Replace("{n}", score.ToString());
		m_title.SetText(m_titleText.Replace("{n}", score.ToString()));
	}
}
