/*
 * Animates a Light every frame. In sine mode, or when there are no keys, intensity oscillates
 * around m_intensityAverage by m_intensityRadius over m_period seconds. Otherwise it cycles
 * through m_keys, blending each key toward the next by the elapsed fraction of the key's length.
 * The blended intensity, colour and position are added to the light values captured in Start.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightDynamicController : MonoBehaviour
{
	[Serializable]
	public class KeyFrame
	{
		/// <summary>
		/// Holds 1/m_length and is valid only after UpdateCache; Start caches key 0, and Update
		/// caches each key it enters.
		/// </summary>
		private float m_lengthInverted;

		public float m_length = 0.1f;

		public float m_intensityShift = 10f;

		public Color m_color = Color.white;

		public Vector3 m_shift = Vector3.zero;

		public void UpdateCache()
		{
			this.m_lengthInverted = 1f / this.m_length;
		}

		public float GetInvertedLength()
		{
			return this.m_lengthInverted;
		}
	}

	public bool m_sin;

	public LightDynamicController.KeyFrame[] m_keys;

	public float m_period = 4f;

	public float m_intensityAverage = 1.05f;

	public float m_intensityRadius = 0.7f;

	private int m_activeFrame;

	private Light m_light;

	private float m_timePassed;

	private LightDynamicController.KeyFrame m_startOptions = new LightDynamicController.KeyFrame();

	private LightDynamicController.KeyFrame m_curentChange = new LightDynamicController.KeyFrame();

	private void Start()
	{
		this.m_timePassed = 0f;
		this.m_light = base.transform.GetComponent<Light>();
		this.m_activeFrame = 0;
		this.m_startOptions.m_intensityShift = this.m_light.intensity;
		this.m_startOptions.m_color = this.m_light.color;
		this.m_startOptions.m_shift = this.m_light.transform.position;
		if (this.m_keys.Length > 0)
		{
			this.m_keys[this.m_activeFrame].UpdateCache();
		}
	}

	private void Update()
	{
		this.m_timePassed += Time.deltaTime;
		if (this.m_sin || this.m_keys.Length == 0)
		{
			// Example: with period 4 at time 1, sin(pi/2) is 1, so intensity is 1.05 + 0.7 = 1.75.
			this.m_light.intensity = this.m_intensityAverage + (float)Math.Sin((double)(this.m_timePassed / this.m_period * 3.14159274f * 2f)) * this.m_intensityRadius;
			return;
		}
		// Keeps the index in range if m_keys has fewer entries than the stored index.
		if (this.m_activeFrame >= this.m_keys.Length)
		{
			this.m_activeFrame = 0;
		}
		// Subtracts whole key lengths and needs positive lengths; one large deltaTime can pass
		// several keys in a single frame.
		while (this.m_timePassed > this.m_keys[this.m_activeFrame].m_length)
		{
			this.m_timePassed -= this.m_keys[this.m_activeFrame].m_length;
			this.m_activeFrame++;
			if (this.m_activeFrame >= this.m_keys.Length)
			{
				this.m_activeFrame = 0;
			}
			this.m_keys[this.m_activeFrame].UpdateCache();
		}
		LightDynamicController.KeyFrame currentFrame = this.m_keys[this.m_activeFrame];
		// After the last key, the next key wraps to the first, so the cycle loops smoothly.
		LightDynamicController.KeyFrame nextFrame = this.m_keys[(this.m_activeFrame + 1 >= this.m_keys.Length) ? 0 : (this.m_activeFrame + 1)];
		// After the loop, the time left is at most the key's length, so factor lies in [0,1].
		// Example: length 0.1 and time 0.025 gives 0.25, so the result is 75% current plus 25%
		// next.
		float factor = this.m_timePassed * this.m_keys[this.m_activeFrame].GetInvertedLength();
		this.m_curentChange.m_color = nextFrame.m_color * factor + currentFrame.m_color * (1f - factor);
		this.m_curentChange.m_shift = nextFrame.m_shift * factor + currentFrame.m_shift * (1f - factor);
		this.m_curentChange.m_intensityShift = nextFrame.m_intensityShift * factor + currentFrame.m_intensityShift * (1f - factor);
		// Key values are offsets added to the startup values, not absolute values; the default
		// m_intensityShift of 10 adds 10 to the start intensity.
		this.m_light.intensity = this.m_startOptions.m_intensityShift + this.m_curentChange.m_intensityShift;
		this.m_light.color = this.m_startOptions.m_color + this.m_curentChange.m_color;
		this.m_light.transform.position = this.m_startOptions.m_shift + this.m_curentChange.m_shift;
	}
}
