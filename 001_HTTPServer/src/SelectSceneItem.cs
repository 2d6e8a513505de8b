/*
 * A menu entry that loads the scene matching its own name. It uses GameManager's level index when
 * the name is listed, and otherwise loads by name through LoadingScreen.
 */
using UnityEngine;

public class SelectSceneItem : DebugMenuItem 
{
	public SelectSceneItem(IDebugMenu root, string name) : base(root, name) {}

	protected override void OnAction ()
	{
		// FindIndex returns -1 when no listed scene equals Name.
		int index = GameManager.Instance.GetScenes().FindIndex(delegate(string i) { return i == Name; });
		if (index != -1)
		{
			GameManager.Instance.PlayLevel(index, false);
		}
		else
		{
			LoadingScreen.Instance.Load(Name);
		}
	}
}
