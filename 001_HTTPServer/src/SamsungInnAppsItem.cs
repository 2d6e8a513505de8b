/*
 * A button that toggles SamsungInApps.DeveloperFlag between 0 and 1. Its label reads Release for 0
 * and Debug otherwise.
 */
using UnityEngine;

public class SamsungInnAppsItem : DebugMenuItem
{
	private int m_devFlag;

	public SamsungInnAppsItem(IDebugMenu root, string name) : base(root, name)
	{
		m_devFlag = SamsungInApps.DeveloperFlag;
	}

	public override void Draw(float height)
	{
		Name = string.Format("SamsungFlag from '{0}'", m_devFlag == 0 ? "Release" : "Debug");
		base.Draw(height);;
	}
	
	protected override void OnAction()
	{
		// Incrementing and then taking modulo 2 flips 0 to 1 and 1 to 0.
		m_devFlag++;
		m_devFlag %= 2;
		SamsungInApps.DeveloperFlag = m_devFlag;
	}

}
