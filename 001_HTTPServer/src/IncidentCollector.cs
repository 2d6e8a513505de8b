/*
 * Holds the scene's incidents and drives them: Init initializes every registered incident, Tick
 * advances only those not yet finished, and GetActions gathers actions of one type across all
 * incidents. RegisterIncident appends an incident and gives it a name unique within the list.
 */
using System.Collections.Generic;

using UnityEngine;

public class IncidentCollector : MonoBehaviour, ICollector
{
    public List<Incident> m_incidents = new List<Incident>();

    public void RegisterIncident(Incident incident)
    {
        // The incident is added before renaming, and its name always gets a numeric suffix, the
        // first free one: if "Door_1" exists, a new "Door" becomes "Door_2".
        m_incidents.Add(incident);
        int index = 1;
        while (true)
        {
            string newName = incident.m_name + "_" + index;
            if (m_incidents.Find(c => c.m_name == newName) == null)
            {
                incident.m_name = newName;
                break;
            }
            else
            {
                ++index;
            }
        }
    }

    public void Init()
    {
        foreach (var inc in m_incidents)
        { inc.Init(); }
    }

    public void Tick()
    {
        foreach (var inc in m_incidents)
        {
            if (inc.m_finished == false)
            { inc.Tick(); }
        }
    }

    public List<Incident> GetIncidents()
    {
        return m_incidents;
    }

    public List<T> GetActions<T>() where T : ScenrioAction
    {
        List<T> result = new List<T>();
        foreach (var incident in m_incidents)
        {
            foreach (var action in incident.GetActions())
            {
                // The as cast keeps actions of T or any subclass, in incident order and then
                // action order.
                T t = action as T;
                if (t != null)
                {
                    result.Add(t);
                }
            }
        }
        return result;
    }
}
