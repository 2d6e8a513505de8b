/*
 * Destroys the target object in one step, first letting any ResourceUnloader on it unload its
 * resources.
 */
using UnityEngine;

public class DestroyObjectAction : ScenrioAction
{
	public GameObject m_targerObject;

    public override void StartAction()
    {
	    ResourceUnloader unloader = m_targerObject.GetComponent<ResourceUnloader>();
	    if( unloader != null )
	    {
		    unloader.Unload();
	    }

	    Destroy(m_targerObject);

	    m_finished = true;
    }
}
