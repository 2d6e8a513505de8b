/*
 * Shows a scrollable help panel over a tinted full-screen backdrop while Active is true, and
 * closes it when any gamepad button is released. Setting Active registers the screen with a
 * joystick processor and raises the appear or hide event. The processor is the FrontendManager's
 * when one exists, otherwise the HudManager's. Each frame, Update ticks the scroll list and the
 * items inside its frame. OnGUI then draws each visible InputHelpItem inside a GUI group clipped
 * to the list frame, using the item's list rect as its offset. The screen offers itself as its
 * only selectable and gamepad item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InputHelpItem
{
	[SerializeField]
	List<HUDTexture> m_textures = new List<HUDTexture>();

	[SerializeField]
	HUDLabel m_description = new HUDLabel();

	protected Rect m_curRect;

	protected Vector2 m_drawOffset;

	protected Vector2 m_curPos;

	/// <summary>
	/// Caches the description's rect only after the label is initialised, then binds every texture
	/// to the given atlas.
	/// </summary>
	public virtual void Init(Atlas atlas)
	{
		m_description.Init();
		m_curRect = m_description.GetRect();
		foreach (HUDTexture texture in m_textures)
		{
			texture.Init(atlas);
		}
	}

	public virtual void Tick(Vector2 offset)
	{
	}

	/// <summary>
	/// Each element's stored position is converted to screen coordinates, shifted by offset only
	/// while it draws, then set back to the converted value without the offset, so the offset does
	/// not build up across frames.
	/// </summary>
	public virtual void Draw(Vector2 offset)
	{
		m_drawOffset = offset;
		Utils.ToScreenPos(m_description.GetPos(), out m_curPos);
		m_description.SetPos(m_curPos.x + offset.x, m_curPos.y + offset.y);
		m_description.Draw();
		m_description.SetPos(m_curPos.x, m_curPos.y);
		foreach (HUDTexture texture in m_textures)
		{
			Utils.ToScreenPos(texture.GetPos(), out m_curPos);
			texture.SetPos(m_curPos.x + offset.x, m_curPos.y + offset.y);
			texture.Draw();
			texture.SetPos(m_curPos.x, m_curPos.y);
		}
	}
}

public class InputHelpScreen : SingletonGameObject<InputHelpScreen>, IPanel, IInputableGamepadItem, ISelectableItem
{
	[SerializeField]
	Atlas m_helpScreenAtlas;

	[SerializeField]
	UniversalScrollList m_scrollList = new UniversalScrollList();

	[SerializeField]
	List<InputHelpItem> m_scrollElements = new List<InputHelpItem>();

	[SerializeField]
	Texture2D m_offsetPixel;

	[SerializeField]
	float m_offsetPixelAlpha = 100f;

	bool m_isActive;

	Rect m_curElementRect;

	Vector2 m_curElementOffset;

	Color m_tmpColor;

	public bool Active
	{
		get
		{
			return m_isActive;
		}
		set
		{
			// Only a real change acts, so setting the same value twice neither registers twice
			// with the processor nor fires the events again.
			if (m_isActive != value)
			{
				m_isActive = value;
				if (m_isActive)
				{
					InitSelectableItems(GetCurrentUIJoystickProcessor());
					this.EventAppearStart.SafeInvoke(this);
				}
				else
				{
					// The hide event fires before the screen deregisters from the processor.
					this.EventHideFinish.SafeInvoke(this);
					DeInitSelectableItems(GetCurrentUIJoystickProcessor());
				}
			}
		}
	}

	public event Action<IPanel> EventAppearStart;

	public event Action<IPanel> EventHideFinish;

	public event Action<ISelectableItem> EventAvailableForSelectChanged;

	protected override void Init()
	{
		base.Init();
		m_helpScreenAtlas.Init();
		// The scroll list gets one slot per element and starts on the first.
		m_scrollList.Init(m_scrollElements.Count, 1, null);
		m_scrollList.SetCurItem(0);
		foreach (InputHelpItem scrollElement in m_scrollElements)
		{
			scrollElement.Init(m_helpScreenAtlas);
		}
	}

	protected override void DeInit()
	{
		base.DeInit();
	}

	private void Update()
	{
		if (!Active)
		{
			return;
		}
		m_scrollList.Tick(Time.deltaTime);
		m_curElementOffset.x = m_scrollList.GetFrame().xMin;
		m_curElementOffset.y = m_scrollList.GetFrame().yMin;
		for (int i = 0; i < m_scrollElements.Count; i++)
		{
			m_curElementRect = m_scrollList.GetRect(i);
			if (m_scrollList.IsElementInFrame(i))
			{
				m_scrollElements[i].Tick(m_curElementOffset);
			}
		}
	}

	private void OnGUI()
	{
		if (Active)
		{
			Color prevColor = GUI.color;
			m_tmpColor = prevColor;
			// The backdrop keeps the current GUI colour but swaps in m_offsetPixelAlpha as its
			// alpha. The colour is restored before the items draw, so they are not tinted.
			m_tmpColor.a = m_offsetPixelAlpha;
			GUI.color = m_tmpColor;
			GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
			GUI.color = prevColor;
			GUI.depth = 0;
			// Inside the group, coordinates start at the frame's top-left corner and anything
			// drawn outside the frame is clipped.
			GUI.BeginGroup(m_scrollList.GetFrame());
			for (int i = 0; i < m_scrollElements.Count; i++)
			{
				m_curElementRect = m_scrollList.GetRect(i);
				if (m_scrollList.IsElementInFrame(i))
				{
					// The element's rect origin within the list becomes its draw offset inside the
					// group.
					m_curElementOffset.x = m_curElementRect.xMin;
					m_curElementOffset.y = m_curElementRect.yMin;
					m_scrollElements[i].Draw(m_curElementOffset);
				}
			}
			GUI.EndGroup();
			GUI.color = prevColor;
		}
	}

	public void StartReaction(JoystickInputController controller)
	{
		// StartReaction and StopReaction must be paired so OnButtonUp stays subscribed once. Any
		// released button hides the screen, whichever button it was.
		controller.EventButtonUp += OnButtonUp;
	}

	public void StopReaction(JoystickInputController controller)
	{
		controller.EventButtonUp -= OnButtonUp;
	}

	private void OnButtonUp(string obj)
	{
		Active = false;
	}

	private UIJoystickProcessor GetCurrentUIJoystickProcessor()
	{
		// Falls back to HudManager's processor only when no FrontendManager exists.
		FrontendManager frontendManager = FrontendManager.TryInstance();
		if ((bool)frontendManager)
		{
			return FrontendManager.Instance().JoystickProcessor;
		}
		return SingletonManual<HudManager>.Instance.JoystickProcessor;
	}

	public void InitSelectableItems(UIJoystickProcessor processor)
	{
		processor.RegisterOwner(this);
	}

	public void DeInitSelectableItems(UIJoystickProcessor processor)
	{
		processor.DeRegisterOwner(this);
	}

	/// <summary>
	/// The screen is its own single gamepad and selectable item and the start item. The start
	/// button maps to nothing, position and rect are zero, and selection state is ignored.
	/// </summary>
	public List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		return new List<IInputableGamepadItem> { this };
	}

	public List<ISelectableItem> GetSelectableItems()
	{
		return new List<ISelectableItem> { this };
	}

	public ISelectableItem GetStartSelectableItem()
	{
		return this;
	}

	public ISelectableItem GetItemForButtonStart()
	{
		return null;
	}

	public Vector3 GetPosition()
	{
		return Vector3.zero;
	}

	public Rect GetRect()
	{
		return new Rect(0f, 0f, 0f, 0f);
	}

	public void SetSelectionState(SelectionState state)
	{
	}

	public bool IsAvailableForSelect()
	{
		return true;
	}
}
