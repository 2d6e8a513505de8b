/*
 * Crossfades two audio sources over m_duration seconds, lowering one while raising the other. At
 * the end it stops the first source and finishes.
 */
using UnityEngine;

public class FadeSoundAction : ScenrioAction
{
	public AudioSource m_soundFrom;
	public AudioSource m_soundTo;

	public float m_duration;
	private float m_startTime;
	private float m_endTime;

    public override void StartAction()
    {
        m_startTime 	= Time.time;
        m_endTime		= m_startTime + m_duration;
    }

    public override void Update()
	{
		if(Time.time < m_endTime)
		{
			// t is elapsed time over duration; for example, 1 s into a 4 s fade gives 0.25, so the
			// old source plays at 0.75 and the new one at 0.25.
			float t = (Time.time - m_startTime)/ m_duration;  
			UpdateFrom(t);
			UpdateTo(t);
		}
		else
		{
			EndFrom();
			EndTo();
			m_finished = true;
		}
    }

	private void UpdateFrom(float i)
	{		
		if(m_soundFrom != null)
		{
			m_soundFrom.volume = 1 - i;
		}
	}

	private void UpdateTo(float i)
	{
		if(m_soundTo != null)
		{
			m_soundTo.volume = i;
		}
	}

	private void EndFrom()
	{
		if(m_soundFrom != null)
		{
			m_soundFrom.volume = 0.0f;
			m_soundFrom.Stop();
		}
	}
	
	private void EndTo()
	{
		if(m_soundTo != null)
		{
			m_soundTo.volume = 1;
		}
	}
}
