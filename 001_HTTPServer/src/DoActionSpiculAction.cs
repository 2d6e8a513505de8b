/*
 * Forces a CharacterSpiculus into the configured Spiculus action and finishes at once.
 * GetCharacter takes the component on the object, or else the RespawnPoint's spawned character;
 * the cast gives null for another character type.
 */
using UnityEngine;

public class DoActionSpiculAction : ScenrioAction
{
	[SerializeField]
	private GameObject 	m_character;
	[SerializeField]
	private CharacterStateControllerSpiculus.Action	m_action;

    public override void StartAction()
    {
		CharacterSpiculus ch			= GetCharacter( m_character );
		ch.GetStateController().SetForceState( m_action, true );

		m_finished					= true;
	}

	private CharacterSpiculus GetCharacter( GameObject go )
	{
		CharacterSpiculus cs = go.GetComponent<CharacterSpiculus>();
		
		if(cs == null)
		{
			cs = go.GetComponent<RespawnPoint>().Respawn.Character as CharacterSpiculus;
		}

		return cs;
	}
}
