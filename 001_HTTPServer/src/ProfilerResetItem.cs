/*
 * A debug menu entry whose action does nothing when chosen.
 */
using UnityEngine;

public class ProfilerResetItem : DebugMenuItem
{
	public ProfilerResetItem(IDebugMenu root, string name) : base (root, name){}
	
	protected override void OnAction()
	{
	}
}
