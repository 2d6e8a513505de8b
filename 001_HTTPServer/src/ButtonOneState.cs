/*
 * Implements a clickable HUD button drawn from one texture, with an optional highlight when it is
 * selected. Each frame, Tick reads mouse or touch input according to the cursor controller's last
 * input type. It sets a pending press flag when a press finishes inside the normal texture's rect.
 * Draw renders the button, scaled around its centre while selected, and returns true once for each
 * pending press, clearing the flag. Tick must therefore run before Draw in a frame for that
 * frame's press to be reported. Gamepad presses arrive only through SetSelectionState with
 * Activated.
 */
using UnityEngine;
using System;

[Serializable]
public class ButtonOneState : ISelectableItem
{
	/// <summary>
	/// Drawn under the normal texture, unscaled, only while the button is selected and only if this
	/// texture has a name.
	/// </summary>
	[SerializeField]
	private HUDTexture m_selectionTexture = new HUDTexture();
	[SerializeField]
	protected HUDTexture m_normal;
	/// <summary>
	/// When true, a press is the pointer merely being inside the rect, set again on every frame it
	/// stays there, with no down/up pair needed.
	/// </summary>
	[SerializeField]
	protected bool m_moveForPress;

	/// <summary>
	/// Holds GUI.matrix as it was before the selection scaling so Draw can put it back; subclasses
	/// use it the same way.
	/// </summary>
	protected Matrix4x4 m_pushMatrix = Matrix4x4.identity;
	protected bool m_visible = true;
	protected Vector2 m_pos;
	protected bool m_inited;
	protected bool m_touchDown;
	protected bool m_pressed;
	/// <summary>
	/// -1 means no touch is being tracked; otherwise it is the finger whose touch began inside the
	/// rect.
	/// </summary>
	protected int m_fingerId = -1;
	protected SelectionState m_selectionState;

	/// <summary>
	/// Seconds since the last SetSelectionState call, driving the blink in
	/// GetCurrentSelectionColor. It accumulates real time, so it keeps running when Time.timeScale
	/// is zero.
	/// </summary>
	protected float m_timeInCurrentState;
	protected float m_lastRealTime;

	public ButtonOneState()
	{
		IgnoreSelectableState = false;
		m_normal = new HUDTexture();
		m_selectionTexture = new HUDTexture();
	}

	public ButtonOneState(string name)
	{
		IgnoreSelectableState = false;
		m_normal = new HUDTexture(name);
		m_selectionTexture = new HUDTexture();
	}
		
	/// <summary>
	/// Copies only the serialized setup (textures and m_moveForPress). Visibility, selection and
	/// press state start fresh, and m_inited stays false until Init.
	/// </summary>
	public ButtonOneState(ButtonOneState btn)
	{
		IgnoreSelectableState = false;
		m_normal = new HUDTexture(btn.m_normal);
		m_selectionTexture = new HUDTexture(btn.m_selectionTexture);
		m_moveForPress = btn.m_moveForPress;
	}

	public Vector3 GetNormalPos() { return m_normal.GetPos(); }
	public Vector3 GetPos() { return m_normal.GetPos(); }
	public float GetSizeCoef() { return m_normal.GetSizeCoef(); }
	public Rect GetRect() { return m_normal.GetRect(); }

	public virtual void Init(Atlas atlas)
	{
		// m_inited reflects only the normal texture's result; a failed selection texture does not
		// clear it.
		m_inited = m_normal.Init(atlas);
		// The selection texture is optional; an unnamed one is never initialised or drawn.
		if (!string.IsNullOrEmpty(m_selectionTexture.GetName()))
			m_selectionTexture.Init(atlas);
	}

	/// <summary>
	/// Re-points only the normal texture to another atlas entry; the selection texture is left as
	/// it was.
	/// </summary>
	public void ReInit(Atlas atlas, string name)
	{
		m_inited = m_normal.ReInit(atlas, name);
	}

	protected Color GetCurrentSelectionColor()
	{
		float freq = SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionBlinkingFrequency();
		// PingPong runs 0→freq→0, so dividing by freq gives a 0..1 ramp with a full cycle of
		// 2·freq seconds. For example, freq 0.5 and t 0.75 give PingPong 0.25, so 0.5, which is
		// the colour halfway between From and To.
		float pingPong = Mathf.PingPong(m_timeInCurrentState, freq)/freq;
		return Color.Lerp(
			SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionColorFrom(),
			SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionColorTo(),
			pingPong);
	}

