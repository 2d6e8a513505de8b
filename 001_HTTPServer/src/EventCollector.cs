/*
 * Holds a level's list of SimpleEvent objects, runs them each frame and turns the Victory and
 * Defeat events into the game-over call. Init first makes sure events named GameBegin, Victory and
 * Defeat exist, creating any the configured list lacks. It then calls Init on every event and
 * marks GameBegin finished outside real-time multiplayer. Tick runs each initialised event and
 * DeInits any that finish. A finished Victory or Defeat sends the matching end options to
 * GameOverManager and stops the pass. Events added through RegisterEvent are renamed to a name
 * that is unique per type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EventCollector : MonoBehaviour, ICollector
{
    [SerializeField]
    private List<SimpleEvent> m_events = new List<SimpleEvent>();
    [SerializeField]
    private GameOptions m_gameBegin = new GameOptions();
    [SerializeField]
    private GameEndOptions m_victory = new GameEndOptions(GameEndOptions.EndType.Victory);
    [SerializeField]
    private GameEndOptions m_defeat = new GameEndOptions(GameEndOptions.EndType.Defeat);

    static string sm_gameBegin = "GameBegin";
    static string sm_victory = "Victory";
    static string sm_defeat = "Defeat";

    private void SetGameBeginFinished() 
    {
        // Find returns null when no GameBegin event exists, so InitStandard must have run before
        // this.
        var simpleEvent = m_events.Find(c => (c.m_name == sm_gameBegin));
        
        simpleEvent.m_finished = true;
    }
    
    #region ICollector implementation
    public void GameBegin()
    {
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            SetGameBeginFinished();
        }
    }
    
    public void Play() 
    {
        SetGameBeginFinished();
    }
    
    public void Init()
    {
        InitStandard();
        foreach (SimpleEvent e in m_events) 
        {
            e.Init();
        }
        
        CheckGameStart();
    }
    
    private void InitStandard() 
    {
        SimpleEvent newEvent = ScriptableObject.CreateInstance<OtherEvent>();
        newEvent.m_name = sm_gameBegin;
        
        // An event already named GameBegin in the configured list is kept, and the new instance is
        // not added.
        if (m_events.Find(c => (c.m_name == newEvent.m_name)) == null) 
        {
            m_events.Add(newEvent);
        }
        
        newEvent = ScriptableObject.CreateInstance<Incident>();
        newEvent.m_name = sm_victory;
        if (m_events.Find(c => (c.m_name == newEvent.m_name)) == null) 
        {
            // The end options point at the Incident carrying the Victory name, whether newly
            // created or configured; a configured event of another type gives null through the
            // cast.
            m_victory.SetIncident(newEvent as Incident);
            m_events.Add(newEvent);
        } 
        else 
        {
            m_victory.SetIncident(m_events.Find(c => (c.m_name == sm_victory)) as Incident);
        }
        
        newEvent = ScriptableObject.CreateInstance<Incident>();
        newEvent.m_name = sm_defeat;
        
        if (m_events.Find(c => (c.m_name == newEvent.m_name)) == null) 
        {
            m_defeat.SetIncident(newEvent as Incident);
            m_events.Add(newEvent);
        } 
        else 
        {
            m_defeat.SetIncident(m_events.Find(c => (c.m_name == sm_defeat)) as Incident);
        }
    }
    
    public void Tick(){
        
        foreach (SimpleEvent e in m_events)
        {
            // Events whose Init has not run are skipped.
            if( !e.IsInited() ){
                continue;
            }
            
            e.Tick();
            
            if (e.m_finished)
            {
                e.DeInit();
                
                if (e.m_name == sm_victory)
                {
                    SingletonManual<GameOverManager>.Instance.OnGameEnded( m_victory );
                    // Breaking stops the remaining events from running this frame once the game
                    // has ended.
                    break;
                }
                
                if (e.m_name == sm_defeat)
                {
                    SingletonManual<GameOverManager>.Instance.OnGameEnded( m_defeat  );
                    break;
                }     
            }
        }
    }
    
    public void RegisterEvent(SimpleEvent e)
    {
        m_events.Add(e);
        
        // Names are gathered only from events of the same runtime type, including e itself, which
        // was just added.
        List<string> names = m_events.Where(c => c.GetType() == e.GetType()).Select(c => c.m_name).ToList();
        
        GenName(e,names);
    }
    
    public void DeregisterEvent(SimpleEvent e){
        m_events.Remove(e);
    }
    
    public List<T> GetEvents<T>() where T : SimpleEvent
    {
        return m_events.Where(c => c is T).Select(c => c as T).ToList();
    }
    
    public GameOptions GetGameBeginEvent()
    {
        return m_gameBegin;
    }
    
    public GameEndOptions GetVictoryEvent()
    {
        if (m_victory.GetIncident() == null) 
        {
            // Creates the standard events on demand when the incident has not been set yet.
            InitStandard();
        }
        
        return m_victory;
    }
    
    public GameEndOptions GetDefeatEvent()
    {
        if (m_defeat.GetIncident() == null) 
        {
            InitStandard();
        }
        
        return m_defeat;
    }
    #endregion

    void GenName(SimpleEvent e, List<string> names)
    {
        String name;
        
        // Counts up until a free suffix is found; for example, "Lock" with "Lock_1" already taken
        // becomes "Lock_2". The unsuffixed own name never collides.
        for (int i = 1; ; i++)
        {
            name = e.m_name + "_" + i;
            if (names.Find(c => c == name) == null)
            {
                e.m_name = name;
                break;
            }
        }
    }
    
    void CheckGameStart() 
    {
        var gameBegin = m_events.Find(c => (c.m_name == sm_gameBegin));
        // Unlike SetGameBeginFinished, this tolerates a missing GameBegin event.
        if (gameBegin != null && !SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode()) 
        {
            gameBegin.m_finished = true;
        }
    }
}
