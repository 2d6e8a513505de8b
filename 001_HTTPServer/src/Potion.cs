/*
 * Defines a healing pickup whose type decides the effect. PickUp restores part or all of a
 * character's maximum health and, outside the tutorial, increments a session statistic. Init marks
 * the potion as registered and applies material quality. OnDestroy deregisters the potion from
 * PotionManager only while that flag is set.
 */
using UnityEngine;

public class Potion : MonoBehaviour
{
    public enum PotionType
    {
        GarlicPotion = 0,
        SalviaPotions
    }

    [SerializeField]
    private PotionType m_type = PotionType.SalviaPotions;

    [SerializeField]
    private string m_name;

    private bool m_registered;
    private bool m_isSpun;
    [SerializeField]
    private Vector3 m_dropPosition = new Vector3(0.0f, 1f, 0.0f);
    [SerializeField]
    private Vector3 m_dropRotation = Vector3.zero;

    /// <summary>
    /// Fraction of maximum health restored by the garlic type, read through ReconditionSalvia.
    /// </summary>
    private float m_reconditionSalvia = 0.3f;

    public PotionType GetPotionType()
    {
        return m_type;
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
        if (this.IsRegistered())
        {
            SingletonManual<PotionManager>.Instance.Deregister(this);
        }
    }

    public void OnPickUpPotion(Character current)
    {
    }

    public bool PickUp(Character current)
    {
        if(m_type == PotionType.GarlicPotion)
        {
            // Heals maximum health times the fraction, so a maximum of 200 with the default 0.3
            // restores 60.
            current.GetHealth().IncreaseHealth(current.GetHealth().GetMaxHealth() * ReconditionSalvia, false);
            if(!SingletonGameObject<GameManager>.Instance.IsTutorial())
            {
                ++ SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StInventory.Key.st_potion_water];
            }
            return true;
        }
        if(m_type == PotionType.SalviaPotions)
        {
            // The salvia type restores the full maximum, for example 200 for a maximum of 200.
            current.GetHealth().IncreaseHealth(current.GetHealth().GetMaxHealth(), false);
            if(!SingletonGameObject<GameManager>.Instance.IsTutorial())
            {
                ++ SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StInventory.Key.st_potion_health];
            }
            return true;
        }
        // Reached only for a type value outside both enum members; after the assertion, false is
        // returned instead of true.
        Assert.Throw("Potion type undef!", null);
        return false;
    }

    public void Init()
    {
        m_registered = true;
        // Includes inactive child renderers as well.
        SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(this.gameObject.GetComponentsInChildren<Renderer>(true));
    }

    public void Init(PotionType type)
    {
        // Setting the type after Init is harmless, since Init does not read it.
        Init();

        m_type = type;
    }

    public void DeInit()
    {
        m_registered = false;
    }

    public Vector3 GetDropPosition()
    {
        return m_dropPosition;
    }

    public Vector3 GetDropRotation()
    {
        return m_dropRotation;
    }

    public string GetName()
    {
        return m_name;
    }
    
    public float ReconditionSalvia
    {
        get { return m_reconditionSalvia; }
        set { m_reconditionSalvia = value; }
    }
}
