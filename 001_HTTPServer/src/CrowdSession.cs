/// <summary>
/// Counts crowd reactions for the current session and passes glory events on to crowd-session
/// listeners. Init registers this object as a crowd listener on the player from CharacterManager
/// and DeInit removes it, so the player must exist for both calls. Each public callback forwards to
/// a private method that adds to StCrowd counters.
/// </summary>
public class CrowdSession : BaseSession, ICrowdListener
{
    private ListenersContainer<ICrowdSessionListener> m_listener;

    public CrowdSession(ListenersContainer<ICrowdSessionListener> listener)
    {
        m_listener = listener;
    }

    public override void Init()
    {
        SingletonManual<CharacterManager>.Instance.GetPlayer().GetCrowdListeners().AddListener(this);
    }

    public override void DeInit()
    {
        SingletonManual<CharacterManager>.Instance.GetPlayer().GetCrowdListeners().RemoveListener(this);
    }

    private void Triumph(bool firstLevel, bool secondLevel, int points)
    {
        if (firstLevel)
        {
            m_statistics[StCrowd.Key.st_tears_of_joy] += 1;
            // The int overload of UnityEngine.Random.Range excludes its maximum, so this adds 1 to
            // 4 food and 20 to 59 cash.
            m_statistics[StCrowd.Key.st_food] += UnityEngine.Random.Range(1, 5);
            m_statistics[StCrowd.Key.st_cash] += UnityEngine.Random.Range(20, 60);
        }
        // Both levels can apply in one call, and their rewards then stack; for example, food grows
        // by 1–4 plus 6–9.
        if (secondLevel)
        {
            m_statistics[StCrowd.Key.st_glory_level2] += 1;
            m_statistics[StCrowd.Key.st_food] += UnityEngine.Random.Range(6, 10);
            m_statistics[StCrowd.Key.st_cash] += UnityEngine.Random.Range(20, 60);
        }
        // Points are added even when neither level was reached, but listeners are called only when
        // at least one level was reached.
        m_statistics[StCrowd.Key.st_glory_points] += points;

        if (firstLevel || secondLevel)
        {
            
            // The count sent is session plus profile tears of joy, read after this call's
            // increment.
            m_listener.CallMethod(i => i.OnGlory(GetCount(StCrowd.Key.st_tears_of_joy), secondLevel));
        }

    }

    private void AwardDropped()
    {
        ++m_statistics[StCrowd.Key.st_gifts_crowd];
    }

    private void NegotiveCrowd()
    {
        ++m_statistics[StCrowd.Key.st_earthquake];
    }

    public void OnTriumph(bool firstLevel, bool secondLevel, int points)
    {
        Triumph(firstLevel, secondLevel, points);
    }

    public void OnAwardDropped(Weapon dropedItem)
    {
        AwardDropped();
    }

    public void OnNegotiveCrowd()
    {
        NegotiveCrowd();
    }

    public void OnNegotiveCrowdSecondLeft()
    {
        
    }        
}
