/*
 * Rule that, at most once per m_updateTime seconds, finds the character nearest to the lion on the
 * horizontal plane, skipping any whose type is in m_ignoreTypes. It fires when that character is
 * within m_roarDistance. On firing it also hands that character to the Distributor as the lion's
 * target, if the controller's aggression is above zero and locking is allowed. The trigger stays
 * set until the rule is activated or deactivated again.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Diagnostics;

[System.Serializable]
public class FSMLionDistanceRule : FSMRule
{
    bool m_triggered;

    [SerializeField]
    Character.Type[] m_ignoreTypes;

    [SerializeField]
    float m_updateTime = 1f;

    /// <summary>
    /// Starts at -1 and is reset to -1 by SetActive, so the first Tick scans at once instead of
    /// waiting.
    /// </summary>
    float m_currentTime = -1f;

    [SerializeField]
    float m_roarDistance = 5f;

    /// <summary>
    /// Set from outside through CanLock. When false, the rule still fires but leaves the target
    /// unchanged.
    /// </summary>
    bool m_canLock = true;

    public FSMLionDistanceRule() {}
    public FSMLionDistanceRule(string name) : base(name) {}

	public override void SetActive (bool active, FSMState state)
	{
		base.SetActive (active, state);
		m_triggered = false;
		m_currentTime = -1f;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return m_triggered;
    }

    [Conditional ("UNITY_EDITOR")]
    void DrawRadius()
    {

        Quaternion rot = Quaternion.LookRotation (new Vector3 (90, 0, 0));
    }

    public void CanLock(bool canlock)
	{
		m_canLock = canlock;
	}

    public override void Tick(FSMState state, float delta)
    {
        base.Tick(state, delta);

        {
            m_currentTime -= delta;

            if (m_currentTime > 0f)
            {
                return;
            }

            // With the default 1 second, the next scan runs on the first tick whose accumulated
            // delta brings the countdown to zero or below.
            m_currentTime = m_updateTime;

            Vector3 lionPos = state.GetCallback().GetChar().GetPosition();
            lionPos.y = 0;

            float minDistance = float.MaxValue;
            Character target = null;

            List<Character> chars = SingletonManual<CharacterManager>.Instance.GetCharacters();

            foreach (Character enemy in chars)
            {
                bool ignore = false;
                foreach (Character.Type ignoreType in m_ignoreTypes)
                {
                    if (ignoreType == enemy.GetCharacterType())
                    {
                        ignore = true;
                        break;
                    }
                }

                if (ignore)
                {
                    continue;
                }

                Vector3 position = enemy.GetPosition();
                position.y = 0;

                Vector3 dist = lionPos - position;
                if (dist.sqrMagnitude < minDistance)
                {
                    minDistance = dist.sqrMagnitude;
                    target = enemy;
                }
            }

            // Compares squared values: with the default 5, anyone within 25 squared units (5
            // units) triggers. An empty character list leaves float.MaxValue, so the method
            // returns here.
            if (minDistance > m_roarDistance * m_roarDistance)
            {
                return;
            }

			// 0.001 serves as the zero threshold for aggression.
			bool canSetTarget = GetState().GetCallback().GetController().GetAggression() >= 0.001f;

			if (canSetTarget && m_canLock)
			{
                SingletonManual<Distributor>.Instance.SetTarget(GetState().GetCallback().GetChar(), target);	        
            }

            // Set even when the target was not changed.
            m_triggered = true;

        }


    }
}
