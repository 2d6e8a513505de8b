/*
 * Forwards each collider entering or leaving this trigger to EventTrigger, passing true on enter
 * and false on exit.
 */
using UnityEngine;

public class DisableBoosterTrigger : MonoBehaviour
{
	public System.Action<Collider,bool> EventTrigger;

	public void Init(){ }

    void OnTriggerEnter(Collider other)
    {
		EventTrigger.SafeInvoke(other, true);
    }

    void OnTriggerExit(Collider other)
    {
		EventTrigger.SafeInvoke(other, false);
    }

	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "icon_trigger.tga");
	}
}
