/*
 * Re-initialises one Incident. Incidents come from the IncidentCollector on the scene root's child
 * named after that collector type, or an empty list when child or component is missing. An unset
 * m_incident is chosen by clamped index and then kept for later runs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ReinitIncidentAction : ScenrioAction {

    private List<Incident> GetIncedents()
    {
        // The child object's name must equal the collector type's full name as ToString returns
        // it.
        string collectorName = typeof(IncidentCollector).ToString();
        GameObject root = SceneEditorUtils.RootObject;

        IncidentCollector collector = null;

        Transform collectorTransform = root.transform.FindChild(collectorName);
        if ( collectorTransform != null )
        {
            collector =  collectorTransform.gameObject.GetComponent<IncidentCollector>();
        }

        if ( collector != null )
        {
            return collector.m_incidents;
        }

        return new List<Incident>();
    }

    public override void StartAction()
    {
        if ( m_incident == null ) {
            List<Incident> incidents = GetIncedents();

            // With three incidents, index 7 becomes 2 and -1 becomes 0; an empty list yields -1
            // and selects nothing.
            m_incidentIndex = Math.Min( Math.Max( m_incidentIndex, 0 ), incidents.Count - 1);
            // Only indexes inside the list select an incident.
            if ( m_incidentIndex >= 0 && m_incidentIndex < incidents.Count)
            {
                m_incident = incidents[m_incidentIndex];
            }
        }

        if (m_incident != null)
        {
            m_incident.ReInit();
        }
        m_finished = true;
    }

    public int m_incidentIndex;
    public Incident m_incident;
}
