/*
 * Holds two Inspector-assigned GameObject arrays, a general list and a medium-quality list, and
 * returns each through its own getter.
 */
using UnityEngine;

[System.Serializable]
public class QualityController : SingletonManual<QualityController>
{
	[SerializeField]
	private GameObject[] m_unusedObjects;
	[SerializeField]
	private GameObject[] m_unusedObjectsMedium;
	public void Init()
	{}

	public void DeInit()
	{}

	public void Tick()
	{}

	public GameObject[] GetUnusedObjects()
	{
		return m_unusedObjects;
	}
		
	public GameObject[] GetUnusedObjectsForMedium()
	{
		return m_unusedObjectsMedium;
	}
}
