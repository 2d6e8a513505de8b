/*
 * Adds one extra label to the advertisement popup; the label is set up after the base Init and
 * drawn over the popup only while it is visible.
 */
using UnityEngine;

public class ThumzapActionScreen : BaseActionsScreen<ThumzapActionScreen>
{
	[SerializeField] private HUDLabel m_textForGetButton = null;

	protected override void Init()
	{
		base.Init();
		m_textForGetButton.Init();
	}
	
	public override void Draw()
	{
		base.Draw();
		
		if (!m_visible)
			return;
		
		m_textForGetButton.Draw();
	}
}
