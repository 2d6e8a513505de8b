/*
 * Implements a toggle button with a normal (unchecked) and an active (checked) texture. Its hit
 * area is a separate press rect, kept both as screen fractions and as pixels, independent of where
 * the textures are drawn. Tick, when visible and enabled, turns mouse or touch input inside that
 * rect into a pending press. Draw consumes the press, flips the checked state and returns true;
 * otherwise it draws the texture for the current state. Visibility and enabled changes raise
 * EventAvailableForSelectChanged, and selection requires both.
 */
using UnityEngine;
using System;

[Serializable]
public class CheckButton : ISelectableItem
{
	[SerializeField]
	protected HUDTexture m_normal = new HUDTexture();
	[SerializeField]
	protected HUDTexture m_active = new HUDTexture();
	/// <summary>
	/// When true, the pointer just being inside the press rect counts as a press on every frame,
	/// toggling repeatedly.
	/// </summary>
	[SerializeField]
	protected bool m_moveForPress;

	/// <summary>
	/// Changed only by Draw consuming a press or by SetState.
	/// </summary>
	protected bool m_checked;
	protected bool m_visible = true;
	protected Vector2 m_pos;
	protected bool m_touchDown;
	protected bool m_pressed;
	protected int m_fingerId = -1;

	protected SelectionState m_selectionState;
	protected float m_timeInCurrentState;
	private bool m_enabled = true;

	/// <summary>
	/// Press rect as fractions of the screen size; m_screenPressRect is its pixel form used for hit
	/// tests.
	/// </summary>
	[SerializeField]
	protected Rect m_pressRect = new Rect();
	protected Rect m_screenPressRect = new Rect();

	public CheckButton() { }

	/// <summary>
	/// Copies setup only. The checked and enabled state start at their defaults, and the pixel
	/// press rect waits for Init.
	/// </summary>
	public CheckButton(CheckButton btn)
	{
		m_normal = new HUDTexture(btn.m_normal);
		m_active = new HUDTexture(btn.m_active);
		m_pressRect = btn.m_pressRect;
	    m_moveForPress = btn.m_moveForPress;
	}

	public virtual void Init(Atlas atlas)
	{
		m_normal.Init(atlas);
		m_active.Init(atlas);

		// For example, (0.5,0.5,0.1,0.1) on a 1280×720 screen gives (640,360,128,72).
		m_screenPressRect.Set(m_pressRect.xMin * Screen.width,
			m_pressRect.yMin * Screen.height,
			m_pressRect.width * Screen.width,
			m_pressRect.height * Screen.height);
	}

	#region draw

	public virtual bool Draw()
	{
		if (!m_visible)
			return false;

		if (m_pressed)
		{
			m_pressed = false;
			// The toggle happens here, not in Tick, so GetState shows the new value only after
			// Draw has returned true.
			m_checked = !m_checked;
			return true;
		}

		if (m_checked)
			m_active.Draw();
		else
			m_normal.Draw();
		return false;
	}

	#endregion

