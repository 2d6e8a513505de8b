/*
 * Sets the trigger's enable flag and finishes at once; GetObject exposes that trigger.
 */
using UnityEngine;

public class EnableTriggerAction : ScenrioAction
{
	public Trigger m_trigger;

    public override UnityEngine.Component GetObject()
    {
        return m_trigger;
    }

    public override void StartAction()
	{
	    m_trigger.m_enable = true;
		
		m_finished = true;
    }
}
