/*
 * A menu entry that starts the story through GameManager when chosen.
 */
using UnityEngine;

// play story
public class StoryItem : DebugMenuItem
{
	public StoryItem(IDebugMenu root, string name) : base (root, name){}

	protected override void OnAction()
	{
		GameManager.Instance.PlayStory();	
	}
}
