/*
 * Flashes random child lightning spots at random intervals. Start caches each child's Light,
 * Animation and AudioSource in lists that share indices. Each time the timer expires, Update
 * switches off the previous light, then lights, animates and sounds a different child and replays
 * a lightning effect at it. Between strikes the current light goes off as soon as its animation
 * stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class Thunderstorm : MonoBehaviour
{
	[SerializeField]
	private float m_minInterval = 1.0f;
	[SerializeField]
	private float m_maxInterval = 2.0f;
	[SerializeField]
	private string m_effectLightningName;

	private GameObject               m_effectLightning;
	private List<Transform>          m_childs;
	private List<Light>              m_childLights;
	private List<Animation>          m_childAnims;
	private List<AudioSource>        m_childAudio;

	/// <summary>
	/// Starts below any Time.time, so the first Update always strikes, which also sets m_prevIndex
	/// before the else branch can read it.
	/// </summary>
	private float                    m_effectTime = -1.0f;
	private int                      m_prevIndex = -1;
	private int                      m_effectId = -1;

	void Start()
	{
		SingletonGameObject<EffectManager>.Instance.CreateEffectGroup(m_effectLightningName, 1, false);
		m_effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_effectLightningName);
		m_childs = new List<Transform>(transform.childCount);
		m_childLights = new List<Light>(transform.childCount);
		m_childAnims = new List<Animation>(transform.childCount);
		m_childAudio = new List<AudioSource>(transform.childCount);
		foreach (Transform childTransform in transform)
		{
			m_childs.Add(childTransform.GetComponent<Transform>());
			m_childLights.Add(childTransform.GetComponent<Light>());
			m_childAnims.Add(childTransform.GetComponent<Animation>());
			m_childAudio.Add(childTransform.GetComponent<AudioSource>());
		}
	}

	void Update()
	{
		if (Time.time > m_effectTime)
		{
			int newIndex = Random.Range(0, m_childs.Count);
			// Avoids striking the same child twice in a row by stepping to the next index with
			// wrap-around. With 4 children a repeat of 3 becomes 0; with one child the index stays
			// 0.
			if (newIndex == m_prevIndex)
			{
				newIndex = (newIndex + 1) % m_childs.Count;
			}
			if (m_prevIndex != -1)
			{
				m_childLights[m_prevIndex].enabled = false;
			}
			m_childLights[newIndex].enabled = true;
			m_childAnims[newIndex].Play();
			m_childAudio[newIndex].Play();
			RunLightningEffect(m_childs[newIndex]);
			m_prevIndex = newIndex;

			// The next strike falls between the two interval values after now, which is 1 to 2
			// seconds by default.
			m_effectTime = Time.time + Random.Range(m_minInterval, m_maxInterval);
		}
		else if (!m_childAnims[m_prevIndex].isPlaying)
		{
			m_childLights[m_prevIndex].enabled = false;
		}
	}

	private void RunLightningEffect(Transform tag)
	{
		// Only one lightning effect from this storm is active at a time, because the previous one
		// is switched off first.
		if (m_effectLightning != null)
		{
			m_effectLightning.SetActive(false);
			m_effectLightning = null;
		}
		m_effectLightning = SingletonGameObject<EffectManager>.Instance.PlayEffect(m_effectId, tag);
		if (m_effectLightning)
		{
			EffectTimeLimiter timeLimiter = m_effectLightning.GetComponent<EffectTimeLimiter>();
			if (timeLimiter)
			{
				// Never disable this effect
				timeLimiter.m_maxTime = float.PositiveInfinity;
			}
		}
	}
}
