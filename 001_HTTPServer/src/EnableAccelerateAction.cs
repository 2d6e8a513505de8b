/*
 * Turns the accelerate control on the HUD tip buttons on or off, then finishes.
 */
using UnityEngine;

public class EnableAccelerateAction : ScenrioAction
{
	[SerializeField]
	private bool		m_enable;

	public override void StartAction()
	{
		SingletonManual<HudManager>.Instance.m_tipButtons.SetAccelerate( m_enable );

		m_finished = true;
	}
}
