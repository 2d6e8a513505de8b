/*
 * Manages a serializable group of frontend buttons that act as one selection set: choosing a
 * button either hides every other one, if the chosen button is switching, or unchooses them. Init
 * subscribes to each button's selection event and forwards it with the group as sender, and DeInit
 * removes those subscriptions. Each frame a caller ticks or draws the group, and the draw methods
 * return the index of a newly chosen button. Clicks are blocked while the message board or waiting
 * manager is active, or while any button is both starting and active.
 */
using UnityEngine;

[System.Serializable]
public class FEButtons {
	public  System.Action< FEButtons, FrontendButton, SelectionState > EventButtonSelectionStateChanged;
	[SerializeField] private FrontendButton [] m_buttons = null;	
	/// <summary>
	/// Fraction of button height used by Draw(Rect) to ignore presses on buttons clipped by the
	/// frame; it is private and never assigned here, so it stays 0.
	/// </summary>
	private float m_clickableCoificient = 0.0f;	
	/// <summary>
	/// When false, Tick still ticks every button but with clicks disallowed.
	/// </summary>
	private bool  m_enabled = true;
	//-----------------------------------
	public FrontendButton[] GetButtons()
	{
		return m_buttons;
	}
	//-----------------------------------
	public void Disable()
	{
		m_enabled = false;
	}
	//-----------------------------------
	public void Enable()
	{
		m_enabled = true;
	}
	//-----------------------------------
	public void Init(Atlas atlas)
	{
		for (int i = 0; i < m_buttons.Length; i++)
		{
			m_buttons[i].Init(atlas);
			m_buttons[i].EventSelectionStateChanged += OnButtonSelectionStateChanged;
		}
	}
	//-----------------------------------
	public void DeInit()
	{
		for (int i = 0; i < m_buttons.Length; i++)
		{
			m_buttons[i].EventSelectionStateChanged -= OnButtonSelectionStateChanged;
		}
	}
	//-----------------------------------
	void OnButtonSelectionStateChanged (FrontendButton b, SelectionState state)
	{
		EventButtonSelectionStateChanged.SafeInvoke(this, b, state);
	}
	//-----------------------------------
	public void OnStart()
	{
		for (int i = 0; i < m_buttons.Length; i++)
			m_buttons[i].OnStart();	
	}
	//-----------------------------------
	public void OnStart(int withChooseButton)
	{
		for (int i = 0; i < m_buttons.Length; i++)
		{
			m_buttons[i].OnStart();
			if (i == withChooseButton)
				m_buttons[i].OnChoose();
		}
	}
	//-----------------------------------
	public void OnHide()
	{
		for (int i = 0; i < m_buttons.Length; i++)
			m_buttons[i].OnHide();
		
	}
	//-----------------------------------
	//-----------------------------------
	public void ResetClick()
	{
		for (int i = 0; i < m_buttons.Length; i++)
			m_buttons[i].ResetClick();		
	}
	//----------------------------------

