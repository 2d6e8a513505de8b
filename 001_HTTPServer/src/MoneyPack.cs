/*
 * Describes a pickup of in-game money together with its purchase data, namely a price and
 * per-store ids. Init and DeInit set the registered flag that OnDestroy checks, so a pack is
 * removed from MoneyPackManager on destruction only while it is registered. PickUp credits the
 * amount as crowd money and posts a message. It does nothing during the tutorial and treats gold
 * as unsupported.
 */
using UnityEngine;

public class MoneyPack : MonoBehaviour
{
    public enum MoneyType
    {
        Gold,
        Denarius,
    }

    [SerializeField]
    private MoneyType m_type = MoneyType.Denarius;

    [SerializeField]
    private int m_amountOfMoney;

    [SerializeField]
    private string m_name;

    [SerializeField]
    private float m_realPrice = 0.99f;
    
    [SerializeField]
    private string m_storeId = string.Empty;

    [SerializeField]
    private string m_samsungStoreId = string.Empty;

    [SerializeField]
    private string m_googlePlayId = string.Empty;

    [SerializeField]
    private int m_shopItemId = -1;

    /// <summary>
    /// Read and written only through IsSpun and SetSpun; nothing else in this class uses it.
    /// </summary>
    private bool m_isSpun;
    [SerializeField]
    private Vector3 m_dropPosition = new Vector3(0.0f, 1f, 0.0f);
    [SerializeField]
    private Vector3 m_dropRotation = Vector3.zero;

    private bool m_registered;

    public MoneyType GetMoneyType()
    {
        return m_type;
    }

    public float GetRealPrice()
    {
        return m_realPrice;
    }

    public string GetStoreId()
    {
        return m_storeId;
    }

    public string GetSamsungStoreId()
    {
        return m_samsungStoreId;
    }

    public string GetGooglePlayId()
    {
        return m_googlePlayId;
    }

    public int GetShopItemId()
    {
        return m_shopItemId;
    }

    public bool IsRegistered()
    {
        return m_registered;
    }

    public bool IsSpun()
    {
        return m_isSpun;
    }

    public void SetSpun(bool value)
    {
        m_isSpun = value;
    }
    
    void OnDestroy()
    {
        // Only a pack marked by Init is deregistered, so destroying a pack that was never
        // initialised, or was already through DeInit, makes no call to the manager.
        if (m_registered)
        {
            SingletonManual<MoneyPackManager>.Instance.Deregister(this);
        }
    }

    public void PickUp()
    {
        if(SingletonGameObject<GameManager>.Instance.IsTutorial())
        {
            return;
        }

        switch (m_type)
        {
            case MoneyType.Gold:
                // Gold reaches only the assertion and credits nothing.
                Assert.Throw("Gold isn't supported!!!", null);
                break;
            case MoneyType.Denarius:
                // Credits m_amountOfMoney, set in the inspector or through SetAmountOfMoney. For
                // example, 50 adds 50 crowd money and shows a message for 50.
                SingletonGameObject<GameManager>.Instance.GetExperienceCollector().IncCrowdMoney(m_amountOfMoney);
                SingletonGameObject<MessageManager>.Instance.AddMessage(true, m_amountOfMoney);
                break;
            default:
                Assert.Throw("unknown type of money" , null);
                break;
        }
    }

    public void SetAmountOfMoney(int value)
    {
        m_amountOfMoney = value;
    }

    public int GetAmountOfMoney()
    {
        return m_amountOfMoney;
    }
    public void Init()
    {
        m_registered = true;
        // The true argument includes inactive child renderers, so parts hidden at spawn also get
        // the material quality.
        SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(this.gameObject.GetComponentsInChildren<Renderer>(true));
    }

    public void DeInit()
    {
        m_registered = false;
    }

    public Vector3 GetDropPosition()
    {
        return m_dropPosition;
    }
    public string GetName()
    {
        return m_name;
    }

    public Vector3 GetDropRotation()
    {
        return m_dropRotation;
    }
}
