/*
 * Turns an incident on or off and finishes at once. With no incident assigned, it finds the
 * IncidentCollector child under the scene editor root and picks the entry at m_incidentIndex. That
 * choice is stored in m_incident, so later runs reuse it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnableIncidentAction : ScenrioAction 
{
	[SerializeField]
	private Incident m_incident;
	[SerializeField]
	private bool m_enable;
	private int m_incidentIndex;


	private List<Incident> GetIncedents()
	{
		string collector		= typeof( IncidentCollector ).ToString();
		GameObject root			= SceneEditorUtils.RootObject;
		IncidentCollector ic	= null;
		Transform iccTrans		= root.transform.FindChild( collector );
		if( iccTrans != null )
		{
			ic = iccTrans.gameObject.GetComponent<IncidentCollector>();
		}

        if (ic != null)
		{
			return ic.m_incidents;
		}

		return new List<Incident>();
    }

    public override void StartAction()
    {
		if(m_incident == null)
		{
			List<Incident> incedents = GetIncedents(); 

			// Clamps the index into 0..Count-1; for example, index 5 with 3 incidents becomes 2,
			// and an empty list gives -1, so nothing is picked.
			m_incidentIndex = Mathf.Min(Mathf.Max(m_incidentIndex, 0), incedents.Count - 1);

			// Any index from 0 upward within the list is picked by this check.
			if(m_incidentIndex >= 0 && m_incidentIndex < incedents.Count)
			{
				m_incident = incedents[m_incidentIndex];
			}
		}

		if(m_incident != null)
		{
			if( !m_enable )
			{
				m_incident.m_enable = false;
			}
			else
			{
				m_incident.m_enable = true;
            }

		}

        m_finished = true;
    }
}
