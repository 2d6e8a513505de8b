using System;
using UnityEngine;

/// <summary>
/// Follows a game object (a target or a move point). Given with a run flag, the target forces
/// walking or running on the states that move to it.
/// </summary>
[Serializable]
public class MoveTargetProvider : PositionProvider
{
    private GameObject m_target;
    private bool m_forceMode = false;
    private bool m_run = false;
    private Vector3 m_lastPosition;

    public void SetTarget(GameObject target)
    {
        m_target = target;
        m_forceMode = false;
        m_run = false;
    }

    public void SetTarget(GameObject target, bool run)
    {
        m_target = target;
        m_forceMode = true;
        m_run = run;
    }

    /// <summary>
    /// Once the object is gone, the last place it was seen is kept.
    /// </summary>
    public override Vector3 GetPosition()
    {
        if (m_target != null)
        {
            m_lastPosition = m_target.transform.position;
        }
        return m_lastPosition;
    }

    /// <summary>
    /// False once the object is gone, destroyed ones included.
    /// </summary>
    public override bool IsValid()
    {
        return m_target != null;
    }

    public override bool IsForceMode()
    {
        return m_forceMode;
    }

    public override bool IsRun()
    {
        return m_run;
    }
}
