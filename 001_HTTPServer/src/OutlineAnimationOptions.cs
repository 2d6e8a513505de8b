/*
 * Holds the keyframes of an outline animation, each with a duration, colour and width multiplier.
 * Start sums the durations, so GetLengthTime returns 0 until Start has run.
 */
using UnityEngine;

public class OutlineAnimationOptions : MonoBehaviour
{
    [System.Serializable]
    public class AnimationKey
    {
        public float   m_time;
        public Color   m_color;
        public float   m_widthMultiplyer;
    }
    public AnimationKey[]   m_keys;
    float m_length;

    void Start()
    {
        for( int i=0; i<m_keys.Length; i++ )
        {
            m_length += m_keys[i].m_time;
        }
    }

    public float GetLengthTime()
    {
        return m_length;
    }
}
