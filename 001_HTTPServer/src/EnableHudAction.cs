/*
 * Enables or disables the whole HUD through HudManager according to m_enable, then finishes at
 * once.
 */
using UnityEngine;

public class EnableHudAction : ScenrioAction
{
	public bool m_enable;

    public override void StartAction()
    {
	    if(m_enable == true)
	    {
            SingletonManual<HudManager>.Instance.Enable();
	    }
	    else
	    {
            SingletonManual<HudManager>.Instance.Disable();
	    }

	    m_finished = true;
    }
}
