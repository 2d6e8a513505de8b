/*
 * Sends one command to the sound manager chosen by m_type: play m_audioClip with the fade
 * settings, pause, or resume; it finishes immediately in every case.
 */
using UnityEngine;

public class PlayMusicAction : ScenrioAction
{
    /// <summary>
    /// Commands this action can send; any value outside them sends nothing but still finishes.
    /// </summary>
    public enum Type
    {
        Play,
        Pause,
        Resume
    }

    public override void StartAction()
    {
        switch ( m_type )
        {
            case Type.Play:
                SingletonManual<SoundManager>.Instance.Play( m_audioClip, m_fade, m_fadeTime );
                break;
            case Type.Pause:
                SingletonManual<SoundManager>.Instance.Pause();
                break;
            case Type.Resume:
                SingletonManual<SoundManager>.Instance.Resume();
                break;
            default:
                break;
        }
        m_finished = true;
    }

    public UnityEngine.AudioClip m_audioClip;
    public PlayMusicAction.Type m_type;
    public bool m_fade;
    public float m_fadeTime;
}
