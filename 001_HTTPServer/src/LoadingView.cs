/*
 * A loading view that draws its listed image and label, then draws a second image stretched
 * horizontally by an animation curve. The curve loops over real time, giving a pulsing width
 * around the image's own centre.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LoadingView : View
{
	[UnityEngine.SerializeField]
	private FEImage m_logG;

	[UnityEngine.SerializeField]
	private FEImage m_logI;

	[UnityEngine.SerializeField]
	private FELabel m_infoLabel;

	[UnityEngine.SerializeField]
	private AnimationCurve m_animationCurve;

	private Rect m_animationPosRect;
	private Vector2 m_vect1 = Vector2.zero;
	private Vector2 m_vect2 = Vector2.zero;
	
	protected override void ElementsSetup()
	{
		// m_logI stays out of the lists; Init and Draw handle it directly so it can be scaled.
		this.m_imagesList.Add(this.m_logG); 
		this.m_labelsList.Add(this.m_infoLabel);
		base.ElementsSetup();
	}

	public override void Init()
	{
		base.Init();
		this.m_logI.Init();
		this.m_animationPosRect = this.m_logI.GetConcreteFieldPlacement();
	}

	public override void Draw()
	{
		base.Draw();
		// Wrapping real time by the curve's duration repeats the animation. A curve value of 0.5
		// draws the image at half width around its centre.
		float x = this.m_animationCurve.Evaluate(Time.realtimeSinceStartup % Helper.Duration(this.m_animationCurve));
		Matrix4x4 matrix = GUI.matrix;
		m_vect1.Set(x,  1);
		m_vect2.Set(this.m_animationPosRect.x + this.m_animationPosRect.width / 2f, 1);
		GUIUtility.ScaleAroundPivot(m_vect1, m_vect2);
		this.m_logI.SetConcreteFieldPlacement(this.m_animationPosRect);
		this.m_logI.Draw();
		m_vect1.Set(1 / x, 1);
		m_vect2.Set(this.m_animationPosRect.x + this.m_animationPosRect.width / 2f, 1);
		GUIUtility.ScaleAroundPivot(m_vect1, m_vect2 );
		// Restoring the saved matrix keeps later GUI drawing unscaled.
		GUI.matrix = matrix;
	}
}
