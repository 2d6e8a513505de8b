/*
 * Central list of GeometrySwitchingOptions. Init registers every instance found in the scene, and
 * Register and Deregister keep the list and each object's registered flag in sync. Each Tick
 * measures every active object's distance to the main camera. It then enables at most one LOD
 * object per entry, disables the others, and tells a LODSwitchingCallback on the same GameObject
 * when the chosen index changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LODManager : SingletonManual<LODManager>
{
	private List<GeometrySwitchingOptions> m_geometryObjs = new List<GeometrySwitchingOptions>();

	public void Init()
	{
		foreach (GeometrySwitchingOptions geom in Utils.GetAllComponentsInScene<GeometrySwitchingOptions>())
		{
			this.Register(geom);
		}
	}

	public void DeInit()
	{
		// Deregister removes the head on each pass, so the loop drains the list without changing
		// it under a foreach.
		while (this.m_geometryObjs.Count != 0)
		{
			this.Deregister(this.m_geometryObjs[0]);
		}
		this.m_geometryObjs.Clear();
	}

	public void Register(GeometrySwitchingOptions geom)
	{
		this.m_geometryObjs.Add(geom);
		geom.Init();
	}

	public void Deregister(GeometrySwitchingOptions geom)
	{
		this.m_geometryObjs.Remove(geom);
		geom.DeInit();
	}

	public void Tick()
	{
		List<QualityManager.AssetsQuality> m_assetsQuality = SingletonGameObject<QualityManager>.Instance.GetQuality().m_assetsQuality;
		// Finds the Character asset-quality entry; its m_lodNumber decides whether objects with a
		// fixed LOD are processed.
		int j = m_assetsQuality.FindIndex((QualityManager.AssetsQuality aq) => aq.m_assetType == QualityManager.AssetType.Character);
		Vector3 position = SingletonManual<CameraManager>.Instance.GetMainCamera().transform.position;
		for (int k = 0; k < this.m_geometryObjs.Count; k++)
		{
			GeometrySwitchingOptions geometrySwitchingOptions = this.m_geometryObjs[k];
			if (Helper.activeInHierarchy(geometrySwitchingOptions.gameObject))
			{
				// An object is skipped only when the character LOD number is -1 and the object has
				// a fixed LOD.
				if (m_assetsQuality[j].m_lodNumber != -1 || geometrySwitchingOptions.GetFixedLod() == -1)
				{
					float magnitude = (geometrySwitchingOptions.transform.position - position).magnitude;
					geometrySwitchingOptions.m_curentDist = magnitude;
					bool lodFound = false;
					// An assigned external DistanceOptions takes precedence over the object's own
					// distance list.
					List<float> list = (!(geometrySwitchingOptions.m_externalDistance == null)) ? geometrySwitchingOptions.m_externalDistance.m_maxVisibleDistance : geometrySwitchingOptions.m_maxVisibleDistance;
					// Only indices present in both lists are handled; extra entries in either list
					// are left untouched.
					int lodCount = Math.Min(list.Count, geometrySwitchingOptions.m_gameObject.Count);
					int fixedLod = geometrySwitchingOptions.GetFixedLod();
					for (int l = 0; l < lodCount; l++)
					{
						// Example: with distances [10, 30, 60] and the camera 25 away, index 0
						// fails, index 1 turns on, and index 2 turns off because a LOD is already
						// found. Beyond 60, all LODs turn off.
						bool isActive = fixedLod == l || (fixedLod < 0 && list[l] > magnitude && !lodFound);
						if (geometrySwitchingOptions.m_gameObject[l] != null)
						{
							geometrySwitchingOptions.m_gameObject[l].SetActive(isActive);
						}
						if (isActive)
						{
							lodFound = true;
							// The callback fires only on a change; if no LOD is active,
							// m_curentLod keeps its old value.
							if (geometrySwitchingOptions.m_curentLod != l)
							{
								LODSwitchingCallback lodswitchingCallback = geometrySwitchingOptions.gameObject.GetComponent<LODSwitchingCallback>();
								if (lodswitchingCallback != null)
								{
									lodswitchingCallback.SwitchLOD(LODSwitchingCallback.SwitchType.ST_GEOMERTY, l);
								}
							}
							geometrySwitchingOptions.m_curentLod = l;
						}
					}
				}
			}
		}
	}
}
