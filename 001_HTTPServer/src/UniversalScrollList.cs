/*
 * Scrolls a row or column of rectangles inside a screen frame using mouse or touch drags, flicks
 * and joystick steps. Init builds the item rects, either as equal slices of the frame or from
 * supplied lengths, and sums their total length. Tick runs every frame: it follows a drag that
 * began inside the frame, snaps the target to an item edge on release and eases the current offset
 * toward it with SmoothDamp. It then clamps the offset and rewrites each item's position relative
 * to the frame. Callers read the rects back through GetRect, IsElementInFrame or GetRealRect and
 * steer scrolling through SetCurItem or the joystick slider event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UniversalScrollList : IInputableGamepadItem
{
    #region PRIVATE_FIELDS

    [SerializeField]
    private bool m_horizontal = true;
    /// <summary>
    /// Frame position and size as fractions of the screen; m_frame holds the same area in pixels.
    /// </summary>
    [SerializeField]
    private Rect m_position;
    [SerializeField]
    private float m_slideSpeed;
    [SerializeField]
    private float m_smooth;

    [SerializeField]
    private bool m_isSimple = true;
    /// <summary>
    /// Number of items that fit in the frame; in simple mode each item gets an equal share of the
    /// frame's length.
    /// </summary>
    [SerializeField]
    private int m_itemsCount;

    private int m_configuredItemsCount;

    private Vector2 m_prevMousePos;
    private Vector2 m_prevMousePosForSliding;
    /// <summary>
    /// Offsets in pixels along the scroll axis: the shown offset, the offset when the press began,
    /// and the target that the shown offset eases toward.
    /// </summary>
    private float m_curSlidePos;
    private float m_prevSlidePos;
    /// <summary>
    /// SmoothDamp velocity, carried between ticks.
    /// </summary>
    private float m_velocity;
    private float m_nextSlidePos;

    private List<Rect> m_items = new List<Rect>();

    private Rect m_frame;

    private Vector2 m_pos;

    private bool m_isSliding;

    private bool m_isDown;

    /// <summary>
    /// Sum of all item lengths along the axis, set in Init; the largest allowed offset is this
    /// value minus the frame length.
    /// </summary>
    private float m_summaryRectsLenght;

    [SerializeField]
    private JoystickSliderScroll m_joystickSlider = new JoystickSliderScroll();

    #endregion

    /// <summary>
    /// Returns false when the item's centre lies outside the frame along the scroll axis. Otherwise
    /// it writes the rect into r, shifted from frame-local to screen coordinates.
    /// </summary>
    public bool GetRealRect(int i, ref Rect r)
    {
        Rect rect = m_items[i];

        if (!m_horizontal)
        {
            if (rect.y + rect.height * 0.5f < 0 || rect.y + rect.height * 0.5 > m_frame.height)
            {
                return false;
            }
        }
        else
        {
            if (rect.x + rect.width * 0.5f < 0 || rect.x + rect.width * 0.5 > m_frame.width)
            {
                return false;
            }
        }

        rect.x += m_frame.x;
        rect.y += m_frame.yMin;
        r = rect;

        return true;
    }

    public void Init(int count, int countStringsInOneStr = 1, List<float> lenghts = null)
    {
        m_curSlidePos = m_nextSlidePos = m_prevSlidePos = 0f;

        // The configured count is kept from the first call, so repeated Init calls divide the same
        // value.
        if (m_configuredItemsCount == 0)
        {
            m_configuredItemsCount = m_itemsCount;
        }
        // Integer division. Example: 7 configured items with two strings per line gives 3 items
        // per frame.
        m_itemsCount = m_configuredItemsCount / countStringsInOneStr;

        m_items.Clear();

        if (m_isSimple)
        {
            for (int i = 0; i < count; i++)
            {
                Rect rect = new Rect();
                if (m_horizontal)
                {
                    // Simple mode splits the frame evenly. Example: a height of 0.6 on a
                    // 1000-pixel screen with 3 items gives rows 200 pixels tall.
                    rect.Set(0, 0, m_position.width * Screen.width / m_itemsCount, m_position.height * Screen.height);
                }
                else
                {
                    rect.Set(0, 0, m_position.width * Screen.width, m_position.height / m_itemsCount * Screen.height);
                }
                m_items.Add(rect);
            }
        }
        else
        {
            if (lenghts == null)
            {
                // Without lengths, the list switches to simple mode and reruns Init with equal
                // slices.
                Assert.Throw("If you want to use non-simple scroll list, you must send list of rect's lenghts in Init");
                m_isSimple = true;
                Init(count, countStringsInOneStr);
            }
            else
            {
                // lenghts needs at least count entries, in pixels along the scroll axis.
                for (int i = 0; i < count; i++)
                {
                    Rect rect = new Rect();
                    if (m_horizontal)
                    {
                        rect.Set(0, 0, lenghts[i], m_position.height * Screen.height);
                    }
                    else
                    {
                        rect.Set(0, 0, m_position.width * Screen.width, lenghts[i]);
                    }
                    m_items.Add(rect);
                }
            }
        }

        m_summaryRectsLenght = 0;
        for (int i = 0; i < m_items.Count; ++i)
        {
            m_summaryRectsLenght += m_horizontal ? m_items[i].width : m_items[i].height;
        }

        m_frame.Set(m_position.x * Screen.width, m_position.y * Screen.height, m_position.width * Screen.width, m_position.height * Screen.height);

        // Init always resets the joystick axes to the default right-stick axis for the
        // orientation, so a custom SetAxisName call has to come after Init.
        string defAxisName = "UIRightStickAxisY";
        if (m_horizontal)
        {
            defAxisName = "UIRightStickAxisX";
        }
        SetAxisName(new KeyValuePair<string, int>(defAxisName, -1), new KeyValuePair<string, int>(defAxisName, 1));
    }

    public void SetAxisName(KeyValuePair<string, int> leftNameSign, KeyValuePair<string, int> rightNameSign)
    {
        m_joystickSlider.SetAxisName(leftNameSign, rightNameSign);
    }

    public void StartReaction(JoystickInputController controller)
    {
        m_joystickSlider.StartReaction(controller);
        // The handler is attached after the slider starts and detached before it stops, so
        // joystick moves reach the list only between these two calls.
        m_joystickSlider.EventSlideMove += OnJoystickSlideMove;
    }

    public void StopReaction(JoystickInputController controller)
    {
        m_joystickSlider.EventSlideMove -= OnJoystickSlideMove;
        m_joystickSlider.StopReaction(controller);
    }

    private void OnJoystickSlideMove(int side)
    {
        if (side == 0)
        {
            return;
        }
        // Steps from the item at the target offset rather than the shown one, so repeated presses
        // during an animation keep adding up. Clamping to m_items.Count allows a target of the
        // full length, which Tick then limits to the last scroll position.
        int item = GetTargetItem() + side;
        item = Mathf.Clamp(item, 0, m_items.Count);
        SetCurItem(item);
    }

    public bool IsElementInFrame(int i)
    {
        var rect = GetRect(i);
        if (IsHorisontal())
        {
            // Any partial overlap with the frame counts as inside, unlike GetRealRect, which tests
            // the item's centre.
            if (rect.xMin + rect.width <= 0)
            {
                return false;
            }
            if (rect.xMin > GetFrame().width)
            {
                return false;
            }
        }
        else
        {
            if (rect.yMin + rect.height <= 0)
            {
                return false;
            }
            if (rect.yMin > GetFrame().height)
            {
                return false;
            }
        }

        return true;
    }

    public bool IsHorisontal()
    {
        return m_horizontal;
    }

    public bool IsSliding()
    {
        return m_isSliding;
    }

    public Rect GetFrame()
    {
        return m_frame;
    }

    public Rect GetRect(int i)
    {
        return m_items[i];
    }

    public float GetCurOffset()
    {
        return m_curSlidePos;
    }

    public int GetItemIndex(Vector2 clickPos)
    {
        // clickPos is in GUI coordinates with y measured from the top, the same as m_frame. It is
        // made frame-local because the item rects are kept relative to the frame.
        if (!m_frame.Contains(clickPos)) 
            return -1;
        Vector2 posOnScroll = new Vector2(clickPos.x - m_frame.x, clickPos.y - m_frame.y);
        for (int i = 0; i < m_items.Count; ++i)
        {
            if (m_items[i].Contains(posOnScroll))
                return i;
        }
        return -1;
    }

    public int ItemsCount
    {
        get { return m_itemsCount; }
    }

    public int GetCurItem()
    {
        return GetItemForSlidePos(m_curSlidePos);
    }

    private int GetTargetItem()
    {
        return GetItemForSlidePos(m_nextSlidePos);
    }

    /// <summary>
    /// Scrolls only when needed. An item before the first visible one becomes the first, and an
    /// item past the last visible slot becomes the last. Example: with 3 visible and item 2 first,
    /// item 6 makes item 4 the first.
    /// </summary>
    public void SetItemInVisibleArea(int item, int totalCount)
    {
        int firstIndex = GetTargetItem();
        if (item < firstIndex)
        {
            SetCurItem(item);
        }
        else if (item > firstIndex + ItemsCount - 1)
        {
            SetCurItem(item - ItemsCount + 1);
        }
    }

    /// <summary>
    /// Returns the first item whose end lies past slidePos, or m_items.Count when slidePos is
    /// beyond every item. Example: three 100-pixel items and a slidePos of 150 give 1.
    /// </summary>
    private int GetItemForSlidePos(float slidePos)
    {
        int i;
        float h = 0f;
        for (i = 0; i < m_items.Count; i++)
        {
            h += m_horizontal ? m_items[i].width : m_items[i].height;
            if (h > slidePos)
                break;
        }
        return i;
    }

    public void SetPosition(Rect pos)
    {
        m_position = pos;
        m_frame.Set(m_position.x * Screen.width, m_position.y * Screen.height, m_position.width * Screen.width, m_position.height * Screen.height);
    }

    public void SetCurItem(int i)
    {
        // The target offset is the total length of all items before i, which puts item i at the
        // frame's start.
        m_nextSlidePos = 0;
        for (int j = 0; j < i; ++j)
            m_nextSlidePos += m_horizontal ? m_items[j].width : m_items[j].height;
    }

    public bool IsTheFirst()
    {
        // Counts as first while less than half of the first item has scrolled away; this requires
        // at least one item.
        float eps = m_horizontal ? m_items[0].width * 0.5f : m_items[0].height * 0.5f;
        if (m_curSlidePos < eps)
            return true;
        return false;
    }

    public bool IsTheLast()
    {
        float nextSlidePos = m_summaryRectsLenght;
        nextSlidePos -= m_horizontal ? m_frame.width : m_frame.height;
        if (m_curSlidePos >= nextSlidePos)
            return true;
        return false;
    }

    /// <summary>
    /// Snaps to the nearer edge of the item containing targetSlidePos. Example: with 100-pixel
    /// items, a target of 130 lands in the item ending at 200. Since 200 - 130 = 70 exceeds 50, the
    /// result is 100, while a target of 170 gives 200. A target past all items returns the total
    /// length.
    /// </summary>
    private float GetNextSlidePos(float targetSlidePos)
    {
        float curPos = 0.0f;
        for (int i = 0; i < m_items.Count; ++i)
        {
            curPos += m_horizontal ? m_items[i].width : m_items[i].height;
            if (curPos > targetSlidePos)
            {
                float delta = m_horizontal ? m_items[i].width : m_items[i].height;
                delta *= 0.5f;
                if (curPos - targetSlidePos > delta)
                {
                    curPos -= m_horizontal ? m_items[i].width : m_items[i].height;
                }
                break;
            }
        }
        return curPos;
    }

    public void Tick(float delta)
    {
        UpdateMousePosition();
        m_joystickSlider.TickSlide(delta);

        if (m_isDown)
        {
            float deltaDist = 0;
            float deltaDistAfterStop = 0;
            if (m_horizontal)
            {
                // A positive delta moves content forward: dragging left when horizontal, or up
                // when vertical. m_prevMousePos uses GUI y, and Screen.height minus the mouse y
                // converts the current point to the same space.
                deltaDist = m_prevMousePos.x - Input.mousePosition.x;
                deltaDistAfterStop = m_prevMousePosForSliding.x - Input.mousePosition.x;
            }
            else
            {
                deltaDist = m_prevMousePos.y - Screen.height + Input.mousePosition.y;
                deltaDistAfterStop = m_prevMousePosForSliding.y - Screen.height + Input.mousePosition.y;
            }
            
            // The offset stays unchanged until the pointer actually moves, so a plain tap does not
            // shift the list.
            if (deltaDist != 0)
            {
                m_isSliding = true;
            }
            if (m_isSliding)
            {
                m_curSlidePos = m_prevSlidePos + deltaDist;
                m_nextSlidePos = m_curSlidePos;
            }

            if (Input.GetMouseButtonUp(0))
            {
                // Flick: the movement during the last frame, scaled by m_slideSpeed, pushes the
                // target further before it snaps to an item edge.
                float targetSlidePos = m_curSlidePos + deltaDistAfterStop * m_slideSpeed;
                m_nextSlidePos = GetNextSlidePos(targetSlidePos);

                m_isDown = false;
                m_isSliding = false;
            }
        }
        else
        {
            if (m_nextSlidePos != m_curSlidePos)
            {
                // m_smooth is the approximate time SmoothDamp takes to reach the target.
                m_curSlidePos = Mathf.SmoothDamp(m_curSlidePos, m_nextSlidePos, ref m_velocity, m_smooth, Mathf.Infinity, delta);
            }
        }

        // The upper clamp runs first. When the items are shorter than the frame, that limit is
        // negative, and the next check resets both offsets to 0.
        float nextSlidePos = m_summaryRectsLenght;
        nextSlidePos -= m_horizontal ? m_frame.width : m_frame.height;
        if (m_curSlidePos > nextSlidePos)
        {
            m_curSlidePos = nextSlidePos;
            m_nextSlidePos = m_curSlidePos;
        }
        if (m_curSlidePos < 0)
        {
            m_curSlidePos = 0;
            m_nextSlidePos = 0;
        }
        

        // Lays the items end to end, shifted back by the offset, in the frame-local coordinates
        // that GetRect returns.
        float h = 0;
        for (int i = 0; i < m_items.Count; i++)
        {
            Rect rect = m_items[i];
            if (m_horizontal)
            {
                rect.x = -m_curSlidePos + h;
                h += rect.width;
            }
            else
            {
                rect.y = -m_curSlidePos + h;
                h += rect.height;
            }
            m_items[i] = rect;
        }

        // Stored after the layout, so on the next tick it holds the previous frame's pointer
        // position for the flick speed.
        m_prevMousePosForSliding.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }

    /// <summary>
    /// Places items end to end as if the offset were 0, without reading m_curSlidePos.
    /// </summary>
    public void CalcItemsRects()
    {
        float h = 0;
        for (int i = 0; i < m_items.Count; i++)
        {
            Rect rect = m_items[i];
            if (m_horizontal)
            {
                rect.x = h;
                h += rect.width;
            }
            else
            {
                rect.y = h;
                h += rect.height;
            }
            m_items[i] = rect;
        }
    }

    private void UpdateMousePosition()
    {
        m_pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

        // Only a press inside the frame starts a drag; the release is handled in Tick wherever the
        // pointer is.
        if (!m_frame.Contains(m_pos))
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            m_prevMousePos = m_pos;
            m_prevSlidePos = m_curSlidePos;
            m_isDown = true;
        }
    }

    /// <summary>
    /// Stops following the pointer without snapping. Tick then eases toward m_nextSlidePos, which
    /// after any drag movement equals the current offset.
    /// </summary>
    public void ResetTouch()
    {
        m_isDown = false;
    }
}
