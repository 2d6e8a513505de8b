/*
 * Base for screen-relative GUI elements. Layout is kept as percentages of the screen in a
 * DynamicScreenRect and mirrored as a pixel Rect in m_concreteFieldPlacement. Init converts
 * percentages to pixels. The concrete setters go the other way: they write pixels and recompute
 * the percentages from the current screen size, so both forms stay in step. Tick and Draw are
 * empty hooks for subclasses, and GetCorrectClickCoord turns input positions into the
 * top-left-origin coordinates the rects use.
 */
using System;
using UnityEngine;

// Базовый взгляд на концепцию "запущенного элемента GUI". Содержит основополагающие поля, такие как имя, видимость, активность и размеры GUI.   
public abstract class SMGUIElement : IGUIElement
{
    /// <summary>
    /// Position and size as percentages of the screen width and height; 0 to 100 keeps the rect on
    /// screen.
    /// </summary>
    [Serializable]
    public class DynamicScreenRect
    {
        [SerializeField]
        private float m_xPercentage;
        [SerializeField]
        private float m_yPercentage; // y coord
        [SerializeField]
        private float m_widthPercentage; // width coord
        [SerializeField]
        private float m_heightPercentage; // height coord

        public DynamicScreenRect() { }

        public DynamicScreenRect(float xPercentage, float yPercentage, float widthPercentage, float heightPercentage)
        {
            this.m_xPercentage = xPercentage;
            this.m_yPercentage = yPercentage;
            this.m_widthPercentage = widthPercentage;
            this.m_heightPercentage = heightPercentage;
        }

        /// <summary>
        /// Converts to pixels using the screen size at call time. For example, x 25 and width 50 on
        /// a 1920-wide screen give x 480 and width 960.
        /// </summary>
        public Rect GetRect()
        {
            int screenWidth = Screen.width;
            int screenHeight = Screen.height;
            Rect concreteRect = new Rect(m_xPercentage / 100.0f * screenWidth,
                                        m_yPercentage / 100.0f * screenHeight,
                                        m_widthPercentage / 100.0f * screenWidth,
                                        m_heightPercentage / 100.0f * screenHeight);
            return concreteRect;
        }

        public float GetXPercentage() { return m_xPercentage; }
        public float GetYPercentage() { return m_yPercentage; }
        public float GetWidthPercentage() { return m_widthPercentage; }
        public float GetHeightPercentage() { return m_heightPercentage; }
        public void SetXPercentage(float percentage) { m_xPercentage = percentage; }
        public void SetYPercentage(float percentage) { m_yPercentage = percentage; }
        public void SetWidthPercentage(float percentage) { m_widthPercentage = percentage; }
        public void SetHeightPercentage(float percentage) { m_heightPercentage = percentage; }

        /// <summary>
        /// Copies the four values, so this object does not share state with rect.
        /// </summary>
        public void Set(DynamicScreenRect rect)
        {
            m_xPercentage = rect.GetXPercentage();
            m_yPercentage = rect.GetYPercentage();
            m_widthPercentage = rect.GetWidthPercentage();
            m_heightPercentage = rect.GetHeightPercentage();
        }
    }

    protected string m_name;
    [SerializeField]
    protected bool m_visible;
    [SerializeField]
    protected bool m_active;
    [SerializeField]
    protected DynamicScreenRect m_field = new DynamicScreenRect();
    /// <summary>
    /// Pixel cache. Only Init, SetPercentageFieldPlacement or the concrete setters recompute it, so
    /// it does not follow later screen-size changes by itself.
    /// </summary>
    protected Rect m_concreteFieldPlacement;


    public SMGUIElement() { }

