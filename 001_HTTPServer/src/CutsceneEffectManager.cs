/*
 * Each frame, deactivates every configured effect whose limiter has a positive maximum time and
 * reports itself finished.
 */
using UnityEngine;

public class CutsceneEffectManager : MonoBehaviour
{
	[SerializeField]
	private EffectTimeLimiter[] m_limiters = null;

	private void Update()
	{
		foreach(EffectTimeLimiter limiter in m_limiters)
		{
			if(limiter.m_maxTime > 0 && limiter.IsFinished())
			{
				limiter.gameObject.SetActive(false);
			}
		}
	}
}
