/*
 * Holds the price and per-store product ids of an in-app item. The values are set in the inspector
 * and exposed read-only through IInApp, and GetName is the only accessor outside that interface.
 */
using UnityEngine;

public class NoAds : MonoBehaviour, IInApp {
    
    [SerializeField]
    private string m_amazonId;
    [SerializeField]
    private string m_winPhone8Id;
    [SerializeField]
    private string m_winMetroId;
    /// <summary>
    /// Unlike the other store ids, the Steam id is numeric.
    /// </summary>
    [SerializeField]
    private ulong m_steamStoreId;
    [SerializeField]
    private string m_name;

    /// <summary>
    /// Defaults to 4.99 until the inspector sets another value.
    /// </summary>
    [SerializeField]
    private float m_realPrice = 4.99f;

    /// <summary>
    /// Exposed as AppleStoreId.
    /// </summary>
    [SerializeField]
    private string m_storeId = string.Empty;

    [SerializeField]
    private string m_samsungStoreId = string.Empty;
    
    [SerializeField]
    private string m_googlePlayId = string.Empty;

    public string GetName()
    {
        return m_name;
    }

    #region IInApp implementation

    public float RealPrice
    {
        get { return m_realPrice; }
    }

    public string AppleStoreId
    {
        get { return m_storeId;}
    }

    public string SamsungStoreId
    {
        get { return m_samsungStoreId; }
    }

    public string GooglePlayID
    {
        get { return m_googlePlayId; }
    }

    public string AmazonID
    {
        get { return m_amazonId; }
    }

    public string WinPhone8Id
    {
        get { return m_winPhone8Id; }
    }

    public string WinMetroId
    {
        get { return m_winMetroId; }
    }

    public ulong SteamStoreId
    {
        get { return m_steamStoreId; }
    }

    #endregion
}
