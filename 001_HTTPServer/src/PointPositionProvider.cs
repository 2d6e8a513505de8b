using System;
using UnityEngine;

/// <summary>
/// A fixed point; invalid until a position is set and again after Reset.
/// </summary>
[Serializable]
public class PointPositionProvider : PositionProvider
{
    private Vector3 m_position;
    private bool m_valid = false;

    public void SetPosition(Vector3 position)
    {
        m_position = position;
        m_valid = true;
    }

    public void Reset()
    {
        m_valid = false;
    }

    public override Vector3 GetPosition()
    {
        return m_position;
    }

    public override bool IsValid()
    {
        return m_valid;
    }
}
