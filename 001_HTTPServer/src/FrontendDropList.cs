/*
 * Builds a vertical drop-down list of FrontendDropListButton entries. The button in slot 0 is the
 * visible current choice, and the others appear as an animated background grows downward. Init
 * lays the buttons out at fixed vertical steps and tags each one with its starting slot. On each
 * pass, Draw runs a four-state open/close machine, shows only buttons whose top edge is within the
 * current opened height, and reacts to the first button that reports a press. Choosing another
 * entry moves it to slot 0 and starts closing, while pressing slot 0 toggles the list open or
 * closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FrontendDropList : IPanel, ISelectableItem
{
	[SerializeField]
	private Vector2 m_pos;
	[SerializeField]
	private Vector2 m_wh;
	[SerializeField]
	private float m_heightOffset = 0.1f;
	[SerializeField]
	private float m_endDropOffset;
	[SerializeField]
	private List<FrontendDropListButton> m_buttons;
	[SerializeField]
	private HUDTexture m_backgroundOpen;
	[SerializeField]
	private HUDTexture m_backgroundClose;
	[SerializeField]
	private HUDTexture m_arrowTexture;
	[SerializeField]
	private float m_dropTime = 3f;
	[SerializeField]
	private Texture2D m_offsetPixel;
	[SerializeField]
	private float m_offsetPixelAlpha = 0.7f;
	/// <summary>
	/// Background position captured at Init; Open and Close reuse it so that only the height of the
	/// open background changes.
	/// </summary>
	private Vector2 m_savePosBackgroundOpen = Vector2.zero;
	private FrontendDropList.DropListState m_currentState = FrontendDropList.DropListState.Closed;
	/// <summary>
	/// GUI color captured at Init; ProcessAlpha restores it after drawing the dimming overlay.
	/// </summary>
	private Color m_guiColor;
	private Color m_tmpColor;
	private Matrix4x4 m_pushMatrix = Matrix4x4.identity;

	private FrontendDropListButton m_selectedButton;

	private float m_spaceY;

	/// <summary>
	/// Current lower limit for visible buttons: a button is shown while its top edge (GetHeight) is
	/// not greater than this value.
	/// </summary>
	private float m_openedHeight;

	private float m_invertTime;

	/// <summary>
	/// Animation progress that runs from 0 upward; it is reset to 0 whenever a state change starts
	/// a new open or close.
	/// </summary>
	private float m_deltaTime;

	public event Action<ISelectableItem> EventAvailableForSelectChanged;

	public event Action<IPanel> EventAppearStart;

	public event Action<IPanel> EventHideFinish;

	/// <summary>
	/// Closing is finished once the height has shrunk back to a single button's height.
	/// </summary>
	public bool IsClose()
	{
		return this.m_openedHeight <= this.m_wh.y;
	}

	public bool IsClosed()
	{
		return this.m_currentState == FrontendDropList.DropListState.Closed;
	}

	public bool IsOpen()
	{
		return this.m_openedHeight >= this.m_endDropOffset;
	}

	/// <summary>
	/// Requires a non-empty m_buttons, because slot 0 becomes the selection. With m_pos.y 0.2,
	/// m_wh.y 0.1 and m_heightOffset 0.1, the button tops fall at 0.2, 0.4 and 0.6.
	/// </summary>
	public void Init(Atlas atlas)
	{
		this.m_spaceY = 0f;
		// Starting at the list's own top means only the slot-0 button passes the visibility test
		// while the list is closed.
		this.m_openedHeight = this.m_pos.y;
		// With m_dropTime 3, each animation step adds a third of Time.fixedDeltaTime to the
		// progress.
		this.m_invertTime = 1f / this.m_dropTime;
		this.m_backgroundOpen.Init(atlas);
		this.m_savePosBackgroundOpen = this.m_backgroundOpen.GetPos();
		this.m_backgroundClose.Init(atlas);
		this.m_arrowTexture.Init(atlas);
		for (int i = 0; i < this.m_buttons.Count; i++)
		{
			this.m_buttons[i].Init(atlas, new Rect(this.m_pos.x, this.m_pos.y + this.m_spaceY, this.m_wh.x, this.m_wh.y));
			this.m_buttons[i].SetNumber(i);
			this.m_spaceY += this.m_wh.y + this.m_heightOffset;
		}
		this.SelectedButton = this.m_buttons[0];
		this.m_guiColor = GUI.color;
		this.m_tmpColor = GUI.color;
		// The second pass stores each button's position and size, which GetHeight reads; the
		// button's own Init sets only its pixel rect.
		this.m_spaceY = 0f;
		for (int j = 0; j < this.m_buttons.Count; j++)
		{
			this.m_buttons[j].SetRect(this.m_pos.x, this.m_pos.y + this.m_spaceY, this.m_wh.x, this.m_wh.y);
			this.m_spaceY += this.m_wh.y + this.m_heightOffset;
		}
		this.m_currentState = FrontendDropList.DropListState.Closed;
	}

	public void InitSelectableItems(UIJoystickProcessor processor)
	{
		processor.RegisterOwner(this);
	}

	public void DeInitSelectableItems(UIJoystickProcessor processor)
	{
		processor.DeRegisterOwner(this);
	}

	public List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		return new List<IInputableGamepadItem>();
	}

	/// <summary>
	/// Returns a fresh list, so callers cannot reorder m_buttons through it.
	/// </summary>
	public List<ISelectableItem> GetSelectableItems()
	{
		List<ISelectableItem> list = new List<ISelectableItem>();
		foreach (FrontendDropListButton current in this.m_buttons)
		{
			list.Add(current);
		}
		return list;
	}

	public ISelectableItem GetStartSelectableItem()
	{
		return this.SelectedButton;
	}

	public ISelectableItem GetItemForButtonStart()
	{
		return null;
	}

	/// <summary>
	/// Moves the selected button to slot 0, puts the former slot-0 button back near its starting
	/// slot, then re-lays out every rect. Example with numbers [0,1,2,3] and button 2 selected:
	/// removing 0 and 2 and inserting 2 gives [2,1,3]; button 0 has number 0, so it goes to index
	/// 1, giving [2,0,1,3]. If 3 is selected next, the list becomes [3,0,1]; index 2 holds 1, which
	/// is not greater than 2, so button 2 goes to index 3, giving [3,0,1,2].
	/// </summary>
	private void ChangeButtons()
	{
		FrontendDropListButton frontendDropListButton = this.m_buttons[0];
		this.m_buttons.Remove(frontendDropListButton);
		this.m_buttons.Remove(this.SelectedButton);
		this.m_buttons.Insert(0, this.SelectedButton);
		// If the former top's number points past the shortened list, the button is appended
		// instead.
		if (frontendDropListButton.GetNumber() + 1 <= this.m_buttons.Count)
		{
			if (frontendDropListButton.GetNumber() != 0 && this.m_buttons[frontendDropListButton.GetNumber()].GetNumber() > frontendDropListButton.GetNumber())
			{
				this.m_buttons.Insert(frontendDropListButton.GetNumber(), frontendDropListButton);
			}
			else
			{
				this.m_buttons.Insert(frontendDropListButton.GetNumber() + 1, frontendDropListButton);
			}
		}
		else
		{
			this.m_buttons.Add(frontendDropListButton);
		}
		// Rects follow the new order, so slot 0 again sits at m_pos.
		this.m_spaceY = 0f;
		for (int i = 0; i < this.m_buttons.Count; i++)
		{
			this.m_buttons[i].SetRect(this.m_pos.x, this.m_pos.y + this.m_spaceY, this.m_wh.x, this.m_wh.y);
			this.m_spaceY += this.m_wh.y + this.m_heightOffset;
		}
	}

	/// <summary>
	/// Interpolates linearly from m_endDropOffset down to m_wh.y as the progress goes from 0 to 1,
	/// clamped at the bottom. With m_dropTime 3 and a fixed step of 0.02 seconds, this takes 150
	/// calls.
	/// </summary>
	private void Close()
	{
		this.m_deltaTime += Time.fixedDeltaTime * this.m_invertTime;
		this.m_openedHeight = this.m_endDropOffset * (1f - this.m_deltaTime) + this.m_wh.y * this.m_deltaTime;
		if (this.m_openedHeight <= this.m_wh.y)
		{
			this.m_openedHeight = this.m_wh.y;
		}
		this.m_backgroundOpen.SetPercentRect(this.m_savePosBackgroundOpen.x, this.m_savePosBackgroundOpen.y, this.m_wh.x, this.m_openedHeight);
	}

	public void Tick()
	{
		for (int i = 0; i < this.m_buttons.Count; i++)
		{
			this.m_buttons[i].Tick();
		}
	}

	/// <summary>
	/// Returns true on the pass where a button reported a press, and then skips the remaining
	/// buttons and the arrow. Otherwise it draws the arrow last and returns false.
	/// </summary>
	public bool Draw()
	{
		switch (this.m_currentState)
		{
		case FrontendDropList.DropListState.ProcessOpen:
			this.Open();
			this.ProcessAlpha();
			this.m_backgroundOpen.Draw();
			// EventAppearStart is raised once the open animation reaches full height, not when it
			// begins.
			if (this.IsOpen())
			{
				this.m_openedHeight = this.m_endDropOffset;
				this.m_currentState = FrontendDropList.DropListState.Opened;
				ActionExt.SafeInvoke<IPanel>(this.EventAppearStart, this);
			}
			break;
		case FrontendDropList.DropListState.ProcessClose:
			this.Close();
			this.ProcessAlpha();
			this.m_backgroundOpen.Draw();
			if (this.IsClose())
			{
				// Reset to the list's top so that only slot 0 passes the visibility test below.
				this.m_openedHeight = this.m_pos.y;
				this.m_currentState = FrontendDropList.DropListState.Closed;
			}
			break;
		case FrontendDropList.DropListState.Opened:
			this.ProcessAlpha();
			this.m_backgroundOpen.Draw();
			break;
		case FrontendDropList.DropListState.Closed:
			// While the current choice has selection focus, the closed background is scaled around
			// its center like the button itself, and the GUI matrix is restored right after.
			if (this.SelectedButton.GetSelectionState() == SelectionState.Selected)
			{
				this.m_pushMatrix = GUI.matrix;
				GUIUtility.ScaleAroundPivot(Vector2.one * SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionScale(), this.GetPosition());
			}
			this.m_backgroundClose.Draw();
			if (this.SelectedButton.GetSelectionState() == SelectionState.Selected)
			{
				GUI.matrix = this.m_pushMatrix;
			}
			break;
		}
		for (int i = 0; i < this.m_buttons.Count; i++)
		{
			this.m_buttons[i].SetVisible((this.m_buttons[i].GetHeight() <= this.m_openedHeight) ? true : false);
			if (this.m_buttons[i].Draw())
			{
				this.SelectedButton = this.m_buttons[i];
				// Choosing a different entry reorders the list and closes it; EventHideFinish
				// fires only if the list had fully opened.
				if (this.SelectedButton != this.m_buttons[0])
				{
					this.ChangeButtons();
					this.m_deltaTime = 0f;
					bool openedBeforeSelect = this.m_currentState == FrontendDropList.DropListState.Opened;
					this.m_currentState = FrontendDropList.DropListState.ProcessClose;
					if (openedBeforeSelect)
					{
						ActionExt.SafeInvoke<IPanel>(this.EventHideFinish, this);
					}
					FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveBack);
				}
				else if (!SingletonGameObject<MessageBoardManager>.Instance.IsActive())
				{
					// Reached only when slot 0 was pressed and no message board is active. A press
					// during an animation counts as not closed, so it starts closing.
					if (this.m_currentState == FrontendDropList.DropListState.Closed)
					{
						this.m_deltaTime = 0f;
						this.m_currentState = FrontendDropList.DropListState.ProcessOpen;
						FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
					}
					else
					{
						this.m_deltaTime = 0f;
						bool openedBeforeToggle = this.m_currentState == FrontendDropList.DropListState.Opened;
						this.m_currentState = FrontendDropList.DropListState.ProcessClose;
						if (openedBeforeToggle)
						{
							ActionExt.SafeInvoke<IPanel>(this.EventHideFinish, this);
						}
						FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveBack);
					}
				}
				return true;
			}
		}
		this.m_arrowTexture.Draw();
		return false;
	}

	/// <summary>
	/// Position, rect, selection state and availability all come from the selected button, so the
	/// whole list acts as one selectable item.
	/// </summary>
	public Vector3 GetPosition()
	{
		return this.SelectedButton.GetPosition();
	}

	public Rect GetRect()
	{
		return this.SelectedButton.GetRect();
	}

	public void SetSelectionState(SelectionState state)
	{
		this.SelectedButton.SetSelectionState(state);
	}

	public bool IsAvailableForSelect()
	{
		return this.SelectedButton.IsAvailableForSelect();
	}

	public int GetSelectButton()
	{
		return this.SelectedButton.GetNumber();
	}

	public int GetButtonsCount()
	{
		if (this.m_buttons == null)
		{
			return 0;
		}
		return this.m_buttons.Count;
	}

	/// <summary>
	/// Dims the whole screen with m_offsetPixel at m_offsetPixelAlpha behind the open list, but
	/// only when a texture is set.
	/// </summary>
	private void ProcessAlpha()
	{
		if (this.m_offsetPixel != null)
		{
			this.m_tmpColor.a = this.m_offsetPixelAlpha;
			GUI.color = this.m_tmpColor;
			GUI.DrawTexture(Util.GetScreenRect(), this.m_offsetPixel);
			GUI.color = this.m_guiColor;
		}
	}

	/// <summary>
	/// Mirror of Close: grows from m_wh.y to m_endDropOffset and clamps at the top.
	/// </summary>
	private void Open()
	{
		this.m_deltaTime += Time.fixedDeltaTime * this.m_invertTime;
		this.m_openedHeight = this.m_wh.y * (1f - this.m_deltaTime) + this.m_endDropOffset * this.m_deltaTime;
		if (this.m_openedHeight >= this.m_endDropOffset)
		{
			this.m_openedHeight = this.m_endDropOffset;
		}
		this.m_backgroundOpen.SetPercentRect(this.m_savePosBackgroundOpen.x, this.m_savePosBackgroundOpen.y, this.m_wh.x, this.m_openedHeight);
	}

	/// <summary>
	/// Selects by original number, not current slot; the list is reordered only when the selection
	/// is not already at slot 0, so if none matches it stays as it is.
	/// </summary>
	public void SetSelectButton(int index)
	{
		foreach (FrontendDropListButton current in this.m_buttons)
		{
			if (current.GetNumber() == index)
			{
				this.SelectedButton = current;
				break;
			}
		}
		if (this.SelectedButton != this.m_buttons[0])
		{
			this.ChangeButtons();
		}
	}

	/// <summary>
	/// Re-raises the selected button's availability change as the list's own event, with the list
	/// as sender.
	/// </summary>
	private void OnCurrentAvailableChanged(ISelectableItem selectableItem)
	{
		ActionExt.SafeInvoke<ISelectableItem>(this.EventAvailableForSelectChanged, this);
	}

	/// <summary>
	/// Resets progress so that ProcessOpen or ProcessClose starts from the beginning.
	/// EventHideFinish fires only when leaving Opened for ProcessClose, matching the press handling
	/// in Draw.
	/// </summary>
	public void SetState(FrontendDropList.DropListState state)
	{
		if (this.m_currentState == FrontendDropList.DropListState.Opened && state == FrontendDropList.DropListState.ProcessClose)
		{
			ActionExt.SafeInvoke<IPanel>(this.EventHideFinish, this);
		}
		this.m_deltaTime = 0f;
		this.m_currentState = state;
	}

	/// <summary>
	/// Keeps only the buttons whose current slot index appears in indexes; removal goes by slot,
	/// not by GetNumber.
	/// </summary>
	public void SetVisibleButtonsIndex(List<int> indexes)
	{
		List<FrontendDropListButton> forDel = new List<FrontendDropListButton>();
		for (int i = 0; i < this.m_buttons.Count; i++)
		{
			if (!indexes.Contains(i))
			{
				forDel.Add(this.m_buttons[i]);
			}
		}
		this.m_buttons.RemoveAll((FrontendDropListButton but) => forDel.Contains(but));
	}

	public FrontendDropListButton SelectedButton
	{
		get
		{
			return this.m_selectedButton;
		}
		// The outgoing button is unsubscribed and set Idle before the swap. On the first
		// assignment, wasAvailable is read from the new button itself, so no availability event
		// fires then; later assignments fire it only when the old and new buttons differ in
		// availability.
		private set
		{
			if (this.m_selectedButton == value)
			{
				return;
			}
			bool wasAvailable = false;
			if (this.m_selectedButton != null)
			{
				wasAvailable = this.m_selectedButton.IsAvailableForSelect();
				this.m_selectedButton.EventAvailableForSelectChanged -= new Action<ISelectableItem>(this.OnCurrentAvailableChanged);
				this.SelectedButton.SetSelectionState(SelectionState.Idle);
			}
			else if (value != null)
			{
				wasAvailable = value.IsAvailableForSelect();
			}
			this.m_selectedButton = value;
			if (this.m_selectedButton != null)
			{
				this.m_selectedButton.EventAvailableForSelectChanged += new Action<ISelectableItem>(this.OnCurrentAvailableChanged);
				if (wasAvailable != this.m_selectedButton.IsAvailableForSelect())
				{
					ActionExt.SafeInvoke<ISelectableItem>(this.EventAvailableForSelectChanged, this);
				}
			}
		}
	}

	/// <summary>
	/// Draw cycles Closed to ProcessOpen to Opened, then ProcessClose back to Closed.
	/// </summary>
	public enum DropListState
	{
		ProcessOpen,
		Opened,
		ProcessClose,
		Closed
	}
}
