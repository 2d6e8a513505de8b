/*
 * Plays a boss's sound effects, selected by a plain non-flag SoundType; each type maps to one
 * MultiSound or to the breath Sound. Init loads the five MultiSounds and stores the character, and
 * DeInit releases them and clears it. PlaySound needs Init to have run first because it reads the
 * character's voice state, and it drops every request while a voice line is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SoundControllerBoss
{
	public enum SoundType
	{
		attack = 0,
		hit = 1,
		death = 2,
		fallOnGround = 3,
		step = 4,
		breath = 5
	}

	private Character m_character;

	/// <summary>
	/// Breath is public and is left out of Init, DeInit and the lock set, yet PlaySound still plays
	/// it.
	/// </summary>
	public Sound m_breath = new Sound();

	[SerializeField]
	private MultiSound m_attack = new MultiSound();

	[SerializeField]
	private MultiSound m_hit = new MultiSound();

	[SerializeField]
	private MultiSound m_death = new MultiSound();

	[SerializeField]
	private MultiSound m_fallOnGround = new MultiSound();

	[SerializeField]
	private MultiSound m_step = new MultiSound();

	public void Init(Character character)
	{
		m_attack.Init();
		m_hit.Init();
		m_death.Init();
		m_fallOnGround.Init();
		m_step.Init();
		m_character = character;
	}

	public void DeInit()
	{
		m_attack.DeInit();
		m_hit.DeInit();
		m_death.DeInit();
		m_fallOnGround.DeInit();
		m_step.DeInit();
		m_character = null;
	}

	public void PlaySound(SoundType type)
	{
		if (m_character.IsHaveVoice() && m_character.GetVoice().IsVoiceActive())
		{
			return;
		}
		switch (type)
		{
		case SoundType.attack:
			m_attack.Play();
			break;
		case SoundType.hit:
			m_hit.Play();
			break;
		case SoundType.death:
			m_death.Play();
			break;
		case SoundType.fallOnGround:
			m_fallOnGround.Play();
			break;
		case SoundType.step:
			m_step.Play();
			break;
		case SoundType.breath:
			m_breath.Play();
			break;
		}
	}

	/// <summary>
	/// Attack, hit, death, fallOnGround and step clips are collected into the
	/// lock set.
	/// </summary>
	public HashSet<StreamAssetFromResources<AudioClip>> GetAudioClipsForLock()
	{
		HashSet<StreamAssetFromResources<AudioClip>> hashSet = new HashSet<StreamAssetFromResources<AudioClip>>();
		hashSet.UnionWith(m_attack.GetAudioClips());
		hashSet.UnionWith(m_hit.GetAudioClips());
		hashSet.UnionWith(m_fallOnGround.GetAudioClips());
		hashSet.UnionWith(m_death.GetAudioClips());
		hashSet.UnionWith(m_step.GetAudioClips());
		return hashSet;
	}
}
