using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manages effects that colorize crowd if player has done a mortal blow.
/// </summary>
[System.Serializable]
public class GloryCrowdEffectManager : SingletonManual<GloryCrowdEffectManager>
{
	/// <summary>
	/// Distance between player and effect. Closer than this is an effect in.
	/// </summary>
	[SerializeField]
	private float m_distFromPlayerToEffect = 15f;

	/// <summary>
	/// Time between updates (turning on and off effects, etc).
	/// </summary>
	[SerializeField]
	private float m_updateTime = 1f;

	/// <summary>
	/// Stores effects, that are playing now and weren't finished.
	/// </summary>
	Dictionary<GameObject, EffectTimeLimiter> m_playingEffects = new Dictionary<GameObject, EffectTimeLimiter>();

	private float m_currTime = 0f;
	private int m_effectID = -1;

	//Cached objects.
	private GameObject[] m_gloryCrowdEffects;
	private CrowdManager m_crowdManager = null;
	private CharacterHuman m_player = null;

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	public void Init()
	{
		m_gloryCrowdEffects = GameObject.FindGameObjectsWithTag("GloryCrowdEffect");
		m_player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		m_crowdManager = SingletonManual<CrowdManager>.Instance;

		m_effectID = SingletonGameObject<EffectManager>.Instance.GetEffectId("GloryCrowd");
	}

	/// <summary>
	/// DeInitializes this instance.
	/// </summary>
	public void DeInit()
	{
		m_crowdManager = null;
		m_player = null;
	}

	/// <summary>
	/// Called once per update cycle.
	/// </summary>
	public void Tick()
	{
		//Don't use effects if there are no effects attached to this controller.
		if(m_gloryCrowdEffects.Length == 0)
		{
			return;
		}

		// Counts down by frame time. Work runs only when it reaches zero, so the check happens
		// about once per m_updateTime seconds. m_currTime starts at 0, so the first Tick after
		// Init processes at once. Init must run before Tick, because the effect array is only
		// filled there.
		m_currTime -= Time.deltaTime;

		//The system needs update only if a timer is expired.
		if(m_currTime > 0f)
		{
			return;
		}

		m_currTime = m_updateTime;

		//The system processes only when mood of crowd is climber or bloody.
		int mood = m_crowdManager.GetMood();
		bool triumphFirstLevel = m_crowdManager.GetTriumphFirstLevel();
		bool triumphSecondLevel = m_crowdManager.GetTriumphSecondLevel();

		// With no positive mood and no triumph level, tracking is dropped but the effects are not
		// stopped. Every nearby object can then start a new effect on the next active update.
		if(mood <= 0 && triumphFirstLevel == false && triumphSecondLevel == false)
		{
			m_playingEffects.Clear();
			return;
		}

		Vector3 playerPos = m_player.GetPosition();
		// Compares squared lengths to avoid a square root. For example, a 15 m radius becomes 225.
		float distSQ = m_distFromPlayerToEffect * m_distFromPlayerToEffect;

		foreach(GameObject reward in m_gloryCrowdEffects)
		{
			// Finished entries are removed first, so the same object can start a new effect in
			// this same pass.
			if(m_playingEffects.ContainsKey(reward) && m_playingEffects[reward].IsFinished())
			{
				m_playingEffects.Remove(reward);
			}

			Vector3 checkingDist = playerPos - reward.transform.position;
			// Height is ignored, so only the distance along the ground decides.
			checkingDist.y = 0f;
			if(checkingDist.sqrMagnitude < distSQ)
			{
				// Only one tracked effect per crowd object at a time.
				if(m_playingEffects.ContainsKey(reward))
				{
					continue;
				}

				GameObject effect = SingletonGameObject<EffectManager>.Instance.PlayEffect(m_effectID, reward.transform);
				// A null result is not tracked, so the start is retried on the next update.
				if(effect != null)
				{
					m_playingEffects.Add(reward, effect.GetComponent<EffectTimeLimiter>());
				}
			}
		}
	}
}
