/*
 * A debug menu entry that calls the profile's ResetAll when chosen.
 */
using UnityEngine;

public class ResetAllItem : DebugMenuItem
{
	public ResetAllItem(IDebugMenu root, string name) : base(root, name) {}

	protected override void OnAction ()
	{
        Profile.Instance.ResetAll();
    }
}
