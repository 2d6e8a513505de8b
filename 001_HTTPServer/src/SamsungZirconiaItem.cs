/*
 * A menu entry that draws nothing and does nothing when invoked.
 */
using UnityEngine;

public class SamsungZirconiaItem : DebugMenuItem
{
	public SamsungZirconiaItem(IDebugMenu root, string name) : base(root, name)
	{
	}
	
	public override void Draw(float height)
	{
	}
	
	protected override void OnAction()
	{
	}
}
