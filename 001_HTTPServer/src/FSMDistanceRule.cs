/*
 * Compares the distance between two positions with a threshold, using the comparison chosen by the
 * mode. The 'from' point defaults to the state's character when no provider is set, while the 'to'
 * provider must be set through SetTo before any check. A countdown in m_currentTime throttles the
 * measurement: after each measurement it is reloaded with m_time, and while it is positive, checks
 * return false without measuring.
 */
using System;
using UnityEngine;

/// <summary>
/// Правило по допустимой дистанции до цели
/// </summary>
[Serializable]
public class FSMDistanceRule : FSMRule
{ 
    public enum Mode
    {
        MODE_Less,
        MODE_Greater,
        MODE_LessEqual,
        MODE_GreaterEqual,
    };

    [SerializeField] private Mode m_mode = Mode.MODE_Less;
    [SerializeField] private float m_distance = 0.0f;
    /// <summary>
    /// Seconds between measurements. The default -1 reloads the countdown with a negative value, so
    /// every check measures. With 0.5, one check measures and the checks in roughly the next half
    /// second return false.
    /// </summary>
    [SerializeField] private float m_time = -1;
    private PositionProvider m_from = null;
    private PositionProvider m_to = null;
    // time counter
    private float m_currentTime = 0.0f;

    public FSMDistanceRule()
	{

	}

	public FSMDistanceRule(string name) : base(name)
	{
        SetOnFinish(false);
	}

    public void SetFrom(PositionProvider from)
    {
        m_from = from;
    }

    public void SetTo(PositionProvider to)
    {
        m_to = to;
    }

    protected virtual float GetDistance()
    {
        return m_distance;
    }

    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);
        // Zeroed so the first check after activation or deactivation measures at once.
        m_currentTime = 0.0f;
    }

    public override void Tick(FSMState state, float delta)
    {
        base.Tick(state, delta);
        m_currentTime -= Time.deltaTime;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        if (m_currentTime > 0.0f)
        {
            return false;
        }

        m_currentTime = m_time;

        Vector3 fromPos;
        if (m_from != null)
        {
            fromPos = m_from.GetPosition();
        }
        else // If the 'From' position is undefined use the character
        {
            fromPos = state.GetCallback().GetChar().GetPosition();
        }
        Vector3 toPos = m_to.GetPosition();
        float currentDist = Vector3.Distance(fromPos, toPos);
        // Virtual, so a subclass can choose the threshold case by case.
        float dist = GetDistance();
        switch (m_mode)
        {
            case Mode.MODE_Greater:
                return (currentDist > dist);
            case Mode.MODE_Less:
                return (currentDist < dist);
            case Mode.MODE_GreaterEqual:
                return (currentDist >= dist);
            case Mode.MODE_LessEqual:
                return (currentDist <= dist);
            default:
                return false;
        }
    }
}