	public virtual void Tick()
	{
		if (!m_visible)
			return;
        
		// Adds the real time elapsed since the previous Tick or the last SetSelectionState, which
		// resets m_lastRealTime.
		m_timeInCurrentState += Time.realtimeSinceStartup - m_lastRealTime;
		m_lastRealTime = Time.realtimeSinceStartup;
		// The rect is read once and shared by whichever input handler runs, so both test against
		// the same frame's layout.
		Rect r = m_normal.GetRect();
        
		switch (SingletonGameObject<CursorController>.Instance.LastInputType)
		{
			// Gamepad navigation sets presses through SetSelectionState(Activated) instead of
			// pointer tests.
			case CursorController.InputType.Gamepad:
			{
				//do nothing
				break;
			}

			case CursorController.InputType.MouseKeyboard:
			{
				UpdateKeyboard(r);

				break;
			}

			case CursorController.InputType.Touch:
			{
				UpdateTouch(r);

				break;
			}
			default:
				Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType);
				break;
		}
	}
    
	/// <summary>
	/// Walks every touch this frame. Y is flipped because touch positions count up from the screen
	/// bottom while GUI rects count down from the top; on a 1080-pixel-high screen, touch y 100
	/// becomes 980.
	/// </summary>
	protected virtual void UpdateTouch(Rect rect)
	{
		foreach (Touch t in Input.touches)
		{
			m_pos.Set(t.position.x, Screen.height - t.position.y);

			if (m_moveForPress)
			{
				if (rect.Contains(m_pos))
					m_pressed = true;
			}
			else
			{
				// Tap mode: a touch that begins inside records its finger. A Began outside clears
				// m_touchDown.
				if (t.phase == TouchPhase.Began)
				{
					m_touchDown = false;
					if (rect.Contains(m_pos))
					{
						m_touchDown = true;
						m_fingerId = t.fingerId;
					}
				}
				else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					// Only the finger that began inside can complete a press. Releasing it outside
					// the rect drops the tracking without pressing.
					if (m_fingerId == t.fingerId)
					{
						m_fingerId = -1;
						if (rect.Contains(m_pos))
						{
							m_pressed = true;
						}
					}
				}
			}
		}
	}

	protected virtual void UpdateKeyboard(Rect rect)
	{
		if (m_moveForPress)
		{
			// Hover mode counts only while the cursor controller wants the cursor shown.
			if(!SingletonGameObject<CursorController>.Instance.IsNeedShowCursor)
				return;
			
			m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (rect.Contains(m_pos))
				m_pressed = true;
		}
		else
		{
			// A click needs the button to go down inside the rect and come back up inside it.
			// Because of else-if, a down and up in the same frame takes only the down branch.
			if (Input.GetMouseButtonDown(0) && SingletonGameObject<CursorController>.Instance.IsNeedShowCursor)
			{
				m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
				m_touchDown = false;
				if (rect.Contains(m_pos))
				{
					m_touchDown = true;
				}
			}
			else if (m_touchDown && Input.GetMouseButtonUp(0))
			{
				m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
				if (rect.Contains(m_pos))
				{
					m_pressed = true;
				}
			}
		}
	}

	#region draw

	/// <summary>
	/// Returns true in the frame a pending press is consumed. The highlight applies only when
	/// Selected and IgnoreSelectableState is false.
	/// </summary>
	public virtual bool Draw()
	{
		if (!m_visible)
			return false;

		if (m_selectionState == SelectionState.Selected && !IgnoreSelectableState)
		{
			if (!string.IsNullOrEmpty(m_selectionTexture.GetName()))
				m_selectionTexture.Draw();

			m_pushMatrix = GUI.matrix;
			// ScaleAroundPivot multiplies GUI.matrix, scaling the normal texture about its rect
			// centre. The matrix is restored after drawing so later GUI calls are not scaled.
			GUIUtility.ScaleAroundPivot(Vector2.one * SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionScale(), GetPosition());
		}
		m_normal.Draw();

		if (m_selectionState == SelectionState.Selected && !IgnoreSelectableState)
		{
			GUI.matrix = m_pushMatrix;
		}
		
		// The press is consumed here, so only one Draw call reports it. IsPressed sees it only
		// before that call.
		if (m_pressed)
		{
			m_pressed = false;
			return true;
		}
		return false;
	}

	#endregion

	#region changeHUD

	public void SetNormalPos(Vector2 pos) { m_normal.SetPos(pos); }
	public void SetNormalPosCoord(Vector2 pos) { m_normal.SetPosCoord(pos); }
	public void SetNormalWidth(float w) { m_normal.SetWidth(w); }

	public virtual void SetPos(Vector2 pos) { m_normal.SetPos(pos); }
	public virtual void SetPos(Vector3 pos) { m_normal.SetPos(pos); }
	/// <summary>
	/// Fires EventAvailableForSelectChanged only on a real change. A hidden button skips Tick and
	/// Draw and is not available for selection.
	/// </summary>
	public void SetVisible(bool visible)
	{
		if (m_visible != visible)
		{
			m_visible = visible;
			CallEventAvailableForSelectChanged();
		}
	}

	protected void CallEventAvailableForSelectChanged()
	{
		if(EventAvailableForSelectChanged != null)
			EventAvailableForSelectChanged(this);
	}

	public virtual void SetRect(float x, float y, float width, float height) { m_normal.SetRect(x, y, width, height); }	
	public virtual void SetRect(Rect rect) { m_normal.SetRect(rect); }
	public void SetRectAndPos(Rect rect) { m_normal.SetRectAndPos(rect); }
	#endregion

	/// <summary>
	/// Drops a pending press and a half-finished mouse press; a tracked touch finger is kept.
	/// </summary>
	public void ResetTouch() { m_pressed = m_touchDown = false; }
	public bool IsPressed() { return m_pressed; }

	public virtual Vector3 GetPosition()
	{
		return m_normal.GetRect().center;
	}

	/// <summary>
	/// Activated is never stored. It becomes Selected plus a pending press, so the next Draw
	/// returns true, and the blink timer restarts either way.
	/// </summary>
	public virtual void SetSelectionState(SelectionState state)
	{
		m_selectionState = state;
		m_timeInCurrentState = 0;
		m_lastRealTime = Time.realtimeSinceStartup;
		if (state == SelectionState.Activated)
		{
			m_selectionState = SelectionState.Selected;
			m_pressed = true;
		}
	}
	
	public SelectionState GetSelectionState()
	{
		return m_selectionState;
	}
	
	public virtual bool IsAvailableForSelect()
	{
		return m_visible;
	}

	public Rect GetRelativeRect(Rect rect) { return m_normal.GetRelativeRect(rect); }

	/// <summary>
	/// When true, Draw skips the selection texture and scaling, though the selection state is still
	/// tracked.
	/// </summary>
	public bool IgnoreSelectableState { get; set; }
	public event Action<ISelectableItem> EventAvailableForSelectChanged;
}
