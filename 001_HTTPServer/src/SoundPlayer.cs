/*
 * Crossfades between pairs of AudioSources, one pair per Play call, and advances every active pair
 * from Update until it finishes. Only one entry is kept per pair of sources, whichever source is
 * on the from side, so a newer call replaces an older fade between the same two sources.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    /// <summary>
    /// One running crossfade: source 1 fades out and source 2 fades in over m_duration, starting at
    /// m_startTime.
    /// </summary>
    private struct AudioPair
    {
        public AudioSource m_audioSource1;
        public AudioSource m_audioSource2;
        public float m_startTime;
        public float m_duration;

        public override bool Equals(object obj)
        {
            return Equals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two pairs match when they hold the same two sources in either order; the timing fields
        /// are not compared.
        /// </summary>
        public static bool operator ==(AudioPair pair1, AudioPair pair2)
        {
            if (pair1.m_audioSource1 == pair2.m_audioSource1 && pair1.m_audioSource2 == pair2.m_audioSource2)
            {
                return true;
            }
            if (pair1.m_audioSource1 == pair2.m_audioSource2 && pair1.m_audioSource2 == pair2.m_audioSource1)
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(AudioPair pair1, AudioPair pair2)
        {
            return !(pair1 == pair2);
        }
    }

    private List<AudioPair> m_pairs = new List<AudioPair>();

    /// <summary>
    /// The target starts playing at volume 0. The new pair is appended first and the loop stops
    /// before the last entry, so it removes only older matching pairs and keeps the new one.
    /// </summary>
    public void Play(AudioSource from, AudioSource to, float crossfadeTime)
    {
        to.Play();
        to.volume = 0.0f;
        var audioPair = new AudioPair
                            {
                                m_audioSource1 = @from,
                                m_audioSource2 = to,
                                m_duration = crossfadeTime,
                                m_startTime = Time.time
                            };
        m_pairs.Add(audioPair);
        int i = 0;
        while (i < m_pairs.Count - 1)
        {
            if (audioPair == m_pairs[i])
            {
                m_pairs.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    private void Update()
    {
        int i = 0;
        while (i < m_pairs.Count)
        {
            if (UpdatePair(m_pairs[i]))
            {
                m_pairs.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    /// <summary>
    /// Returns true once the fade is done. With a 2 s duration, the factor is 0.25 half a second
    /// in, giving 0.75 to the outgoing source and 0.25 to the incoming one. At or after the finish
    /// time, including with a zero duration, the outgoing source is silenced and stopped and the
    /// incoming one is set to full volume.
    /// </summary>
    private bool UpdatePair(AudioPair pair)
    {
        AudioSource fromSource = pair.m_audioSource1;
        AudioSource toSource = pair.m_audioSource2;
        float finishTime = pair.m_startTime + pair.m_duration;
        if (Time.time < finishTime)
        {
            float volumeFac = (Time.time - pair.m_startTime) / pair.m_duration;
            fromSource.volume = 1.0f - volumeFac;
            toSource.volume = volumeFac;
            return false;
        }
        fromSource.volume = 0.0f;
        fromSource.Stop();
        toSource.volume = 1.0f;
        return true;
    }
}
