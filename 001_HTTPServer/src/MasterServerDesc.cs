/*
 * Holds the master server address, port and two update intervals as a serializable settings
 * object. The private fields carry SerializeField, so Unity stores and edits them, and each
 * property reads and writes its own field. The field initializers give the defaults used until
 * something sets them otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class MasterServerDesc
{
    public string MasterServerIp
    {
        get { return m_masterServerIP; }
        set { m_masterServerIP = value; }
    }

    public int MasterServerPort
    {
        get { return m_masterServerPort; }
        set { m_masterServerPort = value; }
    }

    public float HostListUpdateTime
    {
        get { return m_hostListUpdateTime; }
        set { m_hostListUpdateTime = value; }
    }

    public float HostDataUpdateTime
    {
        get { return m_hostDataUpdateTime; }
        set { m_hostDataUpdateTime = value; }
    }

    [SerializeField] private string m_masterServerIP = "192.168.0.161";
    [SerializeField] private int m_masterServerPort = 27001;
    [SerializeField] private float m_hostListUpdateTime = 3.0f;
    [SerializeField] private float m_hostDataUpdateTime = 3.0f;
}
