/*
 * Base class for per-character voice lines, holding the audio source, the currently chosen
 * VoiceInfo and the lock flag that subclasses set when they start a line. Init subscribes to the
 * character's death event and DeInit unsubscribes, so the voice is stopped when its character
 * dies.
 */
using System;
using UnityEngine;

public class VoiceController : MonoBehaviour
{
	[Serializable]
	public class VoiceInfo
	{
		public string m_audioClipPath;

		public float m_chance;

		[HideInInspector]
		public StreamAssetFromResources<AudioClip> m_audioClip;

		public void Init()
		{
			// An empty path means there is no clip: nothing loads, and DeInit skips the release,
			// which keeps IncRefCount and DecRefCount paired.
			if (!(m_audioClipPath == string.Empty))
			{
				StreamingManager instance = SingletonGameObject<StreamingManager>.Instance;
				m_audioClip = instance.GetAudioClip(m_audioClipPath, true);
				// Loads synchronously if the streamed clip is not yet in memory, so GetData can be
				// used right after Init.
				if (!m_audioClip.IsLoaded())
				{
					m_audioClip.LoadImmediate();
				}
				m_audioClip.IncRefCount();
			}
		}

		public void DeInit()
		{
			if (!(m_audioClipPath == string.Empty))
			{
				m_audioClip.DecRefCount();
				m_audioClip = null;
			}
		}
	}

	public enum VoiceType
	{
		WeaponBroken = 0,
		TargetWeaponBroken = 1,
		TargetRunAway = 2,
		TargetFallAfterHit = 3,
		TargetDead = 4,
		LionAttack = 5,
		TargetLionAttack = 6,
		MakeComboHit = 7,
		GetComboHit = 8,
		CutOffDeath = 9,
		Rage = 10,
		AttackSpeedCast = 11,
		KnockDown = 12,
		CruelMultiKill = 13,
		GoreHeadMace = 14,
		GoreHeadSword = 15,
		HealingCast = 16,
		PlayerLeftWithHandfight = 17,
		AIGetPowerfullHit = 18
	}

	[SerializeField]
	protected AudioSource m_audioSource;

	protected VoiceInfo m_currentVoiceInfo;

	protected bool m_lockAudio;

	private Character m_character;

	public virtual void Init(Character character)
	{
		m_character = character;
		m_character.EventCharacterDead += OnCharacterDead;
	}

	public virtual void DeInit()
	{
		m_character.EventCharacterDead -= OnCharacterDead;
	}

	public virtual void PlayVoiceSound(VoiceType type, Character target)
	{
	}

	public virtual void PlayVoiceSound(VoiceType type)
	{
	}

	public virtual void StopVoiceSound()
	{
		if (IsVoiceActive())
		{
			m_audioSource.Stop();
		}
	}

	public bool IsVoiceActive()
	{
		if (m_audioSource.isPlaying && m_lockAudio)
		{
			return true;
		}
		// Clearing the lock here means a finished clip, or a playing clip that was never locked,
		// reads as inactive from then on.
		m_lockAudio = false;
		return false;
	}

	public void OnCharacterDead(Character current, CharacterDeadInfo deadInfo)
	{
		StopVoiceSound();
	}
}
