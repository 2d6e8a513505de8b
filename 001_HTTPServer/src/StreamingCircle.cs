/*
 * Draws two logo textures about a pivot at the logo's horizontal centre: one squeezed horizontally
 * by a looping curve, the other at normal width. Init turns the screen-fraction rect into pixels
 * and must run before Draw.
 */
using UnityEngine;

[System.Serializable]
public class StreamingCircle
{
	[SerializeField]
	private Texture2D		  m_logoG;
	[SerializeField]
	private Texture2D		  m_logoI;
	[SerializeField]
	private Rect	 		  m_logoPos;
	private Vector2			  m_logoScale;
	private Vector2			  m_logoPivot;
	[SerializeField]
	private AnimationCurve	  m_animationCurve = new AnimationCurve();

	public void Init()
	{
		m_logoPos.Set(m_logoPos.x * Screen.width,
		              m_logoPos.y * Screen.height,
		              m_logoPos.width * Screen.width,
		              m_logoPos.height * Screen.height);
		m_logoPivot.Set(m_logoPos.x + m_logoPos.width / 2f, 1f);
		m_logoScale.y = 1f;
	}
	
	public void DeInit()
	{
		
	}
	
	public void Draw()
	{
		// Taking time modulo the curve's duration loops the animation.
		m_logoScale.x = m_animationCurve.Evaluate(Time.realtimeSinceStartup % Helper.Duration(m_animationCurve));
		GUIUtility.ScaleAroundPivot(m_logoScale, m_logoPivot);
		GUI.DrawTexture(m_logoPos, m_logoI);		
		// ScaleAroundPivot multiplies GUI.matrix, so the reciprocal cancels the first scale and
		// m_logoG is drawn unscaled.
		m_logoScale.x = 1f/m_logoScale.x;
		GUIUtility.ScaleAroundPivot(m_logoScale, m_logoPivot);
		GUI.DrawTexture(m_logoPos, m_logoG);
	}
}
