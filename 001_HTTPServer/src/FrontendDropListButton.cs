/*
 * Represents one entry of the drop-down list: a translated text label drawn in a pixel rect that
 * turns presses into a one-shot result. Tick reads mouse or touch input according to the last
 * input type and sets a pending press flag. Draw paints the label, blinking and scaled while
 * selected, and returns true once per press. Init and SetRect convert screen-fraction positions to
 * pixels, and SetVisible reports availability changes to listeners.
 */
using System;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class FrontendDropListButton : ISelectableItem
{
	[SerializeField]
	private string m_id = string.Empty;
	[SerializeField]
	private Vector2 m_pos;
	[SerializeField]
	private Vector2 m_wh;
	[SerializeField]
	private HUDFont m_font;

	private GUIContent m_name = new GUIContent();
	/// <summary>
	/// Starting slot index set by the owning list; it stays with the button when the list reorders.
	/// </summary>
	private int m_number;
	private Rect m_rect = default(Rect);

	private bool m_visible = true;
	private bool m_touchDown;
	/// <summary>
	/// Pending press, set by input or by activation and cleared when Draw reports it.
	/// </summary>
	private bool m_pressed;
	private GUIStyle m_style = new GUIStyle();
	private SelectionState m_selectionState;
	private float m_timeInCurSelectionState;
	private Color m_curColor;
	/// <summary>
	/// Touch that began inside the rect; -1 when no touch is being tracked.
	/// </summary>
	private int m_fingerId = -1;
	[SerializeField]
	private Vector2 m_touchPos;

	private Matrix4x4 m_pushMatrix = Matrix4x4.identity;

	/// <summary>
	/// Public delegate field rather than an event; it is raised on every SetSelectionState call,
	/// even when the state is unchanged.
	/// </summary>
	public Action<FrontendDropListButton, SelectionState> EventSelectionStateChanged;

	public event Action<ISelectableItem> EventAvailableForSelectChanged;

	[Conditional("DEBUG_DROP_LIST_BUTTON")]
	private void Log(string msg)
	{
	}

	public string GetName()
	{
		return this.m_name.text;
	}

	public int GetNumber()
	{
		return this.m_number;
	}

	public Vector2 GetPos()
	{
		return this.m_pos;
	}

	public Vector3 GetPosition()
	{
		return this.m_rect.center;
	}

	public Rect GetRect()
	{
		return this.m_rect;
	}

	public SelectionState GetSelectionState()
	{
		return this.m_selectionState;
	}

	/// <summary>
	/// Activated is how gamepad input presses the button: it sets the same flag that mouse and
	/// touch set, so the next Draw returns true. Idle restores the font color and reapplies the
	/// font to the style.
	/// </summary>
	public void SetSelectionState(SelectionState state)
	{
		this.m_selectionState = state;
		this.m_timeInCurSelectionState = 0f;
		switch (this.m_selectionState)
		{
		case SelectionState.Idle:
			this.m_curColor = this.m_font.GetColor();
			this.m_style.normal.textColor = this.m_curColor;
			this.m_font.SetFont(this.m_rect, this.m_name, ref this.m_style, -1f, -1, -1);
			break;
		case SelectionState.Selected:
			break;
		case SelectionState.Activated:
			this.m_pressed = true;
			break;
		}
		ActionExt.SafeInvoke<FrontendDropListButton, SelectionState>(this.EventSelectionStateChanged, this, this.m_selectionState);
	}

	public bool IsAvailableForSelect()
	{
		return this.m_visible;
	}

	public Vector2 GetWH()
	{
		return this.m_wh;
	}

	/// <summary>
	/// Top edge in screen fractions, as last set by SetRect; the list compares it with its opened
	/// height.
	/// </summary>
	public float GetHeight()
	{
		return this.m_pos.y;
	}

	/// <summary>
	/// relativePos is in screen fractions; a width of 0.25 on a 1920-pixel screen gives a rect 480
	/// pixels wide.
	/// </summary>
	public void Init(Atlas atlas, Rect relativePos)
	{
		this.m_rect.Set(relativePos.x * Screen.width, relativePos.y * Screen.height, relativePos.width * Screen.width, relativePos.height * Screen.height);
		this.m_font.Init();
		this.m_style.alignment = TextAnchor.MiddleCenter;
		this.m_style.normal.textColor = this.m_font.GetColor();
		this.m_name.text = this.m_id.Translate();
		this.m_font.SetFont(this.m_rect, this.m_name, ref this.m_style, -1f, -1, -1);
		this.m_curColor = this.m_font.GetColor();
	}

	public void Tick()
	{
		if (!this.m_visible)
		{
			return;
		}
		this.m_timeInCurSelectionState += Time.deltaTime;
		// Gamepad needs no handling here, because its presses arrive through
		// SetSelectionState(Activated).
		switch (SingletonGameObject<CursorController>.Instance.LastInputType)
		{
		case CursorController.InputType.Gamepad:
			break;
		case CursorController.InputType.MouseKeyboard:
			this.UpdateKeyboard();
			break;
		case CursorController.InputType.Touch:
			this.UpdateTouch();
			break;
		default:
			Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType, null);
			break;
		}
	}

	/// <summary>
	/// A click counts only if both the press and the release happen inside the rect. The mouse y is
	/// flipped because input coordinates start at the bottom of the screen, while GUI rects start
	/// at the top.
	/// </summary>
	private void UpdateKeyboard()
	{
		if (Input.GetMouseButtonDown(0))
		{
			this.m_touchPos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			this.m_touchDown = false;
			if (this.m_rect.Contains(this.m_touchPos))
			{
				this.m_touchDown = true;
			}
		}
		else if (this.m_touchDown && Input.GetMouseButtonUp(0))
		{
			this.m_touchPos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (this.m_rect.Contains(this.m_touchPos))
			{
				this.m_pressed = true;
			}
		}
	}

	/// <summary>
	/// Only the finger that began inside the rect can finish the press, and it must lift inside the
	/// rect. A cancelled touch is treated like a lift.
	/// </summary>
	private void UpdateTouch()
	{
		Touch[] touches = Input.touches;
		for (int i = 0; i < touches.Length; i++)
		{
			Touch touch = touches[i];
			this.m_touchPos.Set(touch.position.x, Screen.height - touch.position.y);
			if (touch.phase == TouchPhase.Began)
			{
				this.m_touchDown = false;
				if (this.m_rect.Contains(this.m_touchPos))
				{
					this.m_fingerId = touch.fingerId;
					this.m_touchDown = true;
				}
			}
			else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
			{
				if (this.m_fingerId == touch.fingerId)
				{
					this.m_fingerId = -1;
					if (this.m_rect.Contains(this.m_touchPos))
					{
						this.m_pressed = true;
					}
				}
			}
		}
	}

	public bool Draw()
	{
		if (!this.m_visible)
		{
			return false;
		}
		if (this.m_selectionState == SelectionState.Selected)
		{
			float selectionBlinkingFrequency = SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionBlinkingFrequency();
			// t runs from 0 to 1 and back; with a frequency of 0.5 and 0.7 seconds in the state,
			// PingPong gives 0.3 and t is 0.6.
			float t = Mathf.PingPong(this.m_timeInCurSelectionState, selectionBlinkingFrequency) / selectionBlinkingFrequency;
			this.m_curColor = Color.Lerp(SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionColorFrom(), SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionColorTo(), t);
			this.m_style.normal.textColor = this.m_curColor;
			// The GUI matrix is saved before scaling around the rect's center and restored right
			// after the label, so other controls are unaffected.
			this.m_pushMatrix = GUI.matrix;
			GUIUtility.ScaleAroundPivot(Vector2.one * SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionScale(), this.GetPosition());
		}
		GUI.Label(this.m_rect, this.m_name, this.m_style);
		if (this.m_selectionState == SelectionState.Selected)
		{
			GUI.matrix = this.m_pushMatrix;
		}
		// The press is reported once and then cleared; a hidden button returns earlier and keeps
		// any pending press.
		if (this.m_pressed)
		{
			this.m_pressed = false;
			return true;
		}
		return false;
	}

	public void SetRect(float posX, float posY, float width, float height)
	{
		this.m_pos.x = posX;
		this.m_pos.y = posY;
		this.m_wh.x = width;
		this.m_wh.y = height;
		this.m_rect.Set(this.m_pos.x * Screen.width, this.m_pos.y * Screen.height, this.m_wh.x * Screen.width, this.m_wh.y * Screen.height);
	}

	public void SetNumber(int number)
	{
		this.m_number = number;
	}

	public void SetText(string text)
	{
		this.m_name.text = text;
		this.m_font.SetFont(this.m_rect, this.m_name, ref this.m_style, -1f, -1, -1);
	}

	/// <summary>
	/// Listeners hear only real changes, since visibility also serves as availability for
	/// selection.
	/// </summary>
	public void SetVisible(bool visible)
	{
		if (this.m_visible == visible)
		{
			return;
		}
		this.m_visible = visible;
		ActionExt.SafeInvoke<ISelectableItem>(this.EventAvailableForSelectChanged, this);
	}

}
