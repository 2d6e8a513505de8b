/*
 * Per-LOD maximum visible distances; LODManager uses this list instead of an object's own list
 * when it is assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class DistanceOptions : MonoBehaviour
{
	public List<float> m_maxVisibleDistance;
}
