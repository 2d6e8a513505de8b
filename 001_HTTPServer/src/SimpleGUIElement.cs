/*
 * Adds click detection to the screen-relative element. Each Tick, while the element is both
 * visible and active, it rebuilds a pixel hit rect from m_clickArea. It then reads mouse or touch
 * input depending on the last input type CursorController reports. OnClickEvent fires only when a
 * press starts inside the rect and that same press ends inside it; m_isClicked tracks a press in
 * progress.
 */
using System;
using UnityEngine;

[Serializable]
// Базовый класс простых элементов GUI -- Лейблы, кнопки, обнаружение щелчков и VISIBLE элементов.
public abstract class SimpleGUIElement : SMGUIElement
{
    [SerializeField]
    protected Texture2D m_image;
    /// <summary>
    /// Percentages of the element's own field, not of the screen; see CalcCurClickRect.
    /// </summary>
    [SerializeField]
    protected Rect m_clickArea;
    private bool m_isClicked = false;
    /// <summary>
    /// -1 means no press is tracked. Touch stores the first finger's id here, and the mouse path
    /// uses 1 as its marker.
    /// </summary>
    private int m_firstTouchFingerID = -1;

    private Rect m_curClickRect = new Rect();

    public event OnClick OnClickEvent;

    public SimpleGUIElement() { }

    /// <summary>
    /// Copies the image and the click area; event subscribers and press state are not copied.
    /// </summary>
    public SimpleGUIElement(SimpleGUIElement el)
        : base(el)
    {
        m_image = el.m_image;
        m_clickArea.Set(el.m_clickArea.xMin, el.m_clickArea.yMin, el.m_clickArea.width, el.m_clickArea.height);
    }


    /// <summary> SetImage </summary>
    /// <param name="image">Texture2D</param>
    public void SetImage(Texture2D image)
    {
        m_image = image;
    }

    /// <summary> GetImage </summary>
    public Texture2D GetImage()
    {
        return m_image;
    }


    public bool IsClicked()
    {
        return m_isClicked;
    }

    public override void Tick()
    {
        // Hidden or inactive elements skip hit testing entirely, so a tracked press stays
        // unresolved until the element is both visible and active again.
        if (IsVisible() && IsActive())
        {
            base.Tick();
            CalcCurClickRect();

            switch (SingletonGameObject<CursorController>.Instance.LastInputType)
            {
                // Gamepad input is not handled here.
                case CursorController.InputType.Gamepad:
                    break;
                // Обработка кликов в стиле ПК
                case CursorController.InputType.MouseKeyboard:
                    UpdateKeyboard();
                    break;
                case CursorController.InputType.Touch:
                    // Проверка срабатывания событий Touch на экран
                    UpdateTouch();
                    break;
                default:
                    Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType, null);
                    break;
            }
        }
    }

    private void UpdateTouch()
    {
        // Every touch is examined each frame. Only the first finger that presses inside the rect
        // is tracked. Canceled is handled like Ended, so a cancel inside the rect also clicks.
        foreach (var touch in Input.touches)
        {
            Vector2 touchPosition = GetCorrectClickCoord(touch.position);
            switch (touch.phase)
            {
                // Обработка начала касания
                case TouchPhase.Began:
                    if (m_curClickRect.Contains(touchPosition) == true)
                    {
                        // If two fingers are concurrent, pressing will work only on the first of them
                        if (m_firstTouchFingerID == -1)
                        {
                            m_firstTouchFingerID = touch.fingerId;
                        }
                        m_isClicked = true;
                    }
                    break;

                // Обработка конца касания
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    // Вызывает срабатывание, если отпущено первое сохранённое касание
                    if (m_curClickRect.Contains(touchPosition) == true)
                    {
                        if (touch.fingerId == m_firstTouchFingerID)
                        {
                            Click();
                            m_firstTouchFingerID = -1;
                        }
                    }
                    else if (touch.fingerId == m_firstTouchFingerID)
                    {
                        m_firstTouchFingerID = -1;
                    }
                    // Cleared on any ended or cancelled touch, wherever it ends and whichever
                    // finger it was.
                    m_isClicked = false;
                    break;
            }

        }
    }

    private void UpdateKeyboard()
    {
        // Проверяем клики мышью, если курсор попал в наш рект, то симулируем тач
        if (Input.GetMouseButtonDown(0) == true && m_curClickRect.Contains(GetCorrectClickCoord(Input.mousePosition)) == true)
        {
            m_isClicked = true;
            // 1 marks a mouse press that began inside the rect; the release branch acts only when
            // this marker is set.
            m_firstTouchFingerID = 1;
        }
        // Аналогично с отпусканием левой кнопки мыши
        else if (Input.GetMouseButtonUp(0) == true && m_firstTouchFingerID == 1)
        {
            // A release outside the rect gives no click.
            if (m_curClickRect.Contains(GetCorrectClickCoord(Input.mousePosition)) == true)
            {
                Click();
                m_firstTouchFingerID = -1;
            }
            m_isClicked = false;
        }
    }

    /// <summary>
    /// GetClickRect
    /// (percentage of framework relatively clickable) 
    /// </summary>
    public Rect GetClickRect()
    {
        return m_clickArea;
    }

    /// <summary>
    /// SetClickRect
    /// (percentage of framework relatively clickable) 
    /// </summary>
    public void SetClickRect(Rect clickRect)
    {
        m_clickArea = clickRect;
    }

    /// <summary>
    /// Public, so code can fire the click without input; subscribers receive this element.
    /// </summary>
    public void Click()
    {
        if (OnClickEvent != null)
        {
            OnClickEvent(this);
        }
    }


    /// <summary>
    /// Example: a field at (100, 50) sized 200 x 100 with click area (10, 20, 50, 50) gives a hit
    /// rect at (120, 70) sized 100 x 50. It reads m_field directly, so it follows the current
    /// screen size every frame.
    /// </summary>
    private void CalcCurClickRect()
    {
        Rect fullArea = m_field.GetRect();
        m_curClickRect.Set( fullArea.xMin + fullArea.width * m_clickArea.xMin / 100.0f,
                            fullArea.yMin + fullArea.height * m_clickArea.yMin / 100.0f,
                            fullArea.width * m_clickArea.width / 100.0f,
                            fullArea.height* m_clickArea.height / 100.0f);
    }
}
