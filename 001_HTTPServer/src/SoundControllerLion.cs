/*
 * Plays a lion's sound effects and keeps its breathing loop in step with its state. Init loads the
 * hit, attack, eating and roar clips and stores the character. Tick, called repeatedly, mutes
 * breath while the lion is dead or while a hit or eating clip plays, and restores full volume
 * otherwise. Unlike the boss and human controllers, PlaySound ignores voice state, and Stop only
 * handles eating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SoundControllerLion
{
	public enum SoundType
	{
		attack = 0,
		hit = 1,
		roar = 2,
		eating = 3,
		breath = 4
	}

	private Character m_character;

	[SerializeField]
	private Sound m_breath = new Sound();

	[SerializeField]
	private MultiSound m_hit = new MultiSound();

	[SerializeField]
	private MultiSound m_attack = new MultiSound();

	[SerializeField]
	private MultiSound m_eating = new MultiSound();

	[SerializeField]
	private MultiSound m_roar = new MultiSound();

	public void Init(Character character)
	{
		m_hit.Init();
		m_attack.Init();
		m_eating.Init();
		m_roar.Init();
		m_character = character;
	}

	/// <summary>
	/// Needs Init to have run first, since m_character is read on every tick.
	/// </summary>
	public void Tick()
	{
		if (m_character.StateIsDead())
		{
			// The != checks avoid writing the same volume on every tick; the hit-or-eating branch
			// writes 0 unconditionally.
			if (m_breath.m_audioSource.volume != 0f)
			{
				m_breath.m_audioSource.volume = 0f;
			}
		}
		else if (m_hit.m_audioSource.isPlaying || m_eating.m_audioSource.isPlaying)
		{
			m_breath.m_audioSource.volume = 0f;
		}
		else if (m_breath.m_audioSource.volume != 1f)
		{
			m_breath.m_audioSource.volume = 1f;
		}
	}

	public void DeInit()
	{
		m_hit.DeInit();
		m_attack.DeInit();
		m_eating.DeInit();
		m_roar.DeInit();
		m_character = null;
	}

	public HashSet<StreamAssetFromResources<AudioClip>> GetAudioClipsForLock()
	{
		HashSet<StreamAssetFromResources<AudioClip>> hashSet = new HashSet<StreamAssetFromResources<AudioClip>>();
		hashSet.UnionWith(m_hit.GetAudioClips());
		hashSet.UnionWith(m_attack.GetAudioClips());
		hashSet.UnionWith(m_eating.GetAudioClips());
		hashSet.UnionWith(m_roar.GetAudioClips());
		return hashSet;
	}

	public void PlaySound(SoundType type)
	{
		switch (type)
		{
		case SoundType.hit:
			m_hit.Play();
			break;
		case SoundType.breath:
			m_breath.Play();
			break;
		case SoundType.attack:
			m_attack.Play();
			break;
		case SoundType.eating:
			m_eating.Play();
			break;
		case SoundType.roar:
			m_roar.Play();
			break;
		}
	}

	public void Stop(SoundType type)
	{
		if (type == SoundType.eating)
		{
			m_eating.Stop();
		}
	}
}
