/*
 * A menu entry that, when chosen, sets HTTPServer.Utils.ServerUrl to the address given at
 * construction.
 */
using UnityEngine;

public class SelectHttpServerItem : DebugMenuItem
{
    private string m_serverIpAddres;

    public SelectHttpServerItem(IDebugMenu root, string name, string serverIpAddress) : base(root, name)
	{
		m_serverIpAddres = serverIpAddress;
	}

    protected override void OnAction()
    {
        HTTPServer.Utils.ServerUrl = m_serverIpAddres;
    }
}
