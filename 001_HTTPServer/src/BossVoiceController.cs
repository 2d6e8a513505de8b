/*
 * Plays voice lines for a boss character on its own events, such as rage, spell casts, a broken
 * weapon or the target's death. Init loads and ref-counts each clip and DeInit releases them.
 * PlayVoiceSound(type) stops the source, picks one VoiceInfo, rolls its chance and locks the audio
 * while the clip plays.
 */
using UnityEngine;

public class BossVoiceController : VoiceController
{
	[SerializeField]
	private VoiceInfo m_rage;

	[SerializeField]
	private VoiceInfo m_playerHadBrokenWeapon;

	[SerializeField]
	private VoiceInfo m_playerMakeComboHit;

	[SerializeField]
	private VoiceInfo m_playerKilledWithAI;

	[SerializeField]
	private VoiceInfo m_druidAttackSpeedCastSpell;

	[SerializeField]
	private VoiceInfo m_druidHealingCastSpell;

	[SerializeField]
	private VoiceInfo m_aiGetPowerfullHit;

	public override void Init(Character character)
	{
		base.Init(character);
		m_rage.Init();
		m_playerHadBrokenWeapon.Init();
		m_playerMakeComboHit.Init();
		m_playerKilledWithAI.Init();
		m_druidAttackSpeedCastSpell.Init();
		m_druidHealingCastSpell.Init();
		m_aiGetPowerfullHit.Init();
	}

	public override void DeInit()
	{
		base.DeInit();
		m_rage.DeInit();
		m_playerHadBrokenWeapon.DeInit();
		m_playerMakeComboHit.DeInit();
		m_playerKilledWithAI.DeInit();
		m_druidAttackSpeedCastSpell.DeInit();
		m_druidHealingCastSpell.DeInit();
		m_aiGetPowerfullHit.DeInit();
	}

	/// <summary>
	/// Only the single-argument overload is overridden, so calls that pass a target reach the empty
	/// base version and play nothing.
	/// </summary>
	public override void PlayVoiceSound(VoiceType type)
	{
		m_audioSource.Stop();
		switch (type)
		{
		case VoiceType.Rage:
			m_currentVoiceInfo = m_rage;
			break;
		case VoiceType.AttackSpeedCast:
			m_currentVoiceInfo = m_druidAttackSpeedCastSpell;
			break;
		case VoiceType.HealingCast:
			m_currentVoiceInfo = m_druidHealingCastSpell;
			break;
		case VoiceType.WeaponBroken:
			m_currentVoiceInfo = m_playerHadBrokenWeapon;
			break;
		case VoiceType.MakeComboHit:
			m_currentVoiceInfo = m_playerMakeComboHit;
			break;
		case VoiceType.AIGetPowerfullHit:
			m_currentVoiceInfo = m_aiGetPowerfullHit;
			break;
		case VoiceType.TargetDead:
			m_currentVoiceInfo = m_playerKilledWithAI;
			break;
		}
		// Setting m_lockAudio makes IsVoiceActive return true while this clip plays; the sound
		// controllers check that flag through the character's GetVoice before playing their own
		// sounds.
		if (m_currentVoiceInfo.m_chance >= Random.Range(0f, 1f))
		{
			m_audioSource.pitch = 1f;
			m_audioSource.volume = 1f;
			m_audioSource.clip = m_currentVoiceInfo.m_audioClip.GetData();
			m_audioSource.Play();
			m_lockAudio = true;
		}
	}
}
