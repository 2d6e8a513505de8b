/*
 * Plays a flipbook animation on the renderer's material. It sets the texture scale to one frame
 * and, on each Tick, moves the texture offset to the current frame. Init must run before Tick,
 * because it builds the frame grid from the texture and caches 1/m_length. MP_CLIENT is defined at
 * the top of the file, so the Conditional methods stay compiled. Play time loops over m_length,
 * and Restart or SetPlayPercent move it.
 */
#define MP_CLIENT
using System;
using System.Diagnostics;
using UnityEngine;

public class MaterailAnimatedOptions : MonoBehaviour
{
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

	private bool m_inited;

	private Material m_material;

	private Vector2 m_size;

	private Vector2 m_offset;

	public void Restart()
	{
		this.m_playTime = 0f;
	}

	public void SetPlayPercent(float percent)
	{
		// Multiplies by the length, so percent is converted to seconds.
		this.m_playTime = percent * this.m_length;
	}

	public bool IsInited()
	{
		return this.m_inited;
	}

	public void Init()
	{
		this.UpdateMaterialOptions();
		this.m_playTime = 0f;
		this.m_frameCountF = this.m_frameCount;
		this.m_lengthInverted = 1f / this.m_length;
		this.m_inited = true;
	}

	[Conditional("MP_CLIENT")]
	public void UpdateMaterialOptions()
	{
		this.m_material = base.renderer.material;
		int frameWidth = this.m_frameWidth;
		int frameHeight = this.m_frameHeight;
		// High-quality textures are larger by a factor that QualityManager finds from the base
		// name with its suffixes stripped. Frame pixel sizes are scaled by the same factor, so the
		// grid layout stays the same; for example, 64-pixel frames at scale 2 become 128.
		if (SingletonGameObject<QualityManager>.Instance.GetQuality().m_highMaterial)
		{
			string text = this.m_material.mainTexture.name;
			text = text.DeleteSuffix("(Instance)");
			text = text.DeleteSuffix("_H");
			text = text.DeleteSuffix("_L");
			int textureScale = SingletonGameObject<QualityManager>.Instance.GetTextureScale(text);
			frameWidth *= textureScale;
			frameHeight *= textureScale;
		}
		Texture texture = this.m_material.GetTexture("_MainTex");
		// Integer division drops any partial column or row.
		this.m_tilesX = texture.width / frameWidth;
		this.m_tilesY = texture.height / frameHeight;
		this.m_size = new Vector2((float)frameWidth / texture.width, (float)frameHeight / texture.height);
		this.m_material.SetTextureScale("_MainTex", this.m_size);
		// Example: a 4x4 grid with first frame 2 and count 8 gives max(14, 8) = 14; Tick uses this
		// as a modulus.
		this.m_frameCountReal = Math.Max(this.m_tilesX * this.m_tilesY - this.m_frameFirst, this.m_frameCount);
	}

	[Conditional("MP_CLIENT")]
	public void Tick()
	{
		this.m_playTime += Time.deltaTime;
		if (this.m_playTime > this.m_length)
		{
			while (this.m_playTime > this.m_length)
			{
				this.m_playTime -= this.m_length;
			}
		}
		// Example: length 2, count 8 and time 0.6 give 0.6 * 0.5 * 8 = 2.4, which becomes frame 2
		// before the first-frame offset is added.
		int frame = (int)(this.m_playTime * this.m_lengthInverted * this.m_frameCountF);
		frame %= this.m_frameCountReal;
		frame += this.m_frameFirst;
		int column = frame % this.m_tilesX;
		int row = frame / this.m_tilesX;
		this.m_offset.x = column * this.m_size.x;
		// UV origin is at the bottom, but row 0 is the top row, so y = 1 - size.y * (row + 1);
		// with 4 rows and row 1, y is 0.5.
		this.m_offset.y = 1f - this.m_size.y - row * this.m_size.y;
		this.m_material.SetTextureOffset("_MainTex", this.m_offset);
	}
}
