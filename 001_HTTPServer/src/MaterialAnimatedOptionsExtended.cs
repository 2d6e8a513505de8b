/*
 * Same flipbook approach as MaterailAnimatedOptions, with play-once and reverse playback added.
 * Restart can reconfigure it from FSMCrowdMoodState texture settings. The grid uses m_frameWidth
 * and m_frameHeight with no quality scaling. When looping is off, Tick stops at the end and leaves
 * the last offset in place until Restart sets m_run again.
 */
#define MP_CLIENT
using System;
using System.Diagnostics;
using UnityEngine;

public class MaterialAnimatedOptionsExtended : MonoBehaviour
{
	public bool m_loop = true;

	public bool m_revert;

	public int m_frameCount = 1;

	public int m_frameFirst;

	public int m_frameWidth = 1;

	public int m_frameHeight = 1;

	public float m_length = 2f;

	private int m_tilesX;

	private int m_tilesY;

	private float m_playTime;

	private float m_lengthInverted;

	private float m_frameCountF = 1f;

	private int m_frameCountReal = 1;

	/// <summary>
	/// In reverse mode this is one past the last frame of the range.
	/// </summary>
	private int m_revertFrame;

	private bool m_inited;

	private bool m_run = true;

	private Material m_material;

	private Vector2 m_size;

	private Vector2 m_offset;

	public void Restart(FSMCrowdMoodState.FSMTextureSettings settings)
	{
		this.m_revert = settings.m_revert;
		this.m_loop = settings.m_loop;
		this.m_frameFirst = settings.m_frameFirst;
		this.m_frameCount = settings.m_frameCount;
		this.m_length = settings.m_length;
		// Reuses the tile counts from Init, so Restart gives a correct count only after Init has
		// run; it does not set m_inited.
		this.m_frameCountReal = Math.Max(this.m_tilesX * this.m_tilesY - this.m_frameFirst, this.m_frameCount);
		this.m_playTime = 0f;
		this.m_frameCountF = this.m_frameCount;
		this.m_lengthInverted = 1f / this.m_length;
		this.m_revertFrame = this.m_frameFirst + this.m_frameCount;
		this.m_run = true;
	}

	public void SetPlayPercent(float percent)
	{
		this.m_playTime = percent * this.m_length;
	}

	public bool IsInited()
	{
		return this.m_inited;
	}

	[Conditional("MP_CLIENT")]
	private void UpdateMaterialOptions()
	{
		this.m_material = base.renderer.material;
		Texture texture = this.m_material.GetTexture("_MainTex");
		this.m_tilesX = texture.width / this.m_frameWidth;
		this.m_tilesY = texture.height / this.m_frameHeight;
		this.m_size = new Vector2((float)this.m_frameWidth / texture.width, (float)this.m_frameHeight / texture.height);
		this.m_material.SetTextureScale("_MainTex", this.m_size);
		this.m_frameCountReal = Math.Max(this.m_tilesX * this.m_tilesY - this.m_frameFirst, this.m_frameCount);
	}

	public void Init()
	{
		this.UpdateMaterialOptions();
		this.m_playTime = 0f;
		this.m_frameCountF = this.m_frameCount;
		this.m_lengthInverted = 1f / this.m_length;
		this.m_revertFrame = this.m_frameFirst + this.m_frameCount;
		this.m_inited = true;
	}

	[Conditional("MP_CLIENT")]
	public void Tick()
	{
		if (this.m_run)
		{
			this.m_playTime += Time.deltaTime;
			if (this.m_playTime > this.m_length)
			{
				// Without looping, playback stops as soon as time passes the length, and that
				// frame is not redrawn.
				if (!this.m_loop)
				{
					this.m_run = false;
					return;
				}
				while (this.m_playTime > this.m_length)
				{
					this.m_playTime -= this.m_length;
				}
			}
			int frame = (int)(this.m_playTime * this.m_lengthInverted * this.m_frameCountF);
			// The modulus is m_frameCountReal, which can be larger than m_frameCount.
			frame %= this.m_frameCountReal;
			if (!this.m_revert)
			{
				frame += this.m_frameFirst;
			}
			else
			{
				// Example: first frame 4 and count 6 give a reverse frame of 10, so frame 0 maps
				// to 9 and frame 5 maps to 4; m_frameFirst is not added here.
				frame = this.m_revertFrame - frame - 1;
			}
			int column = frame % this.m_tilesX;
			int row = frame / this.m_tilesX;
			this.m_offset.x = column * this.m_size.x;
			this.m_offset.y = 1f - this.m_size.y - row * this.m_size.y;
			this.m_material.SetTextureOffset("_MainTex", this.m_offset);
		}
	}
}
