/*
 * Plays voice lines for an AI fighter when combat events involve the player. Init and DeInit pair
 * the base death-event hookup with loading and releasing each VoiceInfo clip, so DeInit is
 * expected to follow Init. PlayVoiceSound(type, target) filters out non-player targets and
 * forwards to PlayVoiceSound(type). That overload maps the event to one VoiceInfo and rolls its
 * chance. On success it plays the clip on the shared audio source and sets m_lockAudio, so the
 * base IsVoiceActive reports the line as active.
 */
using UnityEngine;

public class AIVoiceController : VoiceController
{
	[SerializeField]
	private VoiceInfo m_playerHadBrokenWeapon;

	[SerializeField]
	private VoiceInfo m_playerHadBrokenWeaponAI;

	[SerializeField]
	private VoiceInfo m_playerRunAwayFromAI;

	[SerializeField]
	private VoiceInfo m_playerGetFlashAttack;

	[SerializeField]
	private VoiceInfo m_playerKilledWithAI;

	[SerializeField]
	private VoiceInfo m_lionEatsAI;

	[SerializeField]
	private VoiceInfo m_lionEatsPlayer;

	[SerializeField]
	private VoiceInfo m_playerMakeComboHit;

	[SerializeField]
	private VoiceInfo m_playerGetComboSeries;

	[SerializeField]
	private VoiceInfo m_playerCutOffHand;

	[SerializeField]
	private VoiceInfo m_playerLeftWithHandfight;

	public override void Init(Character character)
	{
		base.Init(character);
		m_playerHadBrokenWeapon.Init();
		m_playerHadBrokenWeaponAI.Init();
		m_playerRunAwayFromAI.Init();
		m_playerGetFlashAttack.Init();
		m_playerKilledWithAI.Init();
		m_lionEatsAI.Init();
		m_lionEatsPlayer.Init();
		m_playerMakeComboHit.Init();
		m_playerGetComboSeries.Init();
		m_playerCutOffHand.Init();
		m_playerLeftWithHandfight.Init();
	}

	public override void DeInit()
	{
		base.DeInit();
		m_playerHadBrokenWeapon.DeInit();
		m_playerHadBrokenWeaponAI.DeInit();
		m_playerRunAwayFromAI.DeInit();
		m_playerGetFlashAttack.DeInit();
		m_playerKilledWithAI.DeInit();
		m_lionEatsAI.DeInit();
		m_lionEatsPlayer.DeInit();
		m_playerMakeComboHit.DeInit();
		m_playerGetComboSeries.DeInit();
		m_playerCutOffHand.DeInit();
		m_playerLeftWithHandfight.DeInit();
	}

	public override void PlayVoiceSound(VoiceType type, Character target)
	{
		// A target that converts to true but is not the player drops the event, while a null
		// target still goes on to play.
		if ((bool)target && !target.IsPlayer())
		{
			return;
		}
		PlayVoiceSound(type);
	}

	public override void PlayVoiceSound(VoiceType type)
	{
		// The current clip is stopped before the chance roll, so an earlier voice line is cut even
		// when the new one does not play. A type with no case below keeps the previous
		// m_currentVoiceInfo.
		m_audioSource.Stop();
		switch (type)
		{
		case VoiceType.CutOffDeath:
			m_currentVoiceInfo = m_playerCutOffHand;
			break;
		case VoiceType.GetComboHit:
			m_currentVoiceInfo = m_playerGetComboSeries;
			break;
		case VoiceType.LionAttack:
			m_currentVoiceInfo = m_lionEatsAI;
			break;
		case VoiceType.MakeComboHit:
			m_currentVoiceInfo = m_playerMakeComboHit;
			break;
		case VoiceType.TargetDead:
			m_currentVoiceInfo = m_playerKilledWithAI;
			break;
		case VoiceType.TargetFallAfterHit:
			m_currentVoiceInfo = m_playerGetFlashAttack;
			break;
		case VoiceType.TargetLionAttack:
			m_currentVoiceInfo = m_lionEatsPlayer;
			break;
		case VoiceType.TargetRunAway:
			m_currentVoiceInfo = m_playerRunAwayFromAI;
			break;
		case VoiceType.TargetWeaponBroken:
			m_currentVoiceInfo = m_playerHadBrokenWeaponAI;
			break;
		case VoiceType.WeaponBroken:
			m_currentVoiceInfo = m_playerHadBrokenWeapon;
			break;
		case VoiceType.PlayerLeftWithHandfight:
			m_currentVoiceInfo = m_playerLeftWithHandfight;
			break;
		}
		// Random.Range on floats can return 1, so a chance of 1 always plays. With a chance of
		// 0.25, a roll of 0.2 plays and a roll of 0.6 does not.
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
