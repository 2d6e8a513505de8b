/*
 * Voices the player character, both on direct requests and on multi-kill events from the player's
 * multiple-event controller. Init casts the character to CharacterHuman, registers this object as
 * a listener and loads four VoiceInfo clips. DeInit unregisters the listener and releases the
 * clips, so it must follow Init. A single head gore picks a mace or sword line from the main
 * weapon, and a double or triple gore plays the multi-kill line; the kill and stun callbacks do
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerVoiceController : VoiceController, IMultipleEventListener
{
	[SerializeField]
	private VoiceInfo m_playerKnockDownAI;

	[SerializeField]
	private VoiceInfo m_goreMultiKillOneShot;

	[SerializeField]
	private VoiceInfo m_goreHeadMace;

	[SerializeField]
	private VoiceInfo m_goreHeadSword;

	private CharacterHuman m_player;

	public override void Init(Character character)
	{
		base.Init(character);
		// The explicit cast throws if the character is not a CharacterHuman.
		m_player = (CharacterHuman)character;
		m_player.GetMultipleEventController().AddListener(this);
		m_playerKnockDownAI.Init();
		m_goreMultiKillOneShot.Init();
		m_goreHeadMace.Init();
		m_goreHeadSword.Init();
	}

	public override void DeInit()
	{
		base.DeInit();
		m_player.GetMultipleEventController().RemoveListener(this);
		m_playerKnockDownAI.DeInit();
		m_goreMultiKillOneShot.DeInit();
		m_goreHeadMace.DeInit();
		m_goreHeadSword.DeInit();
	}

	public override void PlayVoiceSound(VoiceType type, Character target)
	{
		if ((bool)target && !target.IsPlayer())
		{
			return;
		}
		PlayVoiceSound(type);
	}

	public override void PlayVoiceSound(VoiceType type)
	{
		m_audioSource.Stop();
		switch (type)
		{
		case VoiceType.KnockDown:
			m_currentVoiceInfo = m_playerKnockDownAI;
			break;
		case VoiceType.CruelMultiKill:
			m_currentVoiceInfo = m_goreMultiKillOneShot;
			break;
		case VoiceType.GoreHeadMace:
			m_currentVoiceInfo = m_goreHeadMace;
			break;
		case VoiceType.GoreHeadSword:
			m_currentVoiceInfo = m_goreHeadSword;
			break;
		}
		if (m_currentVoiceInfo.m_chance >= Random.Range(0f, 1f))
		{
			m_audioSource.pitch = 1f;
			m_audioSource.volume = 1f;
			m_audioSource.clip = m_currentVoiceInfo.m_audioClip.GetData();
			m_audioSource.Play();
			m_lockAudio = true;
		}
	}

	public void OnSingleKill(Character current, List<Character> targets)
	{
	}

	public void OnDoubleKill(Character current, List<Character> targets)
	{
	}

	public void OnTripleKill(Character current, List<Character> targets)
	{
	}

	public void OnSingleGore(Character current, List<Character> targets)
	{
		// Only the first target is read, so the list must hold at least one character; the summary
		// gore flags are then checked for the head bit.
		CharacterPart summaryGore = targets[0].GetReceivePunch().GetSummaryGore();
		if (CharacterPartExtensions.HasFlag(summaryGore, CharacterPart.head))
		{
			if (m_player.GetWeaponMain().IsMace())
			{
				// This call goes through the character's PlayVoice rather than straight to
				// PlayVoiceSound, unlike the double and triple gore handlers. A weapon that is
				// neither a mace nor a sword plays nothing.
				m_player.PlayVoice(VoiceType.GoreHeadMace);
			}
			else if (m_player.GetWeaponMain().IsSword())
			{
				m_player.PlayVoice(VoiceType.GoreHeadSword);
			}
		}
	}

	public void OnDoubleGore(Character current, List<Character> targets)
	{
		PlayVoiceSound(VoiceType.CruelMultiKill);
	}

	public void OnTripleGore(Character current, List<Character> targets)
	{
		PlayVoiceSound(VoiceType.CruelMultiKill);
	}

	public void OnSingleStun(Character current, List<Character> targets)
	{
	}

	public void OnDoubleStun(Character current, List<Character> targets)
	{
	}

	public void OnTripleStun(Character current, List<Character> targets)
	{
	}
}
