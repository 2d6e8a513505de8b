/*
 * Shows a grid of texture tiles as a carousel: each group is one row that scrolls along the main
 * axis, and the rows scroll along the other axis. When m_horizontal is false the two axes swap.
 * Tick reads mouse drags, clicks and right-stick repeats, and turns them into target pixel offsets
 * (m_nextSlidePos*). It eases the current offsets toward those targets, clamps them, and works out
 * the centred tile and the current group. Draw then renders the current row's neighbouring tiles
 * with fading, and draws the centred tile last, scaled up around its centre. Init must run before
 * Tick or Draw, because both index m_items[m_curItem].
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class FrontendMultiScrollList : IInputableGamepadItem
{
	/// <summary>
	/// One tile. m_key sets its sorted position within a group and is how DeleteItemFromGroup finds
	/// it.
	/// </summary>
	public struct ScrollListElement
	{
		public int m_key;

		public Texture2D m_texture;

		public ScrollListElement(Texture2D image, int key)
		{
			m_texture = image;
			m_key = key;
		}
	}

	/// <summary>
	/// One group's row. It is a struct, so any change must copy the value out of m_items, edit it
	/// and write it back; editing m_items[group] in place does not compile.
	/// </summary>
	private struct ScrollListLine
	{
		public List<ScrollListElement> m_items;

		/// <summary>
		/// Index of the tile to the left of the centred one, so the centred tile is m_curSubItem +
		/// 1. A value of -1 centres the first tile. Anything below -1 marks a group whose last item
		/// was deleted, which makes Draw show the "no items" label.
		/// </summary>
		public int m_curSubItem;

		/// <summary>
		/// Row offset in pixels; when snapped it equals m_curSubItem * tile size. Tick copies it
		/// back into m_curSlidePosHor when this group becomes current, so each row keeps its own
		/// scroll position.
		/// </summary>
		public float m_curSlidePos;

		public ScrollListLine(List<ScrollListElement> items, float elementSize)
		{
			m_items = items;
			m_curSubItem = -1;
			// Starting at -1 and -tileSize centres element 0, because the left third of the view
			// is empty.
			m_curSlidePos = 0f - elementSize;
		}

		/// <summary>
		/// A negative index draws the label instead of a texture; Draw passes -1 for an emptied
		/// group. Elements with a null texture leave their slot blank.
		/// </summary>
		public void Draw(Rect rect, int i, HUDLabel noItemsLabel)
		{
			if (i < 0)
			{
				noItemsLabel.Draw();
			}
			else if (m_items[i].m_texture != null)
			{
				GUI.DrawTexture(rect, m_items[i].m_texture);
			}
		}
	}

	/// <summary>
	/// Rows indexed by group. Init appends to this list without clearing it.
	/// </summary>
	[SerializeField]
	private List<ScrollListLine> m_items = new List<ScrollListLine>();

	/// <summary>
	/// Normalized screen rect (fractions of Screen.width/height) for the visible row; its main-axis
	/// length is split into three tiles.
	/// </summary>
	[SerializeField]
	private Rect m_position;

	/// <summary>
	/// Normalized area where a mouse press starts a drag; Init converts it to pixels in
	/// m_touchRect.
	/// </summary>
	[SerializeField]
	private Rect m_touchPosition;

	/// <summary>
	/// Extra scale added to the centred tile at full snap; for example, 0.4 gives a scale of 1.4.
	/// </summary>
	[SerializeField]
	private float m_curItemSize;

	/// <summary>
	/// Distance as a fraction of the screen, along the row, over which the centred tile grows and
	/// fades in while it nears its snap point.
	/// </summary>
	[SerializeField]
	private float m_scaleDistanceHor;

	[SerializeField]
	private float m_scaleDistanceVert;

	[SerializeField]
	private float m_distanceBetweenSlides;

	[SerializeField]
	private bool m_horizontal = true;

	[SerializeField]
	private float m_minOpacity = 0.2f;

	/// <summary>
	/// Multiplier on the last frame's drag added at release, so a fast flick carries over extra
	/// tiles before snapping.
	/// </summary>
	[SerializeField]
	private float m_slideSpeedHorizontal;

	/// <summary>
	/// SmoothDamp time used when easing toward the target offset.
	/// </summary>
	[SerializeField]
	private float m_smoothHorizontal;

	[SerializeField]
	private float m_slideSpeedVertical;

	[SerializeField]
	private float m_smoothVertical;

	/// <summary>
	/// Gap between rows, normalized; added to the row size to give the pixel step between groups.
	/// </summary>
	[SerializeField]
	private float m_verticalDistance;

	private Rect m_frame = default(Rect);

	private Rect m_rect = default(Rect);

	private Rect m_touchRect = default(Rect);

	private Vector2 m_pos;

	private Vector2 m_scale;

	private Vector2 m_pivotPoint;

	private Vector2 m_prevMousePos;

	private Vector2 m_prevMousePosForSliding;

	private float m_velocityHor;

	private float m_velocityVert;

	private float m_nextSlidePosHor;

	private float m_nextSlidePosVert;

	private float m_curSlidePosHor;

	private float m_prevSlidePosHor;

	private float m_curSlidePosVert;

	private float m_prevSlidePosVert;

	/// <summary>
	/// Index of the current group, not of an item.
	/// </summary>
	private int m_curItem;

	private bool m_isSlidingHor;

	private bool m_isSlidingVert;

	private bool m_isMouseButtonPressed;

	private bool m_enabled = true;

	[SerializeField]
	private HUDLabel m_noItemsLabel = new HUDLabel();

	[SerializeField]
	private float m_startJoystickSlideTimeOut = 0.4f;

	[SerializeField]
	private float m_lastJoystickSlideTimeOut = 0.2f;

	[SerializeField]
	private float m_timeForMoreSpeedJoystickSlide = 3f;

	private float m_curSlideTime;

	private float m_curSlideTimeOut;

	private float m_curJoystickSlideTime = -1f;

	/// <summary>
	/// Last right-stick direction; non-zero means the stick is held and UpdateJoystickPosition
	/// repeats moves.
	/// </summary>
	private SM_Core.Vector2i m_curJoystickDirection = SM_Core.Vector2i.Zero;

	public void StartReaction(JoystickInputController controller)
	{
		controller.EventJoystickMoved += OnJoystickMoved;
		controller.EventKeyboardJoystickAvailableChanged += OnKeyboardJoystickAvailableChanged;
	}

	public void StopReaction(JoystickInputController controller)
	{
		controller.EventKeyboardJoystickAvailableChanged -= OnKeyboardJoystickAvailableChanged;
		controller.EventJoystickMoved -= OnJoystickMoved;
		// Clearing the direction and timer stops held-stick repeats from continuing after
		// unsubscribing.
		m_curJoystickDirection = SM_Core.Vector2i.Zero;
		m_curJoystickSlideTime = -1f;
	}

	/// <summary>
	/// When the keyboard joystick disappears, a zeroed right-stick event is sent so that a held
	/// direction is released.
	/// </summary>
	private void OnKeyboardJoystickAvailableChanged(bool isAvailable)
	{
		if (!isAvailable)
		{
			OnJoystickMoved("UIRightStickAxisX", "UIRightStickAxisY", new SM_Core.Vector3i(0, 0, 0));
		}
	}

	/// <summary>
	/// Only right-stick events count. Releasing resets the repeat timer. The first non-zero input
	/// moves one step at once and arms the repeat delay. While the timer is running, a change of
	/// direction updates m_curJoystickDirection but does not move immediately.
	/// </summary>
	private void OnJoystickMoved(string xAxisName, string yAxisName, SM_Core.Vector3i direction)
	{
		if (xAxisName == "UIRightStickAxisX" && yAxisName == "UIRightStickAxisY")
		{
			m_curJoystickDirection = new SM_Core.Vector2i(direction.X, direction.Y);
			if (m_curJoystickDirection == SM_Core.Vector2i.Zero)
			{
				m_curJoystickSlideTime = -1f;
				m_curSlideTime = 0f;
			}
			else if (m_curJoystickSlideTime < 0f)
			{
				SetGroupAndItemForJoystickDirection();
				m_curSlideTimeOut = m_startJoystickSlideTimeOut;
				m_curJoystickSlideTime = m_curSlideTimeOut;
				m_curSlideTime = 0f;
			}
		}
	}

	public bool IsSliding()
	{
		return m_isSlidingHor || m_isSlidingVert;
	}

	/// <summary>
	/// Always deletes element 0, so each call to DeleteItemFromGroup shifts the selection back
	/// until the group is empty and marked below -1.
	/// </summary>
	public void ClearGroup(int group)
	{
		while (m_items[group].m_items.Count > 0)
		{
			DeleteItemFromGroup(group, m_items[group].m_items[0]);
		}
	}

	public int GetCountItemsCurentGroup()
	{
		return GetCountItemsInGroup(m_curItem);
	}

	public int GetCountItemsInGroup(int group)
	{
		return m_items[group].m_items.Count;
	}

	/// <summary>
	/// Returns the key of the centred tile, or -1 for an empty group. For an emptied group Count is
	/// 0, so the out-of-range index below is never reached.
	/// </summary>
	public int GetCurItem()
	{
		if (m_items[m_curItem].m_items.Count == 0)
		{
			return -1;
		}
		return m_items[m_curItem].m_items[m_items[m_curItem].m_curSubItem + 1].m_key;
	}

	/// <summary>
	/// Returns the left-neighbour index, not the centred one; add 1 to get the centred element.
	/// </summary>
	public int GetCurItemInCurrentGroup()
	{
		return m_items[m_curItem].m_curSubItem;
	}

	public int GetGroupCount()
	{
		return m_items.Count;
	}

	public ScrollListElement GetCurScrollItem()
	{
		return m_items[m_curItem].m_items[m_items[m_curItem].m_curSubItem + 1];
	}

	public ScrollListElement GetItemInGroup(int group, int item)
	{
		return m_items[group].m_items[item];
	}

	public List<ScrollListElement> GetItemsInGroup(int group)
	{
		return m_items[group].m_items;
	}

	public int GetCurGroup()
	{
		return m_curItem;
	}

	public void SetEnabled(bool enabled)
	{
		m_enabled = enabled;
	}

	/// <summary>
	/// A group marked empty (m_curSubItem below -1) goes back to -1 and takes the item as its only
	/// element. Otherwise the item is inserted after every element whose key is less than or equal
	/// to its own, which keeps keys ascending with equal keys in arrival order. For example, key 5
	/// into keys [2,5,7] lands at index 2. m_curSubItem is not changed here.
	/// </summary>
	public void AddItemInGroup(int group, ScrollListElement item)
	{
		if (m_items[group].m_curSubItem < -1)
		{
			ScrollListLine value = m_items[group];
			value.m_curSubItem++;
			m_items[group] = value;
			m_items[group].m_items.Add(item);
		}
		else
		{
			int insertIndex = 0;
			if (m_items[group].m_items.Count > 0)
			{
				while (insertIndex < m_items[group].m_items.Count && item.m_key >= m_items[group].m_items[insertIndex].m_key)
				{
					insertIndex++;
				}
			}
			m_items[group].m_items.Insert(insertIndex, item);
		}
	}

	/// <summary>
	/// Removes the first element with a matching key. If that element is centred, the selection
	/// steps one to the left and the slide offset snaps to match. That update reaches
	/// m_curSlidePosHor or m_curSlidePosVert (by m_horizontal) only when the group is current.
	/// </summary>
	public bool DeleteItemFromGroup(int group, ScrollListElement item)
	{
		int itemIndex = m_items[group].m_items.FindIndex((ScrollListElement c) => c.m_key == item.m_key);
		if (itemIndex >= 0)
		{
			if (itemIndex == m_items[group].m_curSubItem + 1)
			{
				ScrollListLine value = m_items[group];
				value.m_curSubItem--;
				// The selection may not drop below -1 while other elements remain. Removing a lone
				// element leaves -2, which marks the group as empty.
				if (value.m_items.Count > 1 && value.m_curSubItem < -1)
				{
					value.m_curSubItem++;
				}
				float tileSize = m_position.width / 3f * Screen.width;
				if (!m_horizontal)
				{
					tileSize = m_position.height / 3f * Screen.height;
				}
				value.m_curSlidePos = value.m_curSubItem * tileSize;
				if (m_curItem == group)
				{
					if (m_horizontal)
					{
						m_curSlidePosHor = value.m_curSlidePos;
					}
					else
					{
						m_curSlidePosVert = value.m_curSlidePos;
					}
				}
				m_items[group] = value;
			}
			m_items[group].m_items.RemoveAt(itemIndex);
			return true;
		}
		// A key that is not found is reported through Assert.Throw, and the method returns false.
		Assert.Throw("attempt delete item in inventory, but miss.");
		return false;
	}

	/// <summary>
	/// The argument is the index of the centred tile, so the target is (arg - 1) * tile. For
	/// example, with 200 px tiles and arg 3 the target is 400, centring element 3. Tick clamps the
	/// result to the row's range.
	/// </summary>
	public void SetItemInCurentGroup(int itemCurentGroup)
	{
		float value;
		if (m_horizontal)
		{
			value = m_position.width / 3f * Screen.width;
		}
		else
		{
			value = m_position.height / 3f * Screen.height;
		}
		m_nextSlidePosHor = value * (itemCurentGroup - 1);
	}

	/// <summary>
	/// Takes a left-neighbour index, unlike SetItemInCurentGroup. It sets only the row's stored
	/// offset; m_curSlidePosHor picks that offset up when Tick switches to this group.
	/// </summary>
	public void SetItemInGroup(int itemCurentGroup, int group)
	{
		ScrollListLine value = m_items[group];
		value.m_curSubItem = itemCurentGroup;
		float tileSize = m_position.width / 3f * Screen.width;
		if (!m_horizontal)
		{
			tileSize = m_position.height / 3f * Screen.height;
		}
		value.m_curSlidePos = value.m_curSubItem * tileSize;
		m_items[group] = value;
	}

	/// <summary>
	/// Sets only the target, so Tick eases toward the group; SetForceCurGroup below jumps there at
	/// once.
	/// </summary>
	public void SetCurGroup(int group)
	{
		float rowStep = (m_position.height + m_verticalDistance) * Screen.height;
		if (!m_horizontal)
		{
			rowStep = (m_position.width + m_verticalDistance) * Screen.width;
		}
		m_nextSlidePosVert = group * rowStep;
	}

	/// <summary>
	/// Setting current, previous and target to the same offset stops a drag or SmoothDamp from
	/// pulling the view back to the old group.
	/// </summary>
	public void SetForceCurGroup(int group)
	{
		float rowStep = 0f;
		if (!m_horizontal)
		{
			rowStep = (m_position.width + m_verticalDistance) * Screen.width;
		}
		else
		{
			rowStep = (m_position.height + m_verticalDistance) * Screen.height;
		}
		m_nextSlidePosVert = group * rowStep;
		m_curSlidePosVert = m_nextSlidePosVert;
		m_prevSlidePosVert = m_nextSlidePosVert;
		m_curItem = group;
	}

	/// <summary>
	/// Pixel sizes come from the current Screen dimensions, so the touch rect is fixed here for
	/// that resolution.
	/// </summary>
	public void Init(List<List<ScrollListElement>> items)
	{
		m_curItem = 0;
		float value;
		if (m_horizontal)
		{
			value = m_position.width / 3f * Screen.width;
		}
		else
		{
			value = m_position.height / 3f * Screen.height;
		}
		for (int i = 0; i < items.Count; i++)
		{
			ScrollListLine item = new ScrollListLine(items[i], value);
			m_items.Add(item);
		}
		m_nextSlidePosHor = 0f - value;
		m_curSlidePosHor = 0f - value;
		m_nextSlidePosVert = 0f;
		m_curSlidePosVert = 0f;
		m_noItemsLabel.Init();
		m_noItemsLabel.SetAlpha(1f);
		m_touchRect.Set(m_touchPosition.x * Screen.width, m_touchPosition.y * Screen.height, m_touchPosition.width * Screen.width, m_touchPosition.height * Screen.height);
	}

	/// <summary>
	/// The order matters: input updates the targets, then the offsets ease or follow the drag, then
	/// the snapped indices are derived from the new offsets. Nothing happens while disabled.
	/// </summary>
	public void Tick(float delta)
	{
		if (!m_enabled)
		{
			return;
		}
		UpdateMousePosition();
		UpdateJoystickPosition(delta);
		float tileSize = m_position.width / 3f * Screen.width;
		float rowStep = (m_position.height + m_verticalDistance) * Screen.height;
		if (!m_horizontal)
		{
			tileSize = m_position.height / 3f * Screen.height;
			rowStep = (m_position.width + m_verticalDistance) * Screen.width;
		}
		if (m_isMouseButtonPressed)
		{
			float dragHor = 0f;
			float dragVert = 0f;
			float lastFrameDragHor = 0f;
			if (m_horizontal)
			{
				// dragHor and dragVert are measured from the press point, in GUI coordinates with
				// y flipped. lastFrameDragHor is measured from the previous frame's pointer and
				// serves as the flick speed.
				dragHor = m_prevMousePos.x - Input.mousePosition.x;
				lastFrameDragHor = m_prevMousePosForSliding.x - Input.mousePosition.x;
				dragVert = m_prevMousePos.y - Screen.height + Input.mousePosition.y;
			}
			else
			{
				dragHor = m_prevMousePos.y - Screen.height + Input.mousePosition.y;
				lastFrameDragHor = m_prevMousePosForSliding.y - Screen.height + Input.mousePosition.y;
				dragVert = m_prevMousePos.x - Input.mousePosition.x;
			}
			// The axis is locked on the first frame the drag moves more along one axis than the
			// other. Equal movement on both axes picks neither and waits.
			if (!m_isSlidingVert && !m_isSlidingHor)
			{
				if (Mathf.Abs(dragHor) > Mathf.Abs(dragVert))
				{
					m_isSlidingHor = true;
				}
				if (Mathf.Abs(dragHor) < Mathf.Abs(dragVert))
				{
					m_isSlidingVert = true;
				}
			}
			if (m_isSlidingHor)
			{
				m_curSlidePosHor = m_prevSlidePosHor + dragHor;
				m_nextSlidePosHor = m_curSlidePosHor;
			}
			else if (m_isSlidingVert)
			{
				m_curSlidePosVert = m_prevSlidePosVert + dragVert;
				m_nextSlidePosVert = m_curSlidePosVert;
			}
			if (Input.GetMouseButtonUp(0))
			{
				if (m_isSlidingHor)
				{
					// Flick: the last-frame delta times the speed factor is added, then rounded to
					// the nearest tile. For example, with a 200 px tile, offset 230 and delta 30 *
					// 2 give 290, which rounds to 1 and snaps the target to 200.
					float flickPosHor = m_curSlidePosHor + lastFrameDragHor * m_slideSpeedHorizontal;
					int targetSubItem = Mathf.RoundToInt(flickPosHor / tileSize);
					m_nextSlidePosHor = targetSubItem * tileSize;
				}
				else if (m_isSlidingVert)
				{
					float flickPosVert = m_curSlidePosVert + dragVert * m_slideSpeedVertical;
					int targetGroup = Mathf.RoundToInt(flickPosVert / rowStep);
					m_nextSlidePosVert = targetGroup * rowStep;
				}
				m_isMouseButtonPressed = false;
				// A release with no locked axis counts as a tap. A tap on the first third steps
				// back one tile, a tap on the last third steps forward one tile, and the middle
				// third does nothing.
				if (!m_isSlidingHor && !m_isSlidingVert)
				{
					m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
					if (m_horizontal)
					{
						m_frame.Set(m_position.x * Screen.width, m_position.y * Screen.height, m_position.width / 3f * Screen.width, m_position.height * Screen.height);
						if (m_frame.Contains(m_pos))
						{
							m_nextSlidePosHor = (m_items[m_curItem].m_curSubItem - 1) * tileSize;
						}
						m_frame.x += tileSize * 2f;
						if (m_frame.Contains(m_pos))
						{
							m_nextSlidePosHor = (m_items[m_curItem].m_curSubItem + 1) * tileSize;
						}
					}
					else
					{
						m_frame.Set(m_position.x * Screen.width, m_position.y * Screen.height, m_position.width * Screen.width, m_position.height / 3f * Screen.height);
						if (m_frame.Contains(m_pos))
						{
							m_nextSlidePosHor = (m_items[m_curItem].m_curSubItem - 1) * tileSize;
						}
						m_frame.y += tileSize * 2f;
						if (m_frame.Contains(m_pos))
						{
							m_nextSlidePosHor = (m_items[m_curItem].m_curSubItem + 1) * tileSize;
						}
					}
				}
			}
		}
		else
		{
			m_curSlidePosHor = Mathf.SmoothDamp(m_curSlidePosHor, m_nextSlidePosHor, ref m_velocityHor, m_smoothHorizontal, float.PositiveInfinity, delta);
			// The row offset is clamped to -tile (first element centred) and to (Count - 2) * tile
			// (last element centred). For example, with 5 elements and 200 px tiles the maximum is
			// 600.
			if (m_curSlidePosHor < 0f - tileSize)
			{
				m_curSlidePosHor = 0f - tileSize;
				m_nextSlidePosHor = m_curSlidePosHor;
			}
			else if (m_curSlidePosHor >= (m_items[m_curItem].m_items.Count - 2) * tileSize)
			{
				m_curSlidePosHor = (m_items[m_curItem].m_items.Count - 2) * tileSize;
				m_nextSlidePosHor = m_curSlidePosHor;
			}
			m_curSlidePosVert = Mathf.SmoothDamp(m_curSlidePosVert, m_nextSlidePosVert, ref m_velocityVert, m_smoothVertical, float.PositiveInfinity, delta);
			// The vertical offset is kept just above zero rather than at zero, with the last
			// group's offset as its upper bound.
			if (m_curSlidePosVert <= 0f)
			{
				m_curSlidePosVert = 1E-05f;
				m_nextSlidePosVert = 1E-05f;
			}
			else if (m_curSlidePosVert >= (m_items.Count - 1) * rowStep)
			{
				m_curSlidePosVert = (m_items.Count - 1) * rowStep;
				m_nextSlidePosVert = m_curSlidePosVert;
			}
			// The sliding flags are cleared only when both axes are within 0.01 px of their
			// targets, which lets a new drag pick an axis again.
			if (Helper.IsNear(Mathf.Abs(m_nextSlidePosVert - m_curSlidePosVert), 0f, 0.01f) && Helper.IsNear(Mathf.Abs(m_nextSlidePosHor - m_curSlidePosHor), 0f, 0.01f))
			{
				m_isSlidingHor = false;
				m_isSlidingVert = false;
			}
		}
		// The centred index is derived from the eased offset, so m_curSubItem changes partway
		// through an animation rather than only at its end.
		int snappedIndex = Mathf.RoundToInt(m_curSlidePosHor / tileSize);
		if (snappedIndex < -1)
		{
			snappedIndex = -1;
		}
		if (snappedIndex > m_items[m_curItem].m_items.Count - 2)
		{
			snappedIndex = m_items[m_curItem].m_items.Count - 2;
		}
		ScrollListLine value = m_items[m_curItem];
		value.m_curSlidePos = m_curSlidePosHor;
		value.m_curSubItem = snappedIndex;
		m_items[m_curItem] = value;
		snappedIndex = Mathf.RoundToInt(m_curSlidePosVert / rowStep);
		if (snappedIndex < 0)
		{
			snappedIndex = 0;
		}
		if (snappedIndex > m_items.Count - 1)
		{
			snappedIndex = m_items.Count - 1;
		}
		// Switching groups restores the new row's own stored offset, so each row resumes where it
		// was left.
		if (snappedIndex != m_curItem)
		{
			m_curItem = snappedIndex;
			m_curSlidePosHor = m_items[snappedIndex].m_curSlidePos;
			m_nextSlidePosHor = m_curSlidePosHor;
		}
		// Stored every frame so the next frame's release can measure the flick from this frame's
		// pointer position.
		m_prevMousePosForSliding.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
	}

	public void Draw()
	{
		float tileSize = m_position.width / 3f * Screen.width;
		float rowStep = (m_position.height + m_verticalDistance) * Screen.height;
		if (!m_horizontal)
		{
			tileSize = m_position.height / 3f * Screen.height;
			rowStep = (m_position.width + m_verticalDistance) * Screen.width;
		}
		if (m_horizontal)
		{
			// The clipping frame extends 0.2 screen fractions past the row on every side and is
			// inset by the slide gap along the row, so that scaled or shifted tiles are not
			// clipped.
			m_frame.Set((m_position.x + m_distanceBetweenSlides - 0.2f) * Screen.width, (m_position.y - 0.2f) * Screen.height, (m_position.width - m_distanceBetweenSlides * 2f + 0.4f) * Screen.width, (m_position.height + 0.4f) * Screen.height);
		}
		else
		{
			m_frame.Set((m_position.x - 0.2f) * Screen.width, (m_position.y + m_distanceBetweenSlides - 0.2f) * Screen.height, (m_position.width + 0.4f) * Screen.width, (m_position.height - m_distanceBetweenSlides * 2f + 0.4f) * Screen.height);
		}
		GUI.BeginGroup(m_frame);
		Color color = GUI.color;
		float a = color.a;
		if (m_horizontal)
		{
			m_rect.Set(0f - m_items[0].m_curSlidePos - m_distanceBetweenSlides * Screen.width, 0f - m_curSlidePosVert + (m_frame.height - m_position.height * Screen.height) / 2f, tileSize, m_position.height * Screen.height);
		}
		else
		{
			m_rect.Set(0f - m_curSlidePosVert + (m_frame.width - m_position.width * Screen.width) / 2f, 0f - m_items[0].m_curSlidePos - m_distanceBetweenSlides * Screen.height, m_position.width * Screen.width, tileSize);
		}
		for (int i = 0; i < m_items.Count; i++)
		{
			int curSubItem = m_items[i].m_curSubItem;
			// With integer indices this test passes only for i == m_curItem, so only the current
			// row is drawn here. An emptied row (below -1) is skipped.
			if (m_curItem - 1 < i && m_curItem + 1 > i && curSubItem >= -1)
			{
				float rowDistance = Mathf.Abs(m_curSlidePosVert - i * rowStep);
				if (m_horizontal)
				{
					m_rect.x = 0f - m_items[i].m_curSlidePos - m_distanceBetweenSlides * Screen.width;
					m_rect.x += (m_frame.width - m_position.width * m_frame.width) / 2f;
				}
				else
				{
					m_rect.y = 0f - m_items[i].m_curSlidePos - m_distanceBetweenSlides * Screen.width;
					m_rect.y += (m_frame.height - m_position.height * m_frame.height) / 2f;
				}
				for (int j = 0; j < m_items[i].m_items.Count; j++)
				{
					// Draws indices curSubItem - 1 through curSubItem + 3, which covers the
					// visible three tiles plus one on each side. Tiles outside that range still
					// advance m_rect.
					if (curSubItem - 2 < j && curSubItem + 4 > j)
					{
						// Tile j is centred when the offset equals (j - 1) * tile. Tiles more than
						// one tile away fade linearly. For example, a distance of 1.5 tiles halves
						// the alpha.
						float tileDistance = Mathf.Abs(m_curSlidePosHor - (j - 1) * tileSize);
						color.a = m_minOpacity * a;
						if (rowDistance > 0f)
						{
							color.a *= 1f - rowDistance / rowStep;
						}
						if (tileDistance > tileSize)
						{
							color.a *= 1f - (tileDistance - tileSize) / tileSize;
						}
						GUI.color = color;
						// Tiles before the centred one are pushed toward the centre by the gap,
						// and tiles after it are pulled back. The shift is undone after drawing so
						// that the running position stays on the tile grid.
						if (j <= curSubItem)
						{
							if (m_horizontal)
							{
								m_rect.x += m_distanceBetweenSlides * Screen.width;
							}
							else
							{
								m_rect.y += m_distanceBetweenSlides * Screen.height;
							}
						}
						else if (j >= curSubItem + 2)
						{
							if (m_horizontal)
							{
								m_rect.x -= m_distanceBetweenSlides * Screen.width;
							}
							else
							{
								m_rect.y -= m_distanceBetweenSlides * Screen.height;
							}
						}
						// The centred tile of the current row is drawn after EndGroup, scaled and
						// at full opacity.
						if (i != m_curItem || j != curSubItem + 1)
						{
							m_items[i].Draw(m_rect, j, m_noItemsLabel);
						}
						if (j <= curSubItem)
						{
							if (m_horizontal)
							{
								m_rect.x -= m_distanceBetweenSlides * Screen.width;
							}
							else
							{
								m_rect.y -= m_distanceBetweenSlides * Screen.height;
							}
						}
						else if (j >= curSubItem + 2)
						{
							if (m_horizontal)
							{
								m_rect.x += m_distanceBetweenSlides * Screen.width;
							}
							else
							{
								m_rect.y += m_distanceBetweenSlides * Screen.height;
							}
						}
					}
					if (m_horizontal)
					{
						m_rect.x += tileSize;
					}
					else
					{
						m_rect.y += tileSize;
					}
				}
			}
			if (m_horizontal)
			{
				m_rect.y += rowStep;
			}
			else
			{
				m_rect.x += rowStep;
			}
		}
		GUI.EndGroup();
		float scaleRangeHor = m_scaleDistanceHor * Screen.width;
		float scaleRangeVert = m_scaleDistanceVert * Screen.height;
		// How far the row is from its snapped offset. The centred tile's gap shift grows in
		// proportion to that distance over the scale range.
		float offsetFromSnap = m_items[m_curItem].m_curSlidePos - m_items[m_curItem].m_curSubItem * tileSize;
		if (m_horizontal)
		{
			// When snapped, this puts the tile at the middle third: m_position.x * width + tile.
			m_rect.x = m_position.x * Screen.width - m_items[m_curItem].m_curSlidePos + (m_items[m_curItem].m_curSubItem + 1) * tileSize;
			m_rect.x += m_distanceBetweenSlides * Screen.width * offsetFromSnap / scaleRangeHor;
			m_rect.y = m_position.y * Screen.height - m_curSlidePosVert + rowStep * m_curItem;
		}
		else
		{
			scaleRangeHor = m_scaleDistanceHor * Screen.height;
			scaleRangeVert = m_scaleDistanceVert * Screen.width;
			m_rect.y = m_position.y * Screen.height - m_items[m_curItem].m_curSlidePos + (m_items[m_curItem].m_curSubItem + 1) * tileSize;
			m_rect.y += m_distanceBetweenSlides * Screen.height * offsetFromSnap / scaleRangeHor;
			m_rect.x = m_position.x * Screen.width - m_curSlidePosVert + rowStep * m_curItem;
		}
		// An emptied group draws the label over the whole row rect.
		if (m_items[m_curItem].m_curSubItem < -1)
		{
			m_rect.Set(m_position.x * Screen.width, m_position.y * Screen.height, m_position.width * Screen.width, m_position.height * Screen.height);
		}
		float snapDistanceHor = Mathf.Abs(m_curSlidePosHor - m_items[m_curItem].m_curSubItem * tileSize);
		float snapDistanceVert = Mathf.Abs(m_curSlidePosVert - m_curItem * rowStep);
		m_pivotPoint.Set(m_rect.x + m_rect.width / 2f, m_rect.y + m_rect.height / 2f);
		float x = 1f;
		float opacity = 1f;
		Matrix4x4 matrix = GUI.matrix;
		// Within the scale range the tile grows by m_curItemSize * closenessHor * closenessVert.
		// For example, with a 100 px range, 25 px off snap, m_curItemSize 0.4 and the row exactly
		// on its group, the scale is 1 + 0.4 * 0.75 = 1.3. The opacity rises from m_minOpacity to
		// 1 as the same closeness increases.
		if (snapDistanceHor <= scaleRangeHor)
		{
			float closenessHor = 1f - snapDistanceHor / scaleRangeHor;
			float closenessVert = 1f - snapDistanceVert / scaleRangeVert;
			x += m_curItemSize * closenessHor * closenessVert;
			if (snapDistanceVert == 0f)
			{
				opacity = m_minOpacity + (1f - m_minOpacity) * closenessHor;
			}
			else
			{
				opacity = 1f - snapDistanceVert / rowStep;
			}
			m_scale.Set(x, x);
			GUIUtility.ScaleAroundPivot(m_scale, m_pivotPoint);
		}
		else
		{
			// Outside the range the tile keeps fading from m_minOpacity toward zero over one more
			// tile.
			opacity = m_minOpacity * (1f - (snapDistanceHor - scaleRangeHor) / tileSize);
		}
		color.a = opacity * a;
		GUI.color = color;
		if (m_items[m_curItem].m_curSubItem < -1)
		{
			GUI.matrix = matrix;
			color.a = a;
			GUI.color = color;
		}
		// For an emptied group m_curSubItem + 1 is -1 and Count is 0, so the test passes and Draw
		// receives -1, which draws the label.
		if (m_items[m_curItem].m_curSubItem + 1 < m_items[m_curItem].m_items.Count)
		{
			ScrollListLine scrollListLine = m_items[m_curItem];
			scrollListLine.Draw(m_rect, m_items[m_curItem].m_curSubItem + 1, m_noItemsLabel);
		}
		if (snapDistanceHor < scaleRangeHor)
		{
			GUI.matrix = matrix;
		}
		color.a = a;
		GUI.color = color;
	}

	private void UpdateMousePosition()
	{
		if (Input.GetMouseButtonDown(0))
		{
			m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (m_touchRect.Contains(m_pos))
			{
				m_prevMousePos = m_pos;
				m_prevSlidePosHor = m_curSlidePosHor;
				m_prevSlidePosVert = m_curSlidePosVert;
				m_isMouseButtonPressed = true;
			}
		}
	}

	/// <summary>
	/// While the stick is held, a step fires each time the countdown expires. After
	/// m_timeForMoreSpeedJoystickSlide seconds the interval drifts toward
	/// m_lastJoystickSlideTimeOut by a factor of delta per frame. With defaults, steps come every
	/// 0.4 s for the first 3 s, then gradually closer to every 0.2 s.
	/// </summary>
	private void UpdateJoystickPosition(float delta)
	{
		if (!(m_curJoystickDirection == SM_Core.Vector2i.Zero))
		{
			m_curSlideTime += delta;
			if (m_curSlideTime >= m_timeForMoreSpeedJoystickSlide)
			{
				m_curSlideTimeOut = Mathf.Lerp(m_curSlideTimeOut, m_lastJoystickSlideTimeOut, delta);
			}
			m_curJoystickSlideTime -= delta;
			if (m_curJoystickSlideTime <= 0f)
			{
				// Adding to the timer rather than resetting it keeps the step rate steady when a
				// frame overshoots the timeout.
				m_curJoystickSlideTime += m_curSlideTimeOut;
				SetGroupAndItemForJoystickDirection();
			}
		}
	}

	private void SetGroupAndItemForJoystickDirection()
	{
		// Horizontal input takes precedence: the centred index moves by X (the + 1 turns the
		// left-neighbour index into the centred index). Otherwise the group moves by Y.
		if (m_curJoystickDirection.X != 0)
		{
			SetItemInCurentGroup(GetCurItemInCurrentGroup() + m_curJoystickDirection.X + 1);
		}
		else
		{
			SetCurGroup(GetCurGroup() + m_curJoystickDirection.Y);
		}
	}

	/// <summary>
	/// Calls to this method are compiled only when EDITOR_TOUCH_CONFIG is defined. It recomputes
	/// the pixel touch rect from the normalized one, as Init does.
	/// </summary>
	[Conditional("EDITOR_TOUCH_CONFIG")]
	private void ConfigTouch()
	{
		m_touchRect.Set(m_touchPosition.x * Screen.width, m_touchPosition.y * Screen.height, m_touchPosition.width * Screen.width, m_touchPosition.height * Screen.height);
	}

	/// <summary>
	/// Like ConfigTouch, this exists only with EDITOR_TOUCH_CONFIG defined; it outlines the touch
	/// area as an empty box.
	/// </summary>
	[Conditional("EDITOR_TOUCH_CONFIG")]
	private void DrawTouchZone()
	{
		GUI.Box(m_touchRect, string.Empty);
	}
}
