/*
 * A GUI element that, when visible, draws its texture over its computed screen rect. It can use
 * the default scale mode, a given scale mode, or draw inside a clipping group.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FEImage : SimpleGUIElement
{
	public FEImage()
	{
	}

	public FEImage(FEImage feImage) : base(feImage)
	{
	}

	public override void Draw()
	{
		if (!base.IsVisible())
		{
			return;
		}
		base.Draw();
		UnityEngine.GUI.DrawTexture(this.m_concreteFieldPlacement, this.m_image);
	}

	public void Draw(UnityEngine.ScaleMode scaleMode)
	{
		if (!base.IsVisible())
		{
			return;
		}
		base.Draw();
		UnityEngine.GUI.DrawTexture(this.m_concreteFieldPlacement, this.m_image, scaleMode);
	}

	public void DrawByrectGroup(UnityEngine.Rect rect)
	{
		if (!base.IsVisible())
		{
			return;
		}
		base.Draw();
		// Inside the group, placement is relative to the group's origin and drawing is clipped to
		// the group rect. FEProgressBar relies on this to show only part of its fill image.
		UnityEngine.GUI.BeginGroup(rect);
		UnityEngine.GUI.DrawTexture(this.m_concreteFieldPlacement, this.m_image);
		UnityEngine.GUI.EndGroup();
	}
}
