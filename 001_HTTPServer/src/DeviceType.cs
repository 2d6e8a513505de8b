/*
 * Declares an empty class that has only a parameterless constructor.
 */
using UnityEngine;

public class DeviceType
{
	public DeviceType()
	{
	}
}
