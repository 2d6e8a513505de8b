/*
 * Forces a human character into the configured action and finishes at once. The character is the
 * component on the object, or else the character spawned at its RespawnPoint, cast to
 * CharacterHuman.
 */
using UnityEngine;

public class DoActionAction : ScenrioAction
{
	[SerializeField]
	private GameObject 	m_character;
	[SerializeField]
	private CharacterStateControllerHuman.Action	m_action;

    public override void StartAction()
    {
		CharacterHuman ch			= GetCharacter( m_character );
		ch.GetStateController().SetForceState( m_action, true );

		m_finished					= true;
	}

	private CharacterHuman GetCharacter( GameObject go )
	{
		CharacterHuman ch = go.GetComponent<CharacterHuman>();
		
		if(ch == null)
		{
			ch = go.GetComponent<RespawnPoint>().Respawn.Character as CharacterHuman;
		}

		return ch;
	}
}
