using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A debug menu drawn over the game: a stack of submenus opened from the root. It stays disabled
/// until the game enables it (GameManager checks the device's debug signature first). When
/// enabled, a corner button or the BackQuote key shows it; arrows and Return choose with the
/// keyboard, Escape goes back.
/// </summary>
public class DebugMenu<T> : SingletonGameObject<T>, IDebugMenu where T : DebugMenu<T>
{
    [SerializeField]
    private float m_itemHeight = 40.0f;

    protected DebugSubMenu m_root;
    private List<DebugSubMenu> m_stack = new List<DebugSubMenu>();
    private bool m_visible;
    private int m_selected;
    private Vector2 m_scroll;

    protected override void Init()
    {
        base.Init();

        m_root = new DebugSubMenu(this, "Debug menu");
        m_stack.Clear();
        m_stack.Add(m_root);
        enabled = false;
    }

    protected override void DeInit()
    {
        m_stack.Clear();
        base.DeInit();
    }

    protected DebugSubMenu CurrentMenu
    {
        get { return m_stack[m_stack.Count - 1]; }
    }

    public void PushMenu(DebugSubMenu menu)
    {
        m_stack.Add(menu);
        m_selected = 0;
    }

    public void PopMenu()
    {
        if (m_stack.Count > 1)
        {
            m_stack.RemoveAt(m_stack.Count - 1);
        }
        m_selected = 0;
    }

    /// <summary>
    /// Hides the menu and returns it to the root.
    /// </summary>
    public void Disable()
    {
        m_visible = false;
        if (m_stack.Count > 1)
        {
            m_stack.RemoveRange(1, m_stack.Count - 1);
        }
        m_selected = 0;
    }

    protected void BuildExit()
    {
        m_root.Add(new ButtonItem(this, "Exit", Disable));
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            if (m_visible)
            {
                Disable();
            }
            else
            {
                m_visible = true;
            }
        }
        if (!m_visible)
        {
            return;
        }

        List<DebugMenuItem> items = CurrentMenu.Items;
        if (Input.GetKeyDown(KeyCode.DownArrow) && items.Count > 0)
        {
            m_selected = (m_selected + 1) % items.Count;
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow) && items.Count > 0)
        {
            m_selected = (m_selected + items.Count - 1) % items.Count;
        }
        else if (Input.GetKeyDown(KeyCode.Return) && m_selected < items.Count)
        {
            items[m_selected].Choose();
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            PopMenu();
        }
    }

    private void OnGUI()
    {
        if (!m_visible)
        {
            if (GUI.Button(new Rect(0, 0, 80, 30), "Debug"))
            {
                m_visible = true;
            }
            return;
        }

        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        m_scroll = GUILayout.BeginScrollView(m_scroll);
        if (m_stack.Count > 1)
        {
            if (GUILayout.Button("< " + CurrentMenu.Name, GUILayout.Height(m_itemHeight)))
            {
                PopMenu();
            }
        }
        CurrentMenu.DrawElements(m_itemHeight);
        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }
}
