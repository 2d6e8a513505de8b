/*
 * Plays a clip on an Animation component and finishes once the component stops playing.
 * StartAction plays the named start clip if one is set, or else the default clip, and marks the
 * step started. Update polls isPlaying, and ReInit clears the started flag so the step can run
 * again.
 */
using UnityEngine;

public class AnimationAction : ScenrioAction 
{ 
	[SerializeField] private Animation  m_animation;
	[SerializeField] private string     m_startAnimation = string.Empty;
	private bool			m_started;

	#region Properties
	public Animation Animation
	{
		get
		{
			return m_animation;
		}
		set
		{
			m_animation = value;
		}
	}
	#endregion

	public override void StartAction()
	{
		m_started = true;
		m_finished = false;
		// An empty name selects the component's default clip instead of a named one.
		if (m_startAnimation != string.Empty)
		{
			Animation.Play(m_startAnimation);
		}
		else
		{
			Animation.Play();
		}
			
		// Rewinds the clip just played: the named start animation, or else the default clip.
		if (m_startAnimation != string.Empty)
		{
			Animation[m_startAnimation].time = 0.0f;
		}
		else if (Animation.clip != null)
		{
			Animation[Animation.clip.name].time = 0.0f;
		}
	}

	public override void Update()
	{
		if(m_finished == true)
		{
		    return;
		}

		// Until StartAction runs m_started is false, so an idle animation cannot finish a step
		// that never began.
		if(m_started == true && Animation.isPlaying == false)
		{
			m_finished = true;
		}
	}

	public override void ReInit()
	{
		m_started = false;
		base.ReInit();
	}

	public bool IsStarted()
	{
		return m_started;
	}
}
