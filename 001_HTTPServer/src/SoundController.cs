/*
 * Holds a character's non-voice sound effects and plays or stops them by SoundType, holding back
 * whenever a voice line is active. Init reads from QualityManager which sound types are switched
 * off. The dodge and fall sounds are then skipped the same way in Init, DeInit,
 * GetAudioClipsForLock and PlaySound. Several methods carry Conditional("MP_CLIENT"), so calls to
 * them are compiled out of builds without that symbol. PlaySound remembers the last type, so a
 * playing super-attack end can only be interrupted by a new super-attack start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SoundController
{
	/// <summary>
	/// Each value is a single bit, so several types can be combined in m_unusedSounds. Number sits
	/// above every bit and serves only as the starting value of m_lastSound.
	/// </summary>
	[Flags]
	public enum SoundType
	{
		None = 0,
		attack = 1,
		breath = 2,
		hurt = 4,
		dodge = 8,
		deathYell = 0x10,
		deathGore = 0x20,
		fallOnGround = 0x40,
		superAttackStart = 0x80,
		superAttackEnd = 0x100,
		triumph = 0x200,
		step = 0x400,
		funnyWalkWarmUp = 0x800,
		Number = 0x1000,
	}

	public MultiSound m_attack;

	public MultiSound m_hurt;

	public MultiSound m_dodge;

	public MultiSound m_death;

	public MultiSound m_deathGore;

	public MultiSound m_fall;

	public MultiSound m_superAttack;

	public MultiSound m_superAttackEnd;

	public MultiSound m_step;

	public MultiSound m_triumph;

	public MultiSound m_funnyWalk;

	public Sound m_breath;

	private Character m_character;

	/// <summary>
	/// Starts as Number so that the super-attack-end guard in PlaySound cannot match before the
	/// first call.
	/// </summary>
	private SoundType m_lastSound = SoundType.Number;

	/// <summary>
	/// Bit set of the types disabled by quality settings; only dodge and fallOnGround are tested.
	/// </summary>
	private SoundType m_unusedSounds;

	public bool IsDodgePlaying()
	{
		// Returns false without touching m_dodge when dodge is disabled, because m_dodge is never
		// initialised in that case.
		return (!EnumHelpers.HasFlag(m_unusedSounds, SoundType.dodge)) ? m_dodge.IsPlaying() : false;
	}

	/// <summary>
	/// Must run before PlaySound and Stop, which both dereference m_character.
	/// </summary>
	[System.Diagnostics.Conditional("MP_CLIENT")]
	public void Init(Character character)
	{
		m_unusedSounds = SingletonGameObject<QualityManager>.Instance.GetUnusedCharacterSound();
		m_attack.Init();
		m_hurt.Init();
		if (!EnumHelpers.HasFlag(m_unusedSounds, SoundType.dodge))
		{
			m_dodge.Init();
		}
		m_death.Init();
		m_deathGore.Init();
		if (!EnumHelpers.HasFlag(m_unusedSounds, SoundType.fallOnGround))
		{
			m_fall.Init();
		}
		m_superAttack.Init();
		m_superAttackEnd.Init();
		m_step.Init();
		m_triumph.Init();
		m_funnyWalk.Init();
		m_breath.Init();
		m_character = character;
	}

	[System.Diagnostics.Conditional("MP_CLIENT")]
	public void DeInit()
	{
		m_attack.DeInit();
		m_hurt.DeInit();
		if (!EnumHelpers.HasFlag(m_unusedSounds, SoundType.dodge))
		{
			m_dodge.DeInit();
		}
		m_death.DeInit();
		m_deathGore.DeInit();
		if (!EnumHelpers.HasFlag(m_unusedSounds, SoundType.fallOnGround))
		{
			m_fall.DeInit();
		}
		m_superAttack.DeInit();
		m_superAttackEnd.DeInit();
		m_step.DeInit();
		m_triumph.DeInit();
		m_funnyWalk.DeInit();
		m_character = null;
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void ValidateSettings()
	{
		if (m_character.IsMPPlayer())
		{
			return;
		}
		if (m_character.IsAI())
		{
		}
	}

	/// <summary>
	/// Unions each sound's clips into one set, so a clip shared by several sounds appears only
	/// once. Disabled dodge and fall clips are left out.
	/// </summary>
	public HashSet<StreamAssetFromResources<AudioClip>> GetAudioClipsForLock()
	{
		HashSet<StreamAssetFromResources<AudioClip>> hashSet = new HashSet<StreamAssetFromResources<AudioClip>>();
		hashSet.UnionWith(m_attack.GetAudioClips());
		hashSet.UnionWith(m_hurt.GetAudioClips());
		if (!EnumHelpers.HasFlag(m_unusedSounds, SoundType.dodge))
		{
			hashSet.UnionWith(m_dodge.GetAudioClips());
		}
		hashSet.UnionWith(m_death.GetAudioClips());
		hashSet.UnionWith(m_deathGore.GetAudioClips());
		if (!EnumHelpers.HasFlag(m_unusedSounds, SoundType.fallOnGround))
		{
			hashSet.UnionWith(m_fall.GetAudioClips());
		}
		hashSet.UnionWith(m_superAttack.GetAudioClips());
		hashSet.UnionWith(m_superAttackEnd.GetAudioClips());
		hashSet.UnionWith(m_step.GetAudioClips());
		hashSet.UnionWith(m_triumph.GetAudioClips());
		hashSet.UnionWith(m_funnyWalk.GetAudioClips());
		return hashSet;
	}

	[System.Diagnostics.Conditional("MP_CLIENT")]
	public void FadeSound(SoundType type)
	{
		if (type == SoundType.superAttackStart)
		{
			m_superAttack.SetFade(true);
		}
	}

	[System.Diagnostics.Conditional("MP_CLIENT")]
	public void PlaySound(SoundType type)
	{
		// While the character's voice line is active, every sound request is dropped.
		if (m_character.IsHaveVoice() && m_character.GetVoice().IsVoiceActive())
		{
			return;
		}
		// For example, after superAttackEnd starts, a following attack request returns here while
		// the end clip still plays. A superAttackStart request instead stops the end clip and
		// carries on.
		if (m_lastSound == SoundType.superAttackEnd && m_superAttackEnd.IsPlaying())
		{
			if (type != SoundType.superAttackStart)
			{
				return;
			}
			m_superAttackEnd.Stop();
		}
		// The type is recorded before the switch, so even a type with no case, or a disabled
		// dodge, becomes the last sound.
		m_lastSound = type;
		switch (type)
		{
		case SoundType.attack:
			m_attack.Play();
			break;
		case SoundType.hurt:
			m_hurt.Play();
			break;
		case SoundType.dodge:
			if (!EnumHelpers.HasFlag(m_unusedSounds, SoundType.dodge))
			{
				m_dodge.Play();
			}
			break;
		case SoundType.deathYell:
			m_death.Play();
			break;
		case SoundType.deathGore:
			m_deathGore.Play();
			break;
		case SoundType.fallOnGround:
			if (!EnumHelpers.HasFlag(m_unusedSounds, SoundType.fallOnGround))
			{
				m_fall.Play();
			}
			break;
		case SoundType.breath:
			m_breath.Play();
			break;
		case SoundType.superAttackStart:
			m_superAttack.Play();
			break;
		case SoundType.superAttackEnd:
			m_superAttackEnd.Play();
			break;
		case SoundType.step:
			m_step.Play();
			break;
		case SoundType.triumph:
			m_triumph.Play();
			break;
		case SoundType.funnyWalkWarmUp:
			m_funnyWalk.Play();
			break;
		}
	}

	/// <summary>
	/// Only the super-attack sound is ticked, which is the one sound FadeSound can put into fade
	/// mode.
	/// </summary>
	[System.Diagnostics.Conditional("MP_CLIENT")]
	public void Tick()
	{
		m_superAttack.Tick();
	}

	[System.Diagnostics.Conditional("MP_CLIENT")]
	public void Stop(SoundType type)
	{
		// Stop is skipped while a voice line is active, the same way PlaySound is.
		if (m_character.IsHaveVoice() && m_character.GetVoice().IsVoiceActive())
		{
			return;
		}
		switch (type)
		{
		case SoundType.attack:
			m_attack.Stop();
			break;
		case SoundType.hurt:
			m_hurt.Stop();
			break;
		case SoundType.dodge:
			m_dodge.Stop();
			break;
		case SoundType.deathYell:
			m_death.Stop();
			break;
		case SoundType.deathGore:
			m_deathGore.Stop();
			break;
		case SoundType.fallOnGround:
			m_fall.Stop();
			break;
		case SoundType.breath:
			m_breath.Stop();
			break;
		case SoundType.superAttackStart:
			m_superAttack.Stop();
			break;
		case SoundType.superAttackEnd:
			m_superAttackEnd.Stop();
			break;
		case SoundType.triumph:
			m_triumph.Stop();
			break;
		case SoundType.funnyWalkWarmUp:
			m_funnyWalk.Stop();
			break;
		}
	}
}
