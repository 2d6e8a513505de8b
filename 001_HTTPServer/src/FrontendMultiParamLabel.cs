/*
 * Adds three configured colors to a multi-part HUD label and fills its five parts as shop lines,
 * coloring the change value by its sign.
 */
using System;
using UnityEngine;

[Serializable]
public class FrontendMultiParamLabel : HUDMultiParamLabel
{
	[SerializeField]
	private Color m_normalColor;
	[SerializeField]
	private Color m_goodColor;
	[SerializeField]
	private Color m_badColor;

	public FrontendMultiParamLabel()
	{
	}

	/// <summary>
	/// Copies the colors after the base copy, so a copy keeps the same color scheme.
	/// </summary>
	public FrontendMultiParamLabel(FrontendMultiParamLabel source) : base(source)
	{
		this.m_normalColor = source.m_normalColor;
		this.m_goodColor = source.m_goodColor;
		this.m_badColor = source.m_badColor;
	}

	public void SetBadColor(int index)
	{
		this.m_paramLabels[index].SetColor(this.m_badColor);
	}

	public void SetGoodColor(int index)
	{
		this.m_paramLabels[index].SetColor(this.m_goodColor);
	}

	public void SetNormalColor(int index)
	{
		this.m_paramLabels[index].SetColor(this.m_normalColor);
	}

	/// <summary>
	/// Parts are name, power, "(", signed delta and ")". A delta of 5 with percent gives "+5%" in
	/// the good color, -2.5 gives "-2.5" in the bad color, and zero leaves the color of part 3 as
	/// it was.
	/// </summary>
	public void SetShopLine(string name, string power, float delta, bool percent)
	{
		string text = string.Empty;
		if (delta > 0f)
		{
			text = "+";
			this.SetGoodColor(3);
		}
		else if (delta < 0f)
		{
			this.SetBadColor(3);
		}
		text = text + delta + ((!percent) ? string.Empty : "%");
		this.SetTextLine(new string[]
		{
			name,
			power,
			"(",
			text,
			")"
		});
	}

	/// <summary>
	/// Blanks the last three parts so that no bracketed delta shows.
	/// </summary>
	public void SetShopLinePotion(string name, string repair)
	{
		this.SetTextLine(new string[]
		{
			name,
			repair,
			string.Empty,
			string.Empty,
			string.Empty
		});
	}

	/// <summary>
	/// Clears every part's text and returns each part to the normal color.
	/// </summary>
	public void Reset()
	{
		foreach (HUDLabel current in this.m_paramLabels)
		{
			current.SetText(string.Empty, false);
			current.SetColor(this.m_normalColor);
		}
	}
}
