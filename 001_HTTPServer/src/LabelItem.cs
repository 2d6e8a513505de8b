using UnityEngine;

/// <summary>
/// A line of text in the debug menu, read again on every draw.
/// </summary>
public class LabelItem : DebugMenuItem
{
    public delegate string DataGetter();

    private DataGetter m_getter;

    public LabelItem(IDebugMenu root, DataGetter getter) : base(root, string.Empty)
    {
        m_getter = getter;
    }

    public override string Name
    {
        get { return m_getter(); }
    }

    public override void Draw(float height)
    {
        GUILayout.Label(Name, GUILayout.Height(height));
    }
}
