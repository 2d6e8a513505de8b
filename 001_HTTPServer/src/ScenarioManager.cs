using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the level's scenario: spawns the characters of the respawn points, then ticks the
/// mission's events, incidents and in-game cutscenes, which live in collectors under the scene's
/// SceneEditor object.
/// </summary>
[Serializable]
public class ScenarioManager : SingletonManual<ScenarioManager>
{
    private EventCollector m_events;
    private IncidentCollector m_incidents;
    private RespawnGroupsCollector m_respawnGroups;
    private IngameCutsceneCollector m_ingameCutscenes;
    private List<RespawnPoint> m_respawnPoints = new List<RespawnPoint>();

    public EventCollector Events
    {
        get { return m_events; }
    }

    public IncidentCollector Incidents
    {
        get { return m_incidents; }
    }

    public RespawnGroupsCollector RespawnGroups
    {
        get { return m_respawnGroups; }
    }

    public IngameCutsceneCollector IngameCutscenes
    {
        get { return m_ingameCutscenes; }
    }

    /// <summary>
    /// Characters come first, so the events and incidents that name them find them spawned.
    /// </summary>
    public void Init()
    {
        m_respawnPoints.Clear();
        foreach (RespawnPoint point in Object.FindObjectsOfType(typeof(RespawnPoint)))
        {
            m_respawnPoints.Add(point);
        }
        foreach (RespawnPoint point in m_respawnPoints)
        {
            point.Init();
        }

        m_respawnGroups = InitCollector<RespawnGroupsCollector>();
        m_events = InitCollector<EventCollector>();
        m_incidents = InitCollector<IncidentCollector>();
        m_ingameCutscenes = InitCollector<IngameCutsceneCollector>();
    }

    public void DeInit()
    {
        // Events still subscribed to characters and managers let go of them here.
        if (m_events != null)
        {
            foreach (SimpleEvent e in m_events.GetEvents<SimpleEvent>())
            {
                if (e.IsInited())
                {
                    e.DeInit();
                }
            }
        }
        if (m_incidents != null)
        {
            foreach (Incident incident in m_incidents.GetIncidents())
            {
                if (incident.IsInited())
                {
                    incident.DeInit();
                }
            }
        }

        m_respawnPoints.Clear();
        m_events = null;
        m_incidents = null;
        m_respawnGroups = null;
        m_ingameCutscenes = null;
    }

    public void Tick()
    {
        foreach (RespawnPoint point in m_respawnPoints)
        {
            if (point.IsMPSpawn())
            {
                point.MPPoint.Tick();
            }
        }

        m_incidents.Tick();
        m_ingameCutscenes.Tick();
        m_events.Tick();
    }

    /// <summary>
    /// Gives the spawned characters their targets and behaviour; the scenario calls it once every
    /// side is on the arena.
    /// </summary>
    public void InitAI()
    {
        foreach (RespawnPoint point in m_respawnPoints)
        {
            point.InitAI(true);
        }
    }

    public Character MakeRespawn(RespawnPoint point)
    {
        return point.MakeRespawn();
    }

    public List<RespawnPoint> GetRespawnPoints()
    {
        return m_respawnPoints;
    }

    /// <summary>
    /// A collector saved with the scene is initialised here; a missing one is made (and
    /// initialised) by SceneEditorUtils.
    /// </summary>
    private static T InitCollector<T>() where T : MonoBehaviour, ICollector
    {
        Transform child = SceneEditorUtils.RootObject.transform.FindChild(typeof(T).ToString());
        T collector = child != null ? child.gameObject.GetComponent<T>() : null;
        if (collector != null)
        {
            collector.Init();
            return collector;
        }
        return SceneEditorUtils.GetCollector<T>();
    }
}
