/*
 * Fades the HUD black screen in or out at m_smoothSpeed and finishes when the fade is done. With
 * m_enable set it waits until the screen is fully filled; otherwise it disables the screen with
 * m_minTime and waits until the screen no longer waits out that minimum time.
 */
using UnityEngine;

public class BlackScreenAction : ScenrioAction 
{
    [SerializeField] private bool m_enable = true;
    [SerializeField] private float m_smoothSpeed = 3.0f;
    [SerializeField] private float m_minTime = 3.0f;

	public override void Init()
	{
	}

    public override void StartAction()
    {
		if (m_enable == true)
		{
            SingletonManual<HudManager>.Instance.GetBlackScreen().Enable(m_smoothSpeed);
		}
		else
		{
            SingletonManual<HudManager>.Instance.GetBlackScreen().Disable(m_smoothSpeed, m_minTime);
		}
    }

    public override void Update()
    {
        if (m_enable == true)
        {
            if (SingletonManual<HudManager>.Instance.GetBlackScreen().IsFullFilled() == true)
            {
                m_finished = true;
            }
        }
        else
        {
            if (SingletonManual<HudManager>.Instance.GetBlackScreen().IsWaitingMinTime() == false)
            {
                m_finished = true;
            }
        }
    }
}
