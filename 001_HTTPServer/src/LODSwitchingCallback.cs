/*
 * Base for components that LODManager notifies with the new index when an object's geometry LOD
 * changes.
 */
using UnityEngine;

public abstract class LODSwitchingCallback : MonoBehaviour
{
	public abstract void SwitchLOD(LODSwitchingCallback.SwitchType type, int lod);

	public enum SwitchType
	{
		ST_GEOMERTY,
		ST_MATERIAL
	}
}
