/*
 * Forces an entry action on the character spawned at a RespawnPoint and finishes when its entry or
 * long active task ends. The first Update after that task begins reads the current animation's
 * markers for a suicide moment and an entry sound. Later Updates compare the task time with those
 * markers, firing a lethal head hit and playing m_audioClip once each, and unload the clip when
 * the task ends.
 */
using UnityEngine;

public class CharacterEntryAction : ScenrioAction
{
	[SerializeField] private GameObject m_targetCharacter;
	[SerializeField] private AudioClip m_audioClip;
	/// <summary>
	/// Set once the markers have been read; after that, Update only checks the markers and whether
	/// the task has ended.
	/// </summary>
	private bool		m_animRunning;
	/// <summary>
	/// -1 means no marker is pending; the value is set from the marker's frame and compared with
	/// the task's current time.
	/// </summary>
	private float		m_mrkSuicide	= -1;
	private float		m_mrkSoundEntry	= -1;
	[SerializeField]
	private CharacterStateControllerHuman.Action		m_entryType		= CharacterStateControllerHuman.Action.EntryStandard;

    public override void Init()
    {
    }

    public override void StartAction()
    {
		CharacterHuman ch				= GetCharacter();
		CharacterStateControllerHuman sc		= ch.GetStateController();
		sc.SetForceState(m_entryType, true);
	}

    public override void Update()
	{
		CharacterHuman ch				= GetCharacter();
		CharacterTask task				= ch.GetLocomotion().GetTaskDispather().GetCurrentTask();
		if ( m_animRunning == true )
		{
			if ( ch.GetLocomotion().GetModeNormal().IsEntryOrLongActiveTask() == false )
			{
				m_finished				= true;
				ResourcesProvider.UnloadAsset( m_audioClip );
				return;
			}

			// Once past the suicide marker the character takes a head hit equal to its current
			// health. The hit happens only once, because the marker is reset to -1.
			if ( m_mrkSuicide >= 0 && task.GetCurrentTime() > m_mrkSuicide )
			{
				Punchable.PunchInfo hit		= GetCharacter().GetSendPunch();
				hit.Clear();
				hit.m_valid					= true;
				hit.m_damageDone			= GetCharacter().GetHealth().GetCurrentHealth();
				hit.m_type					= PunchType.PunchSpeciul;
				hit.m_enemy					= GetCharacter();
				hit.m_weapon				= GetCharacter().GetWeaponMain();
				hit.m_partPrecut			= CharacterPart.Head;
				GetCharacter().TakeHit( hit, false );
				m_mrkSuicide				= -1;
			}
			
			if ( m_mrkSoundEntry >= 0 && task.GetCurrentTime() > m_mrkSoundEntry )
			{
				AudioSource[] audios		= ch.GetComponents<AudioSource>();
				// Uses the second AudioSource on the character, so at least two must be present.
				AudioSource audio			= audios[1];
				audio.clip					= m_audioClip;
				audio.Play();
				m_mrkSoundEntry				= -1;
			}

			return;
		}
		// Before the entry task starts nothing is read, and the step keeps waiting.
		if ( ch.GetLocomotion().GetModeNormal().IsEntryOrLongActiveTask() == false )
		{
			return;
		}

		string currAnimationName				= task.GetCurAnimationName();
		AnimInfoStorage.MarkerInfo[] markerInfo	= SingletonGameObject<AnimInfoStorage>.Instance.GetMarkers( currAnimationName );

		if ( markerInfo != null )
		{
			foreach( AnimInfoStorage.MarkerInfo info in markerInfo )
			{
				if(info.m_name == "mrk_suicide")
				{
					m_mrkSuicide			= info.m_frame;
				}
				else
				if(info.m_name == "mrk_sound_entry")
				{
					m_mrkSoundEntry			= info.m_frame;
				}
			}
		}

		m_animRunning						= true;
    }

	private CharacterHuman GetCharacter()
	{
		Character ch		= m_targetCharacter.GetComponent<RespawnPoint>().Respawn.Character;
		return ch as CharacterHuman;
	}
}
