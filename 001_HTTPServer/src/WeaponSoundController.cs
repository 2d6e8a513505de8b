/*
 * Holds one MultiSound per weapon sound event and drives them. Init, DeInit, Tick, PlaySound and
 * FadeSound carry Conditional MP_CLIENT, so calls to them compile away unless that symbol is
 * defined. Init reads a set of sounds to skip from the QualityManager; whoosh and putOff are then
 * neither initialised nor played when flagged. GetAudioClipsForLock gathers clips into one set.
 * PlaySound records the requested type for GetLastSound.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class WeaponSoundController
{
	[Flags]
	public enum SoundType
	{
		None		= 0,
		hitBlock	= 1 << 0,
		hitBody		= 1 << 1,
		hitShield	= 1 << 2,
		hitWeapon	= 1 << 3,
		whoosh		= 1 << 4,
		superHit	= 1 << 5,
		superHitStart	= 1 << 6,
		superHitStartDouble	= 1 << 7,
		superHitEnd		= 1 << 8,
		breakable		= 1 << 9,
		pickUp			= 1 << 10,
		putOff			= 1 << 11,
		dropAward		= 1 << 12,
		
		Number			= 1 << 13,
	}

	/// <summary>
	/// Stays None until Init sets it, which includes builds where Init is compiled away.
	/// </summary>
	private SoundType m_unusedSounds;
	
	public MultiSound m_hitBody;
	public MultiSound m_hitBlock;
	public MultiSound m_hitShield;
	public MultiSound m_hitWeapon;
	public MultiSound m_whoosh;
	public MultiSound m_superHit;
	public MultiSound m_superHitStart;
	public MultiSound m_superHitStartDouble;
	public MultiSound m_superHitEnd;
	public MultiSound m_breakable;
	public MultiSound m_pickUp;
	public MultiSound m_putOff;
	public MultiSound m_dropAward;
	
	/// <summary>
	/// Starts at Number, so GetLastSound returns Number before any PlaySound call. It is also
	/// updated when the chosen sound is skipped.
	/// </summary>
	private SoundType m_lastSound = SoundType.Number;
	
	[Conditional("MP_CLIENT")]
	public void Init()
	{
		m_unusedSounds = SingletonGameObject<QualityManager>.Instance.GetUnusedWeaponSound();

		m_hitBody.Init();
		m_hitBlock.Init();
		m_hitShield.Init();
		m_hitWeapon.Init();

		// Only whoosh and putOff are checked against the skip set; DeInit and PlaySound repeat the
		// same check for both.
		if(!EnumHelpers.HasFlag(m_unusedSounds, SoundType.whoosh))
		{	
			m_whoosh.Init();
		}

		m_superHit.Init();
		m_superHitStart.Init();
		m_superHitStartDouble.Init();
		m_superHitEnd.Init();
		m_breakable.Init();
		m_pickUp.Init();

		if(!EnumHelpers.HasFlag(m_unusedSounds, SoundType.putOff))
		{
			m_putOff.Init();
		}

		m_dropAward.Init();
	}
	
	[Conditional("MP_CLIENT")]
	public void DeInit()
	{
		m_hitBody.DeInit();
		m_hitBlock.DeInit();
		m_hitShield.DeInit();
		m_hitWeapon.DeInit();
		
		if(!EnumHelpers.HasFlag(m_unusedSounds, SoundType.whoosh))
		{
			m_whoosh.DeInit();
		}

		m_superHit.DeInit();
		m_superHitStart.DeInit();
		m_superHitStartDouble.DeInit();
		m_superHitEnd.DeInit();
		m_breakable.DeInit();
		m_pickUp.DeInit();

		if(!EnumHelpers.HasFlag(m_unusedSounds, SoundType.putOff))
		{
			m_putOff.DeInit();
		}

		m_dropAward.DeInit();
	}
	
	/// <summary>
	/// Not conditional, so it runs in every build. The set holds a clip shared by several sounds
	/// once. pickUp, putOff and dropAward clips are not added.
	/// </summary>
	public HashSet<StreamAssetFromResources<AudioClip>> GetAudioClipsForLock()
	{
		HashSet<StreamAssetFromResources<AudioClip>> soundsForLock = new HashSet<StreamAssetFromResources<AudioClip>>();
		
		soundsForLock.UnionWith(m_hitBody.GetAudioClips());
		soundsForLock.UnionWith(m_hitBlock.GetAudioClips());
		soundsForLock.UnionWith(m_hitShield.GetAudioClips());
		soundsForLock.UnionWith(m_hitWeapon.GetAudioClips());

		if(!EnumHelpers.HasFlag(m_unusedSounds, SoundType.whoosh))
		{
			soundsForLock.UnionWith(m_whoosh.GetAudioClips());
		}

		soundsForLock.UnionWith(m_superHit.GetAudioClips());
		soundsForLock.UnionWith(m_superHitStart.GetAudioClips());
		soundsForLock.UnionWith(m_superHitStartDouble.GetAudioClips());
		soundsForLock.UnionWith(m_superHitEnd.GetAudioClips());
		soundsForLock.UnionWith(m_breakable.GetAudioClips());
		
		return soundsForLock;
	}
	
	[Conditional("MP_CLIENT")]
	public void Tick()
	{
		// Only the two super-hit sounds advance per frame, and they are the two that FadeSound can
		// fade.
		m_superHit.Tick();
		m_superHitEnd.Tick();
	}

	[Conditional("MP_CLIENT")]
	public void PlaySound(SoundType type)
	{
		// Recorded before the switch, so a combined or unlisted value still becomes the last sound
		// while playing nothing.
		m_lastSound = type;
		
		switch (type)
		{
			case SoundType.hitBlock:
				m_hitBlock.Play();
				break;
			case SoundType.hitBody:
				m_hitBody.Play();
				break;
			case SoundType.hitShield:
				m_hitShield.Play();
				break;
			case SoundType.hitWeapon:
				m_hitWeapon.Play();
				break;
			case SoundType.whoosh:
				
				if(!EnumHelpers.HasFlag(m_unusedSounds, SoundType.whoosh))
				{
					m_whoosh.Play();
				}
				break;
			case SoundType.superHit:
				m_superHit.Play();
				break;
			case SoundType.superHitStart:
				m_superHitStart.Play();
				break;
			case SoundType.superHitStartDouble:
				m_superHitStartDouble.Play();
				break;
			case SoundType.superHitEnd:
				m_superHitEnd.Play();
				break;
			case SoundType.breakable:
				m_breakable.Play();
				break;
			case SoundType.pickUp:
				m_pickUp.Play();
				break;
			case SoundType.putOff:

				if(!EnumHelpers.HasFlag(m_unusedSounds, SoundType.putOff))
				{
					m_putOff.Play();
				}
				break;
			case SoundType.dropAward:
				m_dropAward.Play();
				break;
		}
	}
	
	public SoundType GetLastSound()
	{
		return m_lastSound;
	}

	[Conditional("MP_CLIENT")]
	public void FadeSound(SoundType type)
	{
		// A superHitStart request fades m_superHit and a superHitEnd request fades m_superHitEnd;
		// every other type does nothing.
		switch (type)
		{
			case SoundType.superHitStart:
				m_superHit.SetFade(true);
				break;
			case SoundType.superHitEnd:
				m_superHitEnd.SetFade(true);
				break;
		}
	}
	
	/// <summary>
	/// Prints every sound, skipped ones included, each after its field name and a newline.
	/// </summary>
	public override string ToString()
	{
		string str = "WeaponSoundController:\n";
		str+=" m_hitBody\n" + m_hitBody;
		str+=" m_hitBlock\n" + m_hitBlock;
		str+=" m_hitShield\n" + m_hitShield;
		str+=" m_hitWeapon\n" + m_hitWeapon;
		str+=" m_whoosh\n" + m_whoosh;
		str+=" m_superHit\n" + m_superHit;
		str+=" m_superHitStart\n" + m_superHitStart;
		str+=" m_superHitStartDouble\n" + m_superHitStartDouble;
		str+=" m_superHitEnd\n" + m_superHitEnd;
		str+=" m_breakable\n" + m_breakable;
		str+=" m_pickUp\n" + m_pickUp;
		str+=" m_putOff\n" + m_putOff;
		str+=" m_dropAward\n" + m_dropAward;

		return str;
	}
}
