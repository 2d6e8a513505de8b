using UnityEngine;

/// <summary>
/// One entry of the debug menu: drawn as a button by default, running OnAction when chosen.
/// </summary>
public abstract class DebugMenuItem
{
    protected IDebugMenu m_parent;
    private string m_name;

    protected DebugMenuItem(IDebugMenu root, string name)
    {
        m_parent = root;
        m_name = name;
    }

    public virtual string Name
    {
        get { return m_name; }
        protected set { m_name = value; }
    }

    public virtual void Draw(float height)
    {
        if (GUILayout.Button(Name, GUILayout.Height(height)))
        {
            OnAction();
        }
    }

    /// <summary>
    /// Runs the item as if its button was pressed (keyboard choice of the menu).
    /// </summary>
    public void Choose()
    {
        OnAction();
    }

    protected virtual void OnAction()
    {
    }
}
