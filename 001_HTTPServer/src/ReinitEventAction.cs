/*
 * Re-initialises one SimpleEvent of the scenario. When m_event is unset, it is picked from the
 * scenario's event list by m_incidentIndex and kept for later runs; then ReInit is called and the
 * action finishes.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ReinitEventAction : ScenrioAction {

    private List<SimpleEvent> GetEvents()
    {
        return SingletonManual<ScenarioManager>.Instance.Events.GetEvents<SimpleEvent>();
    }

    public override void StartAction()
    {
        if ( m_event == null ) {
            List<SimpleEvent> events = GetEvents();

            // Clamping maps -3 to 0 and 9 to 4 with five events; an empty list gives -1. The
            // clamped index is stored back.
            m_incidentIndex = Math.Min( Math.Max( m_incidentIndex, 0 ), events.Count - 1);
            // Only indexes within the list select an event.
            if ( m_incidentIndex >= 0 && m_incidentIndex < events.Count)
            {
                m_event = events[m_incidentIndex];
            }
        }

        if (m_event != null)
        {
            m_event.ReInit();
        }
        m_finished = true;
    }

    [SerializeField]
    private int m_incidentIndex;

    [SerializeField]
    private SimpleEvent m_event;
}
