/*
 * Draws a label's text rotated by a serialized angle about the center of its rect.
 */
using System;
using UnityEngine;

[Serializable]
public class HUDRotateLabel : HUDLabel {

	[SerializeField]
	private float m_angle;

	public override void Draw(string msg, bool useSetFont = true)
	{
		if (m_angle % 360 != 0)
		{
			Vector2 pivotPoint = new Vector2();
			Rect rect = GetRect();
			pivotPoint.Set(rect.x + rect.width / 2.0f, rect.y + rect.height / 2.0f);
			GUIUtility.RotateAroundPivot(m_angle, pivotPoint);
			base.Draw(msg, useSetFont);
			// Rotating back by the same angle undoes the first rotation, so GUI drawing after this
			// label is not rotated.
			GUIUtility.RotateAroundPivot(-m_angle, pivotPoint);
		}
		else
		{
			base.Draw(msg, useSetFont);
		}
	}

}
