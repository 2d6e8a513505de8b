/*
 * Coroutines that fade AudioSource volumes linearly over a duration, one step per frame, for a
 * single pair or for an array of sources. Each sets the final volumes once the time is up, because
 * the last step inside the loop usually falls short of the end.
 */
using System.Collections;
using UnityEngine;

public class SoundUtils
{
    /// <summary>
    /// With a duration of 2, the outgoing source is at 0.75 and the incoming one at 0.25 half a
    /// second in. Afterwards the outgoing source loses its clip.
    /// </summary>
    public static IEnumerator Crossfade(AudioSource from, AudioSource to, float duration)
    {
        float startTime = Time.time;
        float endTime = startTime + duration;
        while (Time.time < endTime)
        {
            float i = (Time.time - startTime) / duration;
            from.volume = 1.0f - i;
            to.volume = i;
            yield return null;
        }
        from.volume = 0.0f;
        from.clip = null;
        to.volume = 1.0f;
    }

    /// <summary>
    /// Fades down every other source that has a clip and fades up from[toIndex]. At the end those
    /// other sources have their clip cleared and their volume reset to 1, ready for reuse.
    /// </summary>
    public static IEnumerator ExtendedCrossfade(AudioSource[] from, float duration, int toIndex)
    {
        float startTime = Time.time;
        float endTime = startTime + duration;
        int length = from.Length;
        while (Time.time < endTime)
        {
            float i = (Time.time - startTime) / duration;
            for (int j = 0; j < length; ++j)
            {
                if (from[j].clip != null && j != toIndex)
                {
                    from[j].volume = 1.0f - i;
                }
            }
            from[toIndex].volume = i;
            yield return null;
        }
        for (int j = 0; j < length; ++j)
        {
            if (from[j].clip != null && j != toIndex)
            {
                from[j].volume = 1.0f;
                from[j].clip = null;
            }
        }
        from[toIndex].volume = 1.0f;
    }

    public static IEnumerator PlayWithFade(AudioSource[] audio, float duration, int currentAudio)
    {
        float startTime = Time.time;
        float endTime = startTime + duration;
        // The faded source is the one before currentAudio, wrapping to the last for 0. With 3
        // sources, currentAudio 0 picks index 2 and currentAudio 2 picks index 1.
        int index = currentAudio - 1 < 0 ? audio.Length - 1 : currentAudio - 1;
        while (Time.time < endTime)
        {
            float i = (Time.time - startTime) / duration;
            audio[index].volume = i;
            yield return null;
        }
        audio[index].volume = 1.0f;
    }

    /// <summary>
    /// Fades down every source that has a clip. It then clears the clips of all but the source
    /// before currentAudio and resets their volume to 1; that source keeps its clip and the last
    /// volume set in the loop.
    /// </summary>
    public static IEnumerator StopWithFade(AudioSource[] audio, float duration, int currentAudio)
    {
        float startTime = Time.time;
        float endTime = startTime + duration;
        int length = audio.Length;
        int index = currentAudio - 1 < 0 ? audio.Length - 1 : currentAudio - 1;
        while (Time.time < endTime)
        {
            float i = (Time.time - startTime) / duration;
            for (int j = 0; j < length; ++j)
            {
                if (audio[j].clip != null)
                {
                    audio[j].volume = 1.0f - i;
                }
            }
            yield return null;
        }
        for (int j = 0; j < length; ++j)
        {
            if (audio[j].clip != null && j!= index)
            {
                audio[j].volume = 1.0f;
                audio[j].clip = null;
            }
        }
    }
}
