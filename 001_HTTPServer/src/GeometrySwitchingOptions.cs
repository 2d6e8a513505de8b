/*
 * Per-object LOD settings: geometry objects indexed by LOD, a maximum visible distance for each,
 * and an optional fixed LOD. LODManager.Register calls Init, which marks the object registered,
 * picks its LOD quality from the serialized iOS and Android tables, and lets QualityManager free
 * unused LOD geometry. OnDestroy deregisters the object only while it is still registered.
 * LODManager.Tick writes m_curentLod and m_curentDist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[AddComponentMenu("Character/GeometrySwitchingOptions")]
public class GeometrySwitchingOptions : MonoBehaviour
{
	public DistanceOptions m_externalDistance;

	public List<float> m_maxVisibleDistance;

	public List<GameObject> m_gameObject;

	public int m_curentLod;

	public float m_curentDist;

	/// <summary>
	/// -1 means no fixed LOD, so LODManager picks the LOD by distance; any value of 0 or more
	/// forces that index active.
	/// </summary>
	private int m_fixedLod = -1;

	[SerializeField]
	private QualityManager.IOSLODQuality[] m_iOSLODQuality;

	[SerializeField]
	private QualityManager.AndroidLODQuality[] m_AndroidLODQuality;

	private QualityManager.LODQuality m_currentLODQuality;

	private bool m_registered;

	public int GetFixedLod()
	{
		return this.m_fixedLod;
	}

	public void SetFixedLod(int lod)
	{
		this.m_fixedLod = lod;
	}

	public void TurnOffFixedLod()
	{
		this.m_fixedLod = -1;
	}

	public List<float> GetDistance()
	{
		return this.m_maxVisibleDistance;
	}

	public List<GameObject> GetObjects()
	{
		return this.m_gameObject;
	}

	private void OnDestroy()
	{
		if (this.IsRegistered())
		{
			SingletonManual<LODManager>.Instance.Deregister(this);
		}
	}

	public QualityManager.LODQuality GetCurrentLODQuality()
	{
		return this.m_currentLODQuality;
	}

	public void Init()
	{
		this.m_registered = true;
		this.m_currentLODQuality = SingletonGameObject<QualityManager>.Instance.GetLODQuality(this.m_iOSLODQuality, this.m_AndroidLODQuality);
		SingletonGameObject<QualityManager>.Instance.FreeUnusedLodGeometry(this);
	}

	public void DeInit()
	{
		this.m_registered = false;
	}

	public bool IsRegistered()
	{
		return this.m_registered;
	}

	[Conditional("UNITY_EDITOR")]
	public void CheckAlliOSPlatform()
	{
		// Compiled only when UNITY_EDITOR is defined. For every Devices enum value, it asserts
		// that some iOS LOD entry has a matching m_generation.
		foreach (int device in Enum.GetValues(typeof(QualityManager.Devices)))
		{
			bool found = false;
			foreach (QualityManager.IOSLODQuality lodQuality in this.m_iOSLODQuality)
			{
				if (device == (int)lodQuality.m_generation)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				Assert.Throw((QualityManager.Devices)device + " not found in IosLodQuality", base.gameObject);
			}
		}
	}
}
