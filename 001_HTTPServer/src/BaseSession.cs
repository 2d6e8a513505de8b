/*
 * Base class for game-session trackers that add counts to the statistics object of the current
 * game session, which is fetched from the GameManager singleton when the tracker is built.
 * Subclasses subscribe to game events in Init and unsubscribe in DeInit. The GetCount overloads
 * add a key's session count to the same key's count in the player profile's statistics, giving a
 * total across this session and the stored profile. The Log overloads carry the Conditional
 * attribute, so their calls are dropped unless DEBUG_GAMESESSION is defined.
 */
using System.Diagnostics;
using UnityEngine;

public abstract class BaseSession
{
    /// <summary>
    /// Shared with subclasses, and all of their writes go through it to the current session's
    /// statistics.
    /// </summary>
    protected Statistics m_statistics;
    [SerializeField]
    bool m_debugFullStatictics = false;

    public BaseSession()
    {
        // A base constructor runs before any subclass constructor body, so GameManager must
        // already have a current session when any session tracker is created.
        m_statistics = SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics();
    }

    public abstract void Init();
    public abstract void DeInit();

    protected int GetCount(StGeneral.Key key)
    {
        // Session value first, then the profile value; for example, 3 in this session plus 10 in
        // the profile returns 13.
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    protected int GetCount(StGoodFighting.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    protected int GetCount(StCrowd.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }
    protected int GetCount(StBadFighting.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }
    protected int GetCount(StTraps.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    protected int GetCount(StInventory.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    /// <summary>
    /// With the Conditional attribute, calls to this method and their argument expressions are
    /// removed at compile time unless DEBUG_GAMESESSION is defined.
    /// </summary>
    [Conditional("DEBUG_GAMESESSION")]
    protected void Log(string text)
    {

    }

    [Conditional("DEBUG_GAMESESSION")]
    protected void Log(string text, StGeneral.Key key)
    {
        if (m_debugFullStatictics)
        {
        }
    }

    [Conditional("DEBUG_GAMESESSION")]
    protected void Log(string text, StGoodFighting.Key key)
    {
        if (m_debugFullStatictics)
        {

        }
    }

    [Conditional("DEBUG_GAMESESSION")]
    protected void Log(string text, StBadFighting.Key key)
    {
        if (m_debugFullStatictics)
        {

        }
    }

    [Conditional("DEBUG_GAMESESSION")]
    protected void Log(string text, StCrowd.Key key)
    {
        if (m_debugFullStatictics)
        {

        }
    }
    [Conditional("DEBUG_GAMESESSION")]
    protected void Log(string text, StInventory.Key key)
    {
        if (m_debugFullStatictics)
        {
        }
    }
    [Conditional("DEBUG_GAMESESSION")]
    protected void Log(string text, StChain.Key key)
    {
        if (m_debugFullStatictics)
        {
        }
    }
    [Conditional("DEBUG_GAMESESSION")]
    protected void Log(string text, StTraps.Key key)
    {
        if (m_debugFullStatictics)
        {
        }
    }
}
