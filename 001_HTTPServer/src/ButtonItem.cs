using System;

/// <summary>
/// A debug menu button that runs an action; its label is fixed or read on every draw.
/// </summary>
public class ButtonItem : DebugMenuItem
{
    private Action m_action;
    private LabelItem.DataGetter m_label;

    public ButtonItem(IDebugMenu root, string name, Action action) : base(root, name)
    {
        m_action = action;
    }

    public ButtonItem(IDebugMenu root, LabelItem.DataGetter label, Action action) : base(root, string.Empty)
    {
        m_label = label;
        m_action = action;
    }

    public override string Name
    {
        get { return m_label != null ? m_label() : base.Name; }
    }

    protected override void OnAction()
    {
        if (m_action != null)
        {
            m_action();
        }
    }
}
