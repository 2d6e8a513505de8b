/*
 * Drives a merchant NPC's idle/active animation and one-time greeting sound from the player's
 * distance, and listens to BuyManager for purchases. Init must run before Tick or LateTick, since
 * it fetches the Animation and registers the listener; DeInit unregisters. A purchase sets
 * m_saled, which forces idle until the player walks beyond m_activeDistance, where the flag is
 * reset. The other listener callbacks do nothing.
 */
using UnityEngine;

public class MaclerController : MonoBehaviour, IBuyManagerListener
{	
	[SerializeField]
	private MultiSound m_sounds;

	[SerializeField]
	private float m_tradedDistance = 3.0f;

	[SerializeField]
	private float m_activeDistance = 10.0f;
	
	[SerializeField]
	private float m_blend = 0.2f;

	private Animation m_animation;
	private enum State { Idle, Active }
	private State m_state;
	/// <summary>
	/// Set by BuyMaclerItem; cleared in Tick once the player is beyond m_activeDistance.
	/// </summary>
	private bool m_saled;
	/// <summary>
	/// Only ever set to true in this class, so the greeting plays once per instance.
	/// </summary>
	private bool m_welcome;
	
	private HeadLookControllerMacler m_headLook = null;

    public void BuyMaclerItem(ShopItem item, bool isRent)
	{		
        m_saled = true;	
	}

    public void BuyAllHelmetsAndArmors()
    { }
    
    public bool CanTrade()
    {
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        float dist = Vector3.Distance(player.GetPosition(), transform.position);

        return dist <= m_tradedDistance;
    }

	public void Init()
	{
        SingletonGameObject<QualityManager>.Instance.ApplyHeadLookController(gameObject);

		m_headLook = GetComponent<HeadLookControllerMacler>();
		// The head-look component is optional; every use checks it first.
		if (m_headLook)
			m_headLook.Init();

		Singleton<BuyManager>.Instance.AddListener(this);	

		m_animation = transform.GetComponent<Animation>();	
	    SwitchState(State.Idle, QueueMode.PlayNow);

        m_sounds.Init();
	}
   
    public void DeInit()
    {
        m_sounds.DeInit();
        Singleton<BuyManager>.Instance.RemoveListener(this);
    }
    
    public void Tick()
    {
        if (m_headLook)
            m_headLook.Tick();

        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        float dist = Vector3.Distance(player.GetPosition(), transform.position);

        // Example with m_activeDistance 10: sold and player at 12 clears the flag; not yet greeted
        // and player at 8 plays the sound. Because of the else, a tick that clears the flag cannot
        // also greet.
        if (m_saled && dist > m_activeDistance)
        {
            m_saled = false;
        }
        else if(!m_welcome && dist <= m_activeDistance)
        {            
            m_sounds.Play();
            m_welcome = true;
        }
        // Active only while in range and not just sold; otherwise idle. The state check keeps the
        // crossfade from restarting every tick.
        if (dist <= m_activeDistance && !m_saled)
        {
            if (m_state != State.Active)
                SwitchState(State.Active, QueueMode.PlayNow);
        }
        else if (dist > m_activeDistance || m_saled)
        {
            if (m_state != State.Idle)
                SwitchState(State.Idle, QueueMode.PlayNow);
        }       
    }
    
    public void LateTick()
    {
		if (m_headLook)
			m_headLook.LateTick();
    }

    /// <summary>
    /// PlayNow starts the crossfade at once, blending over m_blend seconds (0.2 by default).
    /// </summary>
    private void SwitchState(State state, QueueMode mode)
    {                
        switch (state)
        {
            case State.Idle:
                m_animation.CrossFadeQueued("Broker_N_Idle", m_blend, mode);
                m_state = State.Idle;
                break;

            case State.Active:
                m_animation.CrossFadeQueued("Broker_N_Active", m_blend, mode);
                m_state = State.Active;
                break;

            default:
                Assert.Throw("Logic error");
                break;
        }
    }        

    public void SellMaclerItem(ShopItem item)
    {
    }

    public void RepairMaclerItem(ShopItem item)
    {
    }

    public void BuyGold(int sum)
    {
    }

    public void BuyDenarius(int sum)
    {
    }
}
