/*
 * Sets the active flag on a target object and, recursively, on every descendant, then finishes in
 * one step.
 */
using UnityEngine;

public class EnableGameObjectAction : ScenrioAction
{
	public GameObject m_targerObject;
	public bool m_enable;

    public override void StartAction()
    {
		if ( SingletonGameObject<QualityManager>.Instance.GetQuality().m_sceneQualityType != QualityManager.QualityType.Low )
		{
		}
		
		EnableChild(m_targerObject, m_enable);

        m_finished = true;
    }


    private void EnableChild(GameObject gameObject, bool enable)
	{
		// A missing object raises an assertion unless the scene quality is Low, then returns
		// without changing anything.
		if(gameObject == null)
		{
			if ( SingletonGameObject<QualityManager>.Instance.GetQuality().m_sceneQualityType != QualityManager.QualityType.Low )
			{
				Assert.Throw("Turned down an object is deleted. Check Scene editor!!!", null);
			}
            return;
		}

        // Each child below is set explicitly too, not only through this parent.
        gameObject.SetActive( enable );

        for (int i = gameObject.transform.childCount, childIndex = 0; childIndex < i; childIndex++)
		{
			EnableChild(gameObject.transform.GetChild(childIndex).gameObject, enable);
		}
	}
}
