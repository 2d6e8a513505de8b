/*
 * Holds a list of debug menu items. Choosing this entry pushes it onto the root's menu stack, and
 * the root then draws its items through DrawElements. The label-getter Add overloads build a label
 * or button item tied to the same root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A debug menu entry holding other entries; choosing it opens it on the root's menu stack.
/// </summary>
public class DebugSubMenu : DebugMenuItem
{
    private List<DebugMenuItem> m_items = new List<DebugMenuItem>();

    public DebugSubMenu(IDebugMenu root, string name) : base(root, name)
    {
    }

    public List<DebugMenuItem> Items
    {
        get { return m_items; }
    }

    public void Add(DebugMenuItem item)
    {
        m_items.Add(item);
    }

    public void Add(LabelItem.DataGetter label)
    {
        m_items.Add(new LabelItem(m_parent, label));
    }

    public void Add(LabelItem.DataGetter label, Action action)
    {
        m_items.Add(new ButtonItem(m_parent, label, action));
    }

    public virtual void DrawElements(float height)
    {
        foreach (DebugMenuItem item in m_items)
        {
            item.Draw(height);
        }
    }

    protected override void OnAction()
    {
        // Nested submenus share the same m_parent, so they all push onto one stack.
        m_parent.PushMenu(this);
    }
}
