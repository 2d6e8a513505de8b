/*
 * Keeps an animation clip on another object in step with a sprite-sheet material animation. Update
 * advances its own play time and wraps it to the plane's m_length. On a geometry LOD switch,
 * SwitchLOD restarts the named clip and gives the same normalized position to both the clip and
 * the plane. Start, Restart and SetPlayPercent each refresh the cached inverse length.
 */
using UnityEngine;

public class AnimationSync : LODSwitchingCallback
{
	public GameObject m_animatedObj;

	public MaterailAnimatedOptions m_animatedPlane;

	public string m_animationName;

	private float m_playTime;

	private float m_lengthInv;

	public void Restart()
	{
		this.m_lengthInv = 1f / this.m_animatedPlane.m_length;
		this.m_playTime = 0f;
	}

	public void SetPlayPercent(float percent)
	{
		this.m_lengthInv = 1f / this.m_animatedPlane.m_length;
		// Stores percent times the length.
		this.m_playTime = percent * this.m_animatedPlane.m_length;
	}

	private void Start()
	{
		this.m_lengthInv = 1f / this.m_animatedPlane.m_length;
		this.m_playTime = 0f;
	}

	public override void SwitchLOD(LODSwitchingCallback.SwitchType type, int lod)
	{
		if (type != LODSwitchingCallback.SwitchType.ST_GEOMERTY)
		{
			return;
		}
		// Play returns false when the clip cannot be played, and normalizedTime is set only when
		// it succeeds; for example, play time 1.5 with length 2 gives 0.75.
		if (this.m_animatedObj.animation.Play(this.m_animationName))
		{
            this.m_animatedObj.animation[this.m_animationName].normalizedTime = this.m_playTime * this.m_lengthInv;
		}
		this.m_animatedPlane.SetPlayPercent(this.m_playTime * this.m_lengthInv);
	}

	private void Update()
	{
		this.m_playTime += Time.deltaTime;
		if (this.m_playTime > this.m_animatedPlane.m_length)
		{
			// This wraps by whole lengths and needs a positive m_length; for example, length 2 and
			// time 4.3 gives 2.3 and then 0.3.
			while (this.m_playTime > this.m_animatedPlane.m_length)
			{
				this.m_playTime -= this.m_animatedPlane.m_length;
			}
		}
	}
}