	public void Tick(float delta)
	{
		Tick(delta, false);
	}
	//-----------------------------------
	public void Tick(float delta, bool withCheckValid)
	{
		if (m_enabled)
		{
			// Clicks are allowed only when no button is both starting and active. After each
			// button ticks, a press turns clicks off for every button after it, so only the first
			// pressed button in array order can act within a tick.
			if (withCheckValid)
			{
				bool IsAllowClick = true;
				for (int i = 0; i < m_buttons.Length; i++)
				{
					IsAllowClick &= (!m_buttons[i].IsStarting() || !m_buttons[i].IsActive());
				}
				
				for (int i = 0; i < m_buttons.Length; i++)
				{
					m_buttons[i].Tick(delta, IsAllowClick);
					IsAllowClick &= !m_buttons[i].IsPressed();
				}
				
			}
			else 
			{
				for (int i = 0; i < m_buttons.Length; i++)
					m_buttons[i].Tick(delta);
			}			
		}
		else 
		{
			// Passing m_enabled, which is false here, keeps buttons ticking while refusing clicks.
			for (int i = 0; i < m_buttons.Length; i++)
				m_buttons[i].Tick(delta, m_enabled);
		}		
	}
	//-----------------------------------
	public void OnChoose(int n)
	{
		// Choosing is ignored while any button is still starting and active, matching the click
		// guard in Tick and Draw.
		for (int i = 0; i < m_buttons.Length; i++)		
			if (m_buttons[i].IsStarting() && m_buttons[i].IsActive())
				return;
								
		m_buttons[n].OnChoose();
		if (m_buttons[n].IsSwitching())
		{
			for (int i = 0; i < m_buttons.Length; i++)
			{
				if (i == n) continue;			
				m_buttons[i].OnHide();
			}
		}
		else 
		{
			for (int i = 0; i < m_buttons.Length; i++)
			{
				if (i == n) continue;
				m_buttons[i].OnUnchoose();
			}
		}
	}
	//-----------------------------------
	public void OnUnchoose(int n)
	{
		m_buttons[n].OnUnchoose();
	}
	public void SetGroupOffset( Vector2 offset){
		for( int i =0; i < m_buttons.Length; ++i){
			m_buttons[i].SetGroupOffset( offset);
		}
	}
	public void SetOffset( Vector2 offset){
		for( int i =0; i < m_buttons.Length; ++i){
			m_buttons[i].SetOffset( offset);
		}
	}
	//-----------------------------------
	public void SetVisible(int k,bool visible)
	{		
		m_buttons[k].SetVisible(visible);
	}
	//-----------------------------------
	public int GetButtonsCount()
	{
		return m_buttons.Length;
	}
	//----------------------------------
	public int Draw(bool isAllowClick = true)
	{		
		bool IsAllowClick = isAllowClick;
		// While either manager is active, no button in the group can be chosen.
		IsAllowClick &= !SingletonGameObject<MessageBoardManager>.Instance.IsActive();
		IsAllowClick &= !SingletonGameObject<WaitingManager>.Instance.IsActive();
		for (int i = 0; i < m_buttons.Length; i++)
		{
			IsAllowClick &= (!m_buttons[i].IsStarting() || !m_buttons[i].IsActive());
		}
		int ButtonPressed = -1;				
		for (int i = 0; i < m_buttons.Length; i++)
		{
			bool pressed = m_buttons[i].Draw(IsAllowClick);
			if ( pressed && IsAllowClick)
			{		
				// Only a press on a button that is not already chosen and is choosable counts. If
				// several qualify in one call, each is chosen in turn and unchooses the earlier
				// ones, and the last index is returned.
				if (m_buttons[i].IsChoosed() == false && m_buttons[i].IsChoosable())			
				{							
					m_buttons[i].OnChoose();	
					ButtonPressed = i;
					if (m_buttons[i].IsSwitching())
					{
						for (int j = 0; j < m_buttons.Length; j++)
						{
							if (i == j) continue;												
							m_buttons[j].OnHide();						
						}
					}
					else 
					{
						for (int j = 0; j < m_buttons.Length; j++)
						{
							if (i == j) continue;
							m_buttons[j].OnUnchoose();
						}
					}
				}
			}		
		}
		return ButtonPressed;
	}	
	//------------------------------------
	public int Draw(Rect frame)
	{
		bool IsAllowClick = true;
		IsAllowClick = !SingletonGameObject<MessageBoardManager>.Instance.IsActive();
		IsAllowClick &= !SingletonGameObject<WaitingManager>.Instance.IsActive();
		for (int i = 0; i < m_buttons.Length; i++)
		{
			IsAllowClick &= (!m_buttons[i].IsStarting() || !m_buttons[i].IsActive());
		}
		int ButtonPressed = -1;	
		
		for (int i = 0; i < m_buttons.Length; i++)
		{
			bool pressed = m_buttons[i].Draw(true);
			if (pressed && IsAllowClick ) 
			{		
				Rect activeRect = m_buttons[i].GetActiveRect();
				// Skips presses on clipped buttons. With m_clickableCoificient 0, a button at y =
				// -60 with height 50 is rejected because -60 + 50 = -10 < 0, and one whose y
				// exceeds frame.height is rejected because frame.height - y is negative.
				if (activeRect.height + activeRect.y < m_clickableCoificient * activeRect.height || 
					frame.height - activeRect.y < m_clickableCoificient * activeRect.height
					)
				{				
					continue;				
				}				
				if ( m_buttons[i].IsChoosed() == false)			
				{	
					if (m_buttons[i].IsChoosable())
					{
						m_buttons[i].OnChoose();	
					}
					
					// Unlike Draw(bool), the index is reported for any unchosen button, even one
					// that is not choosable and so is not marked chosen.
					ButtonPressed = i;	
					
					if (m_buttons[i].IsSwitching())
					{
						for (int j = 0; j < m_buttons.Length; j++)
						{
							if (i == j) continue;												
							m_buttons[j].OnHide();						
						}
					}
					else 
					{
						for (int j = 0; j < m_buttons.Length; j++)
						{
							if (i == j) continue;
							m_buttons[j].OnUnchoose();
						}
					}
				}
			}					
		}
		return ButtonPressed;
	}
	public void RemoveButton( string name)
	{
		// Copies every button whose name differs into an array one shorter, keeping their order.
		FrontendButton[] newButtons = new FrontendButton[ m_buttons.Length -1];
		int counter = 0;
		foreach( FrontendButton button in m_buttons)
		{
			if( button.GetName() != name)
			{
				newButtons[ counter] = button;
				counter++;
			}
		}
		m_buttons = newButtons;
	}
	public void AddButton( FrontendButton newButton)
	{		
		// Appends newButton at the end of a copy one longer; the group does not call Init on it
		// here.
		FrontendButton[] newButtons = new FrontendButton[ m_buttons.Length +1];
		int counter = 0;
		foreach( FrontendButton button in m_buttons)
		{
			newButtons[ counter] = button;
			counter++;
		}		
		newButtons[ counter] = newButton;
		
		m_buttons = newButtons;
	}
	//-----------------------------------
	public int ButtonPressed()
	{
		// Returns the first index in array order of a button that is pressed and choosable, or -1
		// when none is.
		for (int i = 0; i < m_buttons.Length; i++)
		{
			if (m_buttons[i].IsPressed() && m_buttons[i].IsChoosable())
			{			
				return i;
			}
		}
		return -1;
	}
}
