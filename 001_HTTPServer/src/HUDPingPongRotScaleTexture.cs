using System;
using UnityEngine;

/// <summary>
/// A hint picture that swings: its angle and its scale go from rest to m_angle and m_scale and
/// back every 2 * m_period seconds.
/// </summary>
[Serializable]
public class HUDPingPongRotScaleTexture : HUDTexture
{
    [SerializeField]
    private float m_angle = 15.0f;
    [SerializeField]
    private float m_scale = 1.2f;
    [SerializeField]
    private float m_period = 0.5f;

    private float m_time = 0.0f;

    /// <summary>
    /// 0 at rest, 1 at the full swing.
    /// </summary>
    public float GetPhase()
    {
        return m_period > 0 ? Mathf.PingPong(m_time, m_period) / m_period : 0.0f;
    }

    public float GetCurrentAngle()
    {
        return m_angle * GetPhase();
    }

    public float GetCurrentScale()
    {
        return 1.0f + (m_scale - 1.0f) * GetPhase();
    }

    public void Tick(float delta)
    {
        m_time += delta;
    }

    public new void Draw()
    {
        Tick(Time.deltaTime);
        Matrix4x4 matrix = GUI.matrix;
        Vector2 pivot = GetRect().center;
        GUIUtility.RotateAroundPivot(GetCurrentAngle(), pivot);
        GUIUtility.ScaleAroundPivot(Vector2.one * GetCurrentScale(), pivot);
        base.Draw();
        GUI.matrix = matrix;
    }
}
