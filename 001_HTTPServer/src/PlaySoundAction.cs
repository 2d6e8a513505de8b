/*
 * Starts or stops m_audioSource according to m_enable; StartAction does not set m_finished.
 */
using UnityEngine;

public class PlaySoundAction : ScenrioAction
{
    public override void StartAction()
    {
        if ( m_enable )
        {
            m_audioSource.Play();
        }
        else
        {
            m_audioSource.Stop();
        }
    }

    public UnityEngine.AudioSource m_audioSource;
    public bool m_enable;
}