    /// <summary>
    /// Builds a new DynamicScreenRect rather than sharing el's, so editing the copy's layout does
    /// not move the original.
    /// </summary>
    public SMGUIElement(SMGUIElement el)
    {
        m_name = el.m_name;
        
        m_visible = el.m_visible;
        m_active = el.m_active;

        m_field = new DynamicScreenRect(el.m_field.GetXPercentage(), el.m_field.GetYPercentage(), el.m_field.GetWidthPercentage(), el.m_field.GetHeightPercentage());
        m_concreteFieldPlacement.Set(el.m_concreteFieldPlacement.xMin, el.m_concreteFieldPlacement.yMin, el.m_concreteFieldPlacement.width, el.m_concreteFieldPlacement.height);

    }

    public string GetName() { return m_name; }

    public void SetName(string name) { m_name = name; }

    public DynamicScreenRect GetPercentageFieldPlacement() { return m_field; }

    /// <summary>
    /// Keeps a reference to the given object, not a copy, so later changes through either side
    /// affect both. The pixel rect is refreshed at once.
    /// </summary>
    public void SetPercentageFieldPlacement(DynamicScreenRect field)
    {
        m_field = field;
        m_concreteFieldPlacement = m_field.GetRect();
    }

    
    public bool IsVisible() { return m_visible; }

    public bool IsActive() { return m_active; }

    
    public virtual void SetVisibleState(bool state)
    {
        m_visible = state;
    }

    public virtual void SetActiveState(bool state)
    {
        m_active = state;
    }

    public Rect GetConcreteFieldPlacement()
    {
        return m_concreteFieldPlacement;
    }

    /// <summary>
    /// Inverse of GetRect: 480 px on a 1920-wide screen gives 25 percent.
    /// </summary>
    public void SetConcreteFieldPlacement(Rect field)
    {
        m_concreteFieldPlacement.Set(field.xMin, field.yMin, field.width, field.height);
        m_field.SetXPercentage(field.xMin * 100.0f / Screen.width);
        m_field.SetYPercentage(field.yMin * 100.0f / Screen.height);
        m_field.SetWidthPercentage(field.width * 100.0f / Screen.width);
        m_field.SetHeightPercentage(field.height * 100.0f / Screen.height);
    }

    public void SetNameOfElement(string name)
    {
        m_name = name;
    }

    /// <summary>
    /// Changes only x and y in both forms; width and height keep their previous values.
    /// </summary>
    public void SetConcretePosition(Vector2 position)
    {
        m_concreteFieldPlacement.Set(position.x, position.y, m_concreteFieldPlacement.width, m_concreteFieldPlacement.height);        
        m_field.SetXPercentage(position.x * 100.0f / Screen.width);
        m_field.SetYPercentage(position.y * 100.0f / Screen.height);
    }

    /// <summary>
    /// Changes only width and height in both forms; the position is kept.
    /// </summary>
    public void SetConcreteSize(Vector2 size)
    {
        m_concreteFieldPlacement.Set(m_concreteFieldPlacement.x, m_concreteFieldPlacement.y, size.x, size.y);
        m_field.SetWidthPercentage(size.x * 100.0f / Screen.width);
        m_field.SetHeightPercentage(size.y * 100.0f / Screen.height);
    }

    /// <summary>
    /// instead if Awake. Need for batch object construction
    /// </summary>
    public virtual void Init()
    {
        // Until this runs or a setter is called, GetConcreteFieldPlacement returns an all-zero
        // Rect.
        m_concreteFieldPlacement = m_field.GetRect();
    }

    /// <summary>
    /// Logical calculations
    /// </summary>
    public virtual void Tick() { }

    /// <summary>
    /// Play and draw gui to gpu
    /// </summary>
    public virtual void Draw() { }


    /// <summary>
    /// Input positions have their origin at the bottom-left, while GUI rects use the top-left, so y
    /// is flipped. On a 1080-high screen, y 100 becomes 980.
    /// </summary>
    protected Vector2 GetCorrectClickCoord(Vector2 clickPosition)
    {        
        return new Vector2(clickPosition.x, Screen.height - clickPosition.y);
    }
}
