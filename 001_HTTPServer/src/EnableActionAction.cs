/*
 * Allows or forbids one human action on a character and finishes at once. SetDisableState receives
 * the inverse of m_enable, so enabling clears the disabled flag. The target may be the character
 * itself or a RespawnPoint holding it.
 */
using UnityEngine;

public class EnableActionAction : ScenrioAction
{
	[SerializeField]
	private GameObject 	m_character;
	[SerializeField]
	private CharacterStateControllerHuman.Action	m_action;
	[SerializeField]
	private bool		m_enable;

	public override void StartAction()
	{
		CharacterHuman ch 	= GetCharacter( m_character );
		ch.GetStateController().SetDisableState( m_action, !m_enable );

	    m_finished = true;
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
