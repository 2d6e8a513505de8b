/*
 * A button that shows the profiler's IsVisible result after its name. Pressing it runs an action
 * that does nothing.
 */
using UnityEngine;

public class ProfilerVisibleItem : DebugMenuItem
{
	public ProfilerVisibleItem (IDebugMenu root, string name) : base (root, name){}
	
	public override void Draw (float height)
	{
		if (GUILayout.Button (Name + ": " + IGProfiler.Instance.IsVisible (), GUILayout.Height (height)))
		{
			OnAction ();
		}
	}
	
	protected override void OnAction ()
	{
	}
}
