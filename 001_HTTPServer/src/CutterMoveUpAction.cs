/*
 * Moves a cutter up and finishes in the same call. The cutter comes from the object itself or,
 * failing that, from its RespawnCutter. GetObject exposes the same cutter, which is null if
 * neither is present.
 */
using UnityEngine;

using Object = UnityEngine.Object;

public class CutterMoveUpAction : ScenrioAction
{
	[SerializeField] private GameObject m_cutter;

    public override UnityEngine.Component GetObject()
    {
        return GetCutter();
    }

    public override void StartAction()
    {
		GetCutter().MoveUp();

	    m_finished = true;
    }

	private Cutter GetCutter()
	{
		Cutter cutterComponent =  m_cutter.GetComponent<Cutter>();

		if( cutterComponent == null)
		{
			RespawnCutter respawn =  m_cutter.GetComponent<RespawnCutter>();
			if(respawn != null)
			{
				cutterComponent = respawn.m_cutter;
			}
		}

		return cutterComponent;
	}
}
