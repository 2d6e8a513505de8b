/*
 * A menu entry that resets story progress and then saves all profile data.
 */
using UnityEngine;

public class StoryResetItem : DebugMenuItem
{
	public StoryResetItem(IDebugMenu root, string name) : base (root, name){}

	protected override void OnAction ()
	{
		Profile.Instance.GetStoryProgress ().Reset ();
		Profile.Instance.SaveAll();
	}
}
