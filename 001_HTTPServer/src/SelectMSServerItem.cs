/*
 * A menu entry that sets the master server address in two places: the live MultiPlayerManager
 * descriptor and the profile's online settings.
 */
using UnityEngine;

public class SelectMSServerItem : DebugMenuItem
{
    private string m_msIpAdders;

    public SelectMSServerItem(IDebugMenu root, string name, string server_address) : base(root, name)
	{
        m_msIpAdders = server_address;
    }

    protected override void OnAction()
    {
        MultiPlayerManager.Instance.GlobalMasterServerDesc.MasterServerIp = m_msIpAdders;
        Profile.Instance.GetOnlineSetting().GlobalMSAddress = m_msIpAdders;
    }
}
