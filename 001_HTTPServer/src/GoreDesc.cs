/*
 * Value struct of four integer gore settings, copied whole on each assignment.
 */
using UnityEngine;

public struct GoreDesc
{	
	public int m_gore;
	
	public int m_goreHandOfFate;
	
	public int m_maxGoreChain;
	
	public int m_multiGoreCount;
}
