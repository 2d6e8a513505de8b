/*
 * Implements a button with no texture: an invisible hit area stored as fractions of the screen.
 * Init converts it to pixels. Tick turns mouse clicks or touch taps inside it into a pending
 * press, and Draw draws nothing but reports and clears that press. Gamepad activation comes
 * through SetSelectionState. SetActive turns the whole button on or off and raises
 * EventAvailableForSelectChanged on change.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ButtonOneStateWithoutTexture : ISelectableItem
{
	/// <summary>
	/// Position and size as fractions of Screen.width and Screen.height.
	/// </summary>
	[SerializeField]
	private Rect m_rect;

	/// <summary>
	/// Pixel rect used for hit tests and GetPosition, valid once Init or ReInit has run.
	/// </summary>
	protected Rect m_realRect;
	private Vector2 m_pos;
	private bool m_touchDown;
	protected bool m_pressed;
	private int m_fingerId = -1;
	protected bool m_active = true;
	protected SelectionState m_selectionState;

	protected float m_timeInCurrentState;

	public ButtonOneStateWithoutTexture() { }

	public virtual void Init()
	{
		// For example, (0.1,0.2,0.3,0.1) on a 1920×1080 screen gives (192,216,576,108).
		m_realRect.Set(
			m_rect.x * Screen.width,
			m_rect.y * Screen.height,
			m_rect.width * Screen.width,
			m_rect.height * Screen.height);
	}

	public void ReInit(Rect realRect)
	{
		m_realRect = realRect;
		// Converts back to fractions so a later Init at the same resolution reproduces the same
		// pixel rect.
		m_rect.Set(
			realRect.x / Screen.width,
			realRect.y / Screen.height,
			realRect.width / Screen.width,
			realRect.height / Screen.height);
	}

	public virtual Vector3 GetPosition()
	{
		return m_realRect.center;
	}
	public Rect GetRect() { return m_realRect; }

	public virtual void SetSelectionState(SelectionState state)
	{
		m_timeInCurrentState = 0;
		m_selectionState = state;
		// Activated is stored as Selected with a pending press, which the next Draw reports.
		if (m_selectionState == SelectionState.Activated)
		{
			m_selectionState = SelectionState.Selected;
			Pressed = true;
		}
	}
	
	public bool IsAvailableForSelect()
	{
		return m_active;
	}

	public Rect GetRectPercent()
	{
		return m_rect;
	}

	public void Tick()
	{
		if (!m_active)
			return;
        
		// Uses scaled game time, so the timer stops when Time.timeScale is zero.
		m_timeInCurrentState += Time.deltaTime;
        
		switch (SingletonGameObject<CursorController>.Instance.LastInputType)
		{
			case CursorController.InputType.Gamepad:
			{
				//do nothing
				break;
			}

			case CursorController.InputType.MouseKeyboard:
			{
				UpdateKeyboard();

				break;
			}

			case CursorController.InputType.Touch:
			{
				UpdateTouch();

				break;
			}
			default:
				Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType);
				break;
		}
	}
    
	/// <summary>
	/// Tap-only touch handling: a press needs the same finger to begin and end inside the rect,
	/// with y flipped to GUI space.
	/// </summary>
	private void UpdateTouch()
	{
		foreach (Touch t in Input.touches)
		{
			m_pos.Set(t.position.x, Screen.height - t.position.y);

			if (t.phase == TouchPhase.Began)
			{
				m_touchDown = false;
				if (m_realRect.Contains(m_pos))
				{
					m_touchDown = true;
					m_fingerId = t.fingerId;
				}
			}
			else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				if (m_fingerId == t.fingerId)
				{
					m_fingerId = -1;
					if (m_realRect.Contains(m_pos))
					{
						Pressed = true;
					}
				}
			}
		}
	}

	private void UpdateKeyboard()
	{
		// A click must go down and come up inside the rect. There is no cursor-visibility check
		// and no hover mode.
		if (Input.GetMouseButtonDown(0))
		{
			m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			m_touchDown = false;
			if (m_realRect.Contains(m_pos))
			{
				m_touchDown = true;
			}
		}
		else if (m_touchDown && Input.GetMouseButtonUp(0))
		{
			m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (m_realRect.Contains(m_pos))
			{
				Pressed = true;
			}
		}
	}

	#region draw

	/// <summary>
	/// Must be called each frame for presses to be reported; an inactive button neither tests input
	/// nor reports.
	/// </summary>
	public virtual bool Draw()
	{
		if (!m_active)
			return false;

		if (Pressed)
		{
			Pressed = false;
			return true;
		}
		return false;
	}

	#endregion

	public void SetActive(bool value)
	{
		if (m_active != value)
		{
			m_active = value;
			if (EventAvailableForSelectChanged != null)
				EventAvailableForSelectChanged(this);
		}
	}

	public bool Pressed
	{
		get { return m_pressed; }
		set { m_pressed = value; }
	}

	public event Action<ISelectableItem> EventAvailableForSelectChanged;
}
