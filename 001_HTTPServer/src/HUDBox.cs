/*
 * Draws a box panel made of a frame, labels, check buttons, edit fields with frames and text
 * buttons. Init must run first, since it prepares every item and records GUI.color for the screen
 * dimming overlay. Draw renders items in a fixed order and reports each pressed button by its
 * index in m_buttons. Only m_buttons take part in joystick selection. SetVisible moves focus among
 * the edits and fires the appear or hide event when visibility changes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class HUDBox : IPanel
{
	[System.Serializable]
	public class HUDEditFrame
	{
		[SerializeField]public HUDEdit m_edit;
		[SerializeField]public HUDFrame m_frame;
	}
	[SerializeField]public HUDFrame m_boxFrame;
	[SerializeField]private List<HUDEditFrame> m_edits;
	[SerializeField]private List<ButtonOneStateWithText> m_buttons;
	[SerializeField]private List<HUDLabel> m_labels;
	[SerializeField]private List<CheckButton> m_checkButtons;
	[SerializeField]private Texture2D m_offsetPixel;
	[SerializeField]private float m_offsetPixelAlpha = 0.7f;

	private Color	m_guiColor;
	private Color	m_tempColor;
	private bool	m_visible;

	//Сигнатура: Событие возращает индекс нажатого элемента
	public event Action<int> OnButtonPressed;
	public event Action<IPanel> EventAppearStart;
	public event Action<IPanel> EventHideFinish;

	/// <summary>
	/// A box without buttons is never registered, which keeps GetStartSelectableItem from indexing
	/// an empty list.
	/// </summary>
	public void InitSelectableItems(UIJoystickProcessor processor)	
	{
		if ( m_buttons.Count == 0 )
			return;
		
		processor.RegisterOwner( this );
	}
	
	public void DeInitSelectableItems(UIJoystickProcessor processor)	
	{
		if ( m_buttons.Count == 0 )
			return;

		processor.DeRegisterOwner( this );
	}
	
	public List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		// The box has no gamepad input items, so a new empty list is returned.
		return new List<IInputableGamepadItem>();
	}

	public List<ISelectableItem> GetSelectableItems()
	{
		List<ISelectableItem> list = new List<ISelectableItem>();
		foreach ( var item in m_buttons )
		{
			list.Add( item );
		}
		return list;
	}
	
	public ISelectableItem GetStartSelectableItem()
	{
		return m_buttons[0];
	}
	public ISelectableItem GetItemForButtonStart()
	{
		return null;
	}

	public void Draw()
	{
		if (!m_visible)
			return;
		
		// Dims the whole screen with m_offsetPixel at alpha m_offsetPixelAlpha. GUI.color is then
		// reset to the value captured in Init, not the value before this call.
		if (m_offsetPixel != null)
		{
			GUI.color = m_tempColor;
			GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
			GUI.color = m_guiColor;
		}
		
		m_boxFrame.Draw();
		foreach (HUDLabel label in m_labels)
		{
			label.Draw();
		}

		foreach (CheckButton chButton in m_checkButtons)
		{
			chButton.Draw();
		}
		
		// Each edit is drawn before its frame, so the frame is on top.
		foreach (var edit in m_edits)
		{
			edit.m_edit.Draw();
			edit.m_frame.Draw();
		}
		// The index given to OnButtonPressed matches GetButton(i).
		for (int i = 0; i < m_buttons.Count; ++i)
		{
			if (m_buttons[i].DrawWithText() == true)
			{
				if ( OnButtonPressed != null )
					OnButtonPressed(i);
			}
		}
	}
	
	public void Init(Atlas atlas)
	{
		m_boxFrame.Init(atlas);
		foreach (ButtonOneStateWithText button in m_buttons)
		{
			button.Init(atlas);
		}
		
		foreach (var edit in m_edits)
		{
			edit.m_edit.Init();
			edit.m_frame.Init(atlas);
		}
		
		foreach (HUDLabel label in m_labels)
		{
			label.Init();
		}
		foreach (CheckButton chButton in m_checkButtons)
		{
			chButton.Init(atlas);
		}
		// The colours are fixed here, so the overlay tint ignores later changes to GUI.color.
		m_guiColor = GUI.color;
		m_tempColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_offsetPixelAlpha);
	}
	
	public void Tick()
	{
		if (!m_visible)
			return;
		
		foreach (CheckButton chButton in m_checkButtons)
		{
			chButton.Tick();
		}
		
		foreach (var edit in m_edits)
		{
			if(edit.m_edit.IsFocused())
			{
				edit.m_edit.Tick();
			}
		}
		
		foreach (var edit in m_edits)
		{
			edit.m_edit.Tick();
		}

		foreach (ButtonOneStateWithText button in m_buttons)
		{
			button.Tick();
		}
	}
	
	public List<ButtonOneStateWithText> GetButtons()
	{
		return m_buttons;
	}

	public List<HUDEditFrame> GetEdits()
	{
		return m_edits;
	}

	public List<HUDLabel> GetLabelss()
	{
		return m_labels;
	}
	
	/// <summary>
	/// The indexed getters return null when the index is out of range instead of throwing.
	/// </summary>
	public ButtonOneStateWithText GetButton(int i)
	{
		if (i >= 0 && i < m_buttons.Count)
			return m_buttons[i];
		return null;
	}

	public HUDEdit GetEdit(int i)
	{
		if (i >= 0 && i < m_edits.Count)
			return m_edits[i].m_edit;
		return null;
	}

	public HUDLabel GetLabel(int i)
	{
		if (i >= 0 && i < m_labels.Count)
			return m_labels[i];
		return null;
	}
	
	public CheckButton GetCheckButton(int i)
	{
		if (i >= 0 && i < m_checkButtons.Count)
			return m_checkButtons[i];
		return null;
	}

	public bool	IsVisible()
	{
		return m_visible;
	}

	public void SetVisible(bool val)
	{
		// Compared before assigning, so the events fire only on a real change.
		bool appearStatusChanged = m_visible != val;
		m_visible = val;
		if (m_visible)
		{
			// Showing the box focuses the first edit; hiding it removes focus from all edits, even
			// when visibility did not change.
			if (m_edits.Count > 0)
			{
				m_edits[0].m_edit.SetFocus(true);
			}
		}
		else
		{
			foreach (var edit in m_edits)
			{
				edit.m_edit.SetFocus(false);
			}
		}
		if (appearStatusChanged)
		{
			if (m_visible)
			{
				EventAppearStart.SafeInvoke(this);
			}
			else
			{
				EventHideFinish.SafeInvoke(this);
			}
		}
	}

	public void	ClearEdits()
	{
		foreach (var edit in m_edits)
		{
			edit.m_edit.Clear();
		}
	}
}
