/*
 * Plays random clips back to back without end: after each clip's length a different clip is chosen
 * and started after m_delayBetweenClips. It finishes only when no sound manager exists, or at once
 * with fewer than two clips.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayLoopedMusicAction : ScenrioAction
{
    public override void StartAction()
    {
        if (m_clips.Count < 2)
        {
            m_finished = true;
            return;
        }

        PlayClip(0);
    }

    private void ChooseNextClip(int current)
    {
        var nextClip = current;

        // Rerolls until the index differs, so no clip plays twice in a row; this needs the two
        // clips StartAction checks for.
        while(nextClip == current)
        {
            nextClip = UnityEngine.Random.Range(0, m_clips.Count);
        }

        SingletonGameObject<SceneHelper>.Instance.ScheduleAction( () => PlayClip(nextClip),  m_delayBetweenClips, SceneHelper.ActionType.Simple);
    }

    private void PlayClip(int index)
    {
        if (SingletonManual<SoundManager>.TryInstance == null)
        {
            m_finished = true;
            return;
        }

        SingletonManual<SoundManager>.Instance.Play(m_clips[index]);
        SingletonGameObject<SceneHelper>.Instance.ScheduleAction( () => ChooseNextClip(index), m_clips[index].length, SceneHelper.ActionType.Simple);
    }
    
    public int m_clipsCount;
    public List<UnityEngine.AudioClip> m_clips;
    public float m_delayBetweenClips;
}
