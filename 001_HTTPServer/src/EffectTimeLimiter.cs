using UnityEngine;

/// <summary>
/// Sits on an effect object and tells when the effect has played for m_maxTime seconds since it
/// was enabled or restarted. Infinity never finishes.
/// </summary>
public class EffectTimeLimiter : MonoBehaviour
{
    public float m_maxTime = 1f;

    private float m_startTime = 0f;

    private void OnEnable()
    {
        Restart();
    }

    public void Restart()
    {
        m_startTime = Time.time;
    }

    public bool IsFinished()
    {
        return Time.time - m_startTime >= m_maxTime;
    }
}
