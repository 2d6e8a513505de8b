/*
 * A submenu listing fixed master server choices. Each choice is a SelectMSServerItem that writes
 * the address into the multiplayer manager and the profile. Opening the submenu pushes this page,
 * and drawing it shows the address the multiplayer manager currently holds.
 */
using UnityEngine;

public class SelectMSServerSubMenu : DebugSubMenu
{
    private string m_server;
    private GUIStyle m_textStyle;

    public SelectMSServerSubMenu(IDebugMenu root, string name, GUIStyle style) : base(root, name)
	{
        // The style is copied so that left alignment does not change the shared style passed in.
        m_textStyle = new GUIStyle(style);
        m_textStyle.alignment = TextAnchor.MiddleLeft;

        // The first string is the label shown, and the second is the address assigned when the
        // button is chosen.
        Add(new SelectMSServerItem(root, "203.0.113.10", "203.0.113.10"));
        Add(new SelectMSServerItem(root, "203.0.113.14", "203.0.113.14"));
        Add(new SelectMSServerItem(root, "china_pvp (203.0.113.11)", "203.0.113.11"));
        Add(new SelectMSServerItem(root, "china_pvp (203.0.113.12)", "203.0.113.12"));
        Add(new SelectMSServerItem(root, "192.168.0.161", "192.168.0.161"));
        Add(new SelectMSServerItem(root, "Boris (192.168.0.47)", "192.168.0.47"));
        Add(new SelectMSServerItem(root, "Boris2 (192.168.0.58)", "192.168.0.58"));
        Add(new SelectMSServerItem(root, "Pavel (192.168.0.78)", "192.168.0.78"));
        Add(new SelectMSServerItem(root, "Yuri (192.168.0.60)", "192.168.0.60"));
        Add(new SelectMSServerItem(root, "Artist (192.168.0.26)", "192.168.0.26"));
        Add(new SelectMSServerItem(root, "Oleg (192.168.0.20)", "192.168.0.20"));
        Add(new SelectMSServerItem(root, "Gleb (192.168.0.61)", "192.168.0.61"));
    }

    protected override void OnAction()
    {
        m_parent.PushMenu(this);
    }

    public override void DrawElements(float height)
    {
        // The address is read from MultiPlayerManager on every draw, so the label follows the
        // latest choice.
        m_server = "Current server = " + MultiPlayerManager.Instance.GlobalMasterServerDesc.MasterServerIp;
        GUILayout.Label(m_server, m_textStyle);
        base.DrawElements(height);
    }
}
