/*
 * A button that toggles one profiler sample in the profiler's list of samples to show. The
 * constructor reads the starting state from that list only when a profiler instance exists. Each
 * press inserts the sample at the front or removes it, then flips m_enabled.
 */
using System;
using UnityEngine;

public class ProfilerSampleItem : DebugMenuItem
{
	private IGProfiler.Sample m_sample;
	private bool m_enabled;
	
	public ProfilerSampleItem (IDebugMenu root, IGProfiler.Sample sample)
		: base(root, sample + ": ")
	{
		m_sample = sample;
		if (IGProfiler.TryInstance)
		{
			m_enabled = IGProfiler.Instance.GetStaticSamplesToShow ().Contains (m_sample);
		}
	}

	public override void Draw (float height)
	{
		// The label is the name followed by the flag, for example "Sample: True".
		if (GUILayout.Button (Name + m_enabled, GUILayout.Height (height)))
		{
			OnAction ();
		}	
	}
	
	protected override void OnAction ()
	{
		if (m_enabled)
		{
			IGProfiler.Instance.GetStaticSamplesToShow ().Remove (m_sample);
		}
		else
		{
			IGProfiler.Instance.GetStaticSamplesToShow ().Insert (0, m_sample);
		}
		m_enabled = !m_enabled;
	}
}