	public virtual void Tick()
	{
        if (!m_visible)
            return;

        // A disabled button ignores pointer input, but a press already pending, or one set by
        // SetSelectionState(Activated), is still consumed by Draw.
        if (!Enabled)
            return;
        
		// Scaled game time, reset by SetSelectionState.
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
	/// There is no cursor-visibility check here. A click needs the button down inside and up
	/// inside, with y flipped to GUI space.
	/// </summary>
	private void UpdateKeyboard()
	{
		if (m_moveForPress)
		{
			m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (m_screenPressRect.Contains(m_pos))
				m_pressed = true;
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
				m_touchDown = false;
				if (m_screenPressRect.Contains(m_pos))
				{
					m_touchDown = true;
				}
			}
			else if (m_touchDown && Input.GetMouseButtonUp(0))
			{
				m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
				if (m_screenPressRect.Contains(m_pos))
				{
					m_pressed = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Hover mode counts a touch in any phase; tap mode requires the same finger to begin and end
	/// inside.
	/// </summary>
	private void UpdateTouch()
	{
		foreach (Touch t in Input.touches)
		{
			m_pos.Set(t.position.x, Screen.height - t.position.y);

			if (m_moveForPress)
			{
				if (m_screenPressRect.Contains(m_pos))
					m_pressed = true;
			}
			else
			{
				if (t.phase == TouchPhase.Began)
				{
					m_touchDown = false;
					if (m_screenPressRect.Contains(m_pos))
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
						if (m_screenPressRect.Contains(m_pos))
						{
							m_pressed = true;
						}
					}
				}
			}
		}
	}

    public virtual void Disable()
    {
        Enabled = false;
    }

    public virtual void Enable()
    {
        Enabled = true;
    }

    public bool IsEnabled()
    {
        return Enabled;
    }

	#region changeHUD

	public Vector3 GetActivePos() { return m_active.GetPos(); }

	public Vector3 GetNormalPos() { return m_normal.GetPos(); }
	public Vector3 GetPos() { return m_normal.GetPos(); }
	public float GetSizeCoef() { return m_normal.GetSizeCoef(); }
	public Rect GetRect() { return m_normal.GetRect(); }
	public bool GetState() { return m_checked; }
	public Rect GetPressRect() { return m_pressRect; }
	/// <summary>
	/// Drops a pending press and a half-finished mouse press without changing the checked state.
	/// </summary>
	public void ResetTouch() { m_pressed = m_touchDown = false; }

	public void SetState(bool state) { m_checked = state; }
	public void SetActivePos(Vector2 pos) { m_active.SetPos(pos); }
	public void SetActiveWidth(float w) { m_active.SetWidth(w); }
	public void SetNormalPos(Vector2 pos) { m_normal.SetPos(pos); }
	public void SetNormalWidth(float w) { m_normal.SetWidth(w); }
	public void SetPressRect(Rect rc)
	{
		// Recomputes the pixel rect at the current resolution so hit tests follow the new
		// fractions immediately.
		m_pressRect = rc;
		m_screenPressRect.Set(m_pressRect.xMin * Screen.width,
			m_pressRect.yMin * Screen.height,
			m_pressRect.width * Screen.width,
			m_pressRect.height * Screen.height);
	}
	public void SetPressRect(float x, float y, float width, float height)
	{
		m_pressRect.Set(x, y, width, height);
		m_screenPressRect.Set(m_pressRect.xMin * Screen.width,
			m_pressRect.yMin * Screen.height,
			m_pressRect.width * Screen.width,
			m_pressRect.height * Screen.height);
	}
	//set bounds of button input as rect {(x, y), (width and height same PressRectPos)}
	public void SetScreenPressRectPos(Vector2 pos)
	{
		// Converts the pixel origin back to fractions so a later Init reproduces it; x 640 on a
		// width of 1280 stores 0.5.
		m_screenPressRect.Set(pos.x, pos.y,
			m_screenPressRect.width, m_screenPressRect.height);
		m_pressRect.Set(pos.x / Screen.width, pos.y / Screen.height,
			m_pressRect.width, m_pressRect.height);
	}
	public void SetScreenPressRect(Rect rect)
	{
		// Keeps the fractional copy in sync, so Init or a resolution change maps back to this same
		// area.
		m_screenPressRect = rect;
		m_pressRect.Set(rect.x / Screen.width, rect.y / Screen.height,
			rect.width / Screen.width, rect.height / Screen.height);
	}
	/// <summary>
	/// The Vector2 overload moves both textures, while the Vector3 overload below moves only the
	/// normal one. Neither moves the press rect.
	/// </summary>
	public virtual void SetPos(Vector2 pos) 	
	{ 
		m_normal.SetPos(pos);
		m_active.SetPos(pos); 
	}
	public virtual void SetPos(Vector3 pos)	{ m_normal.SetPos(pos); }
	public void SetPosCoord(Vector3 pos)
	{
		m_normal.SetPosCoord(pos);
		m_active.SetPosCoord(pos);
	}
	public void SetVisible(bool visible)
	{
		if (m_visible != visible)
		{
			m_visible = visible;
			if (EventAvailableForSelectChanged != null)
				EventAvailableForSelectChanged(this);
		}
	}

	public virtual void SetRect(float x, float y, float width, float height)
	{
		m_normal.SetRect(x, y, width, height);
		m_active.SetRect(x, y, width, height);
	}
	#endregion


	public virtual void SetSelectionState(SelectionState state)
	{
		m_selectionState = state;
		m_timeInCurrentState = 0;
		// Activated is stored as Selected with a pending press, so the next Draw toggles the
		// checked state and returns true.
		if (state == SelectionState.Activated)
		{
			m_selectionState = SelectionState.Selected;
			m_pressed = true;
		}
	}

	public virtual Vector3 GetPosition()
	{
		return m_normal.GetRect().center;
	}
	public virtual bool IsAvailableForSelect()
	{
		return m_visible && IsEnabled();
	}

    /// <summary>
    /// The setter raises EventAvailableForSelectChanged only on a real change, because
    /// IsAvailableForSelect depends on it.
    /// </summary>
    protected bool Enabled
    {
        get
        {
            return m_enabled;
        }
        set
        {
            if (m_enabled != value)
            {
                m_enabled = value;
                if (EventAvailableForSelectChanged != null)
                    EventAvailableForSelectChanged(this);
            }
        }
    }

	public event Action<ISelectableItem> EventAvailableForSelectChanged;
}
