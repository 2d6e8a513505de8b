/*
 * A submenu listing fixed HTTP server choices. Each choice is a SelectHttpServerItem that sets the
 * server URL. Opening the submenu pushes this page, and drawing it shows the current URL above the
 * entries.
 */
using UnityEngine;

public class SelectHttpServerSubMenu : DebugSubMenu
{
	private string m_server;
	private GUIStyle m_textStyle;

    public SelectHttpServerSubMenu(IDebugMenu root, string name, GUIStyle style) : base(root, name)
	{
		// The style is copied so that left alignment does not change the shared style passed in.
		m_textStyle = new GUIStyle(style);
		m_textStyle.alignment = TextAnchor.MiddleLeft;

        // The first string is the button label, and the second is the URL assigned when the button
        // is chosen.
        Add(new SelectHttpServerItem(root, "http://203.0.113.10/ig/", "http://203.0.113.10/ig/"));
        Add(new SelectHttpServerItem(root, "http://203.0.113.10/ig2/", "http://203.0.113.10/ig2/"));
        Add(new SelectHttpServerItem(root, "china_pvp (http://203.0.113.11/ig/)", "http://203.0.113.11/ig/"));
        Add(new SelectHttpServerItem(root, "korean (http://203.0.113.12/ig/)", "http://203.0.113.12/ig/"));
        Add(new SelectHttpServerItem(root, "http://192.168.0.162/ig/", "http://192.168.0.162/ig/"));
        Add(new SelectHttpServerItem(root, "http://192.168.0.162/ig2/", "http://192.168.0.162/ig2/"));
        Add(new SelectHttpServerItem(root, "http://192.168.0.26/ig/", "http://192.168.0.26/ig/"));
        Add(new SelectHttpServerItem(root, "http://203.0.113.13:16280/ig/", "http://203.0.113.13:16280/ig/"));
    }

    protected override void OnAction()
    {
        m_parent.PushMenu(this);
    }

	public override void DrawElements(float height)
	{
        // The label is rebuilt on every draw, so a choice made on this page shows at once.
        m_server = "Current server = " + HTTPServer.Utils.ServerUrl;
        GUILayout.Label(m_server, m_textStyle);
		base.DrawElements (height);
	}
}
