/*
 * Gives a cutscene string-addressed actions: playing animations, effects and sounds, switching
 * cameras, toggling child objects, setting time scale and finishing the cutscene. Init supplies
 * the camera callback and the animation list that SwitchCamera and PlayAnimation depend on.
 * PlaySound first offers a clip to this object's LipSyncController components, then falls back to
 * the background audio source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CutsceneFunctions : MonoBehaviour
{
	[SerializeField]
	protected AudioSource m_backgroundAudioSource;
	[SerializeField]
	protected List<AudioClip> m_audioClips = new List<AudioClip>();

	protected Action<string> m_swithCamera;
	protected List<Animation> m_animations = new List<Animation>();

	/// <summary>
	/// Plays the clip on every Animation in the list that has one with this name, so several
	/// objects start together; the others are left untouched.
	/// </summary>
	public void PlayAnimation(string animationName)
	{
		bool isAnimPlaying = false;
		foreach (var anim in m_animations)
		{
			var clip = anim.GetClip(animationName);
			if (clip)
			{
				anim.Play(animationName);
				isAnimPlaying = true;
			}
		}
	}

	public void PlayEffect(string effectName)
	{
		var effectTransform = Utils.FindChildRecursive(transform, effectName);
		if (effectTransform)
		{
			effectTransform.gameObject.SetActive(true);
		}
		else
		{
			Assert.Throw(effectName + " effect is missing in scene", gameObject);
		}
	}

	public void EnableAndPlayEffect(string effectName)
	{
		var effectTransform = Utils.FindChildRecursive(transform, effectName);
		if (effectTransform)
		{
			effectTransform.gameObject.SetActive(true);
			effectTransform.GetComponent<ParticleSystem>().Play();
		}
		else
		{
			Assert.Throw(effectName + " effect is missing in scene", gameObject);
		}
	}

	public void SetTimeScale(float slowmo)
	{
		SingletonManual<SlowmotionManager>.Instance.ForceSetTimeScale(slowmo);
	}

	public void SwitchCamera(string activeCamera)
	{
		// Before Init provides a callback, camera requests are silently ignored.
		if (m_swithCamera != null)
			m_swithCamera(activeCamera);
	}

	public void StopAnimation()
	{
		gameObject.animation.Stop();
	}

	/// <summary>
	/// Stores the caller's list reference rather than a copy, so later changes to it are seen here.
	/// </summary>
	public void Init(Action<string> swichCamera, List<Animation> animations)
	{
		m_swithCamera = swichCamera;
		m_animations = animations;
	}

	public void NextScene()
	{
		SingletonGameObject<GameManager>.Instance.FinishCutscene(false);
	}

	public virtual void PlaySound(string clipName)
	{
		// some sounds are synchronzed with lip
		var lipSyncControllers = GetComponents<LipSyncController>();
		// The first controller whose Synchronize returns true handles the clip and ends the
		// search.
		for (int i = 0; i < lipSyncControllers.Length; ++i)
		{
			if (lipSyncControllers[i].Synchronize(clipName))
			{
				return;
			}
		}

		// other sounds are played on the background audio source
		for (int i = 0; i < m_audioClips.Count; ++i)
		{
			// Matching uses the exact clip name, and the first match wins.
			if (m_audioClips[i].name == clipName)
			{
				m_backgroundAudioSource.clip = m_audioClips[i];
				m_backgroundAudioSource.Play();
				return;
			}
		}
	}

	public void DisableObject(string objectName)
	{
		var child = Utils.FindChildRecursive(transform, objectName);
		Helper.SetActiveWithChilds(child.gameObject, false);
	}

	public void EnableObject(string objectName)
	{
		var child = Utils.FindChildRecursive(transform, objectName);
		Helper.SetActiveWithChilds(child.gameObject, true);
	}
}
