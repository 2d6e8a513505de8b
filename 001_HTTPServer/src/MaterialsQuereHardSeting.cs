/*
 * At start, logs the render queue of every listed material. When m_changeQueue is set, it lowers
 * each geometry material's queue so that earlier array entries render earlier.
 */
using System;
using UnityEngine;

public class MaterialsQuereHardSeting : MonoBehaviour
{
	public Material[] m_geometryMaterials;

	public Material[] m_alphaMaterials;

	public bool m_changeQueue = true;

	public int m_changeCount = 100;

	private void Start()
	{
		for (int i = 0; i < this.m_geometryMaterials.Length; i++)
		{
			System.Console.WriteLine("solid {0:d} {1:d}", i, this.m_geometryMaterials[i].renderQueue);
			if (this.m_changeQueue)
			{
				// Example: three materials at queue 2000 become 1850, 1900 and 1950; m_changeCount
				// is not read here.
				this.m_geometryMaterials[i].renderQueue -= (this.m_geometryMaterials.Length - i) * 50;
				System.Console.WriteLine("solid {0:d} {1:d} new", i, this.m_geometryMaterials[i].renderQueue);
			}
		}
		for (int j = 0; j < this.m_alphaMaterials.Length; j++)
		{
			System.Console.WriteLine("alpha {0:d} {1:d}", j, this.m_alphaMaterials[j].renderQueue);
		}
	}

	private void Update()
	{
	}
}
