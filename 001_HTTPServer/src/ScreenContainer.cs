/*
 * Asset holding the ordered pre-level pages that PregameMacler loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenContainer : ScriptableObject
{
	[SerializeField]
	private List<MaclerMessage> m_maclerMessages;
	
	public List<MaclerMessage> GetMaclerMessages()
	{
		return m_maclerMessages;
	}
}
