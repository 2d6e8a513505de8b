/*
 * Promotion panel with a label and a description. Init caches the label's own text as the default
 * description and SetText replaces it. Draw rotates the panel around the screen centre when
 * m_angle is nonzero.
 */
using UnityEngine;
using System;

[Serializable]
public class InAppsPromotionRect : PromotionRect
{
	string m_discriptionText = string.Empty;
	[SerializeField]
	private HUDLabel m_text;

	public override void Init(Atlas atlas)
	{
		base.Init(atlas);
		m_text.Init();
		m_text.CalcFixedFont("8");
		m_discriptionText = m_text.GetText();
	}

	public override void Draw()
	{
		if (m_angle != 0)
		{
			m_pivotPoint.Set((Screen.width / 2.0f), (Screen.height / 2.0f));
			GUIUtility.RotateAroundPivot(m_angle, m_pivotPoint);
			base.Draw();
			m_text.Draw();
			m_text.Draw(m_discriptionText, true);
			GUIUtility.RotateAroundPivot(-m_angle, m_pivotPoint);
		}
		else
		{
			base.Draw();
			m_text.Draw(m_discriptionText, true);
			m_text.Draw();
		}

		m_crossLine.Draw();
	}

	public void SetText(string text)
	{
		m_discriptionText = text;
	}
}
