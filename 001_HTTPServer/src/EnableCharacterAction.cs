/*
 * Enables or disables a character through CharacterHelper and finishes. The target may be the
 * character itself or a RespawnPoint holding it.
 */
using UnityEngine;

public class EnableCharacterAction : ScenrioAction
{
	public GameObject m_targer;
	public bool m_enable;

    public override void StartAction()
    {
		Character ch		= m_targer.GetComponent<Character>();
		if ( ch == null )
		{
			ch				= m_targer.GetComponent<RespawnPoint>().Respawn.Character;
		}
		if ( m_enable == true )
		{
			CharacterHelper.Enable( ch );
		}
		else
		{
			CharacterHelper.Disable( ch );
		}

		m_finished = true;
    }
}
