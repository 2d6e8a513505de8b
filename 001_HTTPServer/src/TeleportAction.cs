/*
 * Teleports a character after a one-second delay. StartAction frees it from any TrapFoothold among
 * its children and sets it idle; Update then accumulates time and, once past the delay, moves it
 * to m_tragetPoint, sets m_lookToPoint as its move point if given, sets it idle again and
 * finishes.
 */
using UnityEngine;

public class TeleportAction : ScenrioAction 
{
	public override void StartAction() {
		Character targetCharacter = GetCharacter();
		
		TrapFoothold foothold = targetCharacter.GetComponentInChildren< TrapFoothold >();
		if ( foothold != null ) {
			foothold.FreeTargetImideatly( true );
		}
		
		SetIdle( targetCharacter );

		m_time = 0.0f;
		m_started = true;
	}
	
	/// <summary>
	/// Takes the Character on m_targetCharacter, or else the one spawned by its RespawnPoint;
	/// Update looks it up again rather than caching it.
	/// </summary>
	private Character GetCharacter()
	{
		Character targetCharacter = m_targetCharacter.GetComponent<Character>();

        if (targetCharacter == null)
        {
            targetCharacter = m_targetCharacter.GetComponent<RespawnPoint>().Respawn.Character;
        }

		return targetCharacter;
	}

	private void SetIdle( Character character ) {
		character.GetStateController().SetStatus( CharacterStateController.Status.Idle );
	}
	
	public override void Update() {
		if ( m_started ) {
			m_time += Time.deltaTime;
			if ( m_time > m_delay ) {
				Character targetCharacter = GetCharacter();
				
				targetCharacter.SetPosition( m_tragetPoint.transform.position );
				
				CharacterStateController stateController = targetCharacter.GetStateController();
				if( m_lookToPoint != null ) {
	                stateController.SetMovePoint( m_lookToPoint );
				}
				stateController.SetStatus( CharacterStateController.Status.Idle );
				
				m_finished = true;
			}
		}
	}
	
	public GameObject m_targetCharacter;
	public GameObject m_tragetPoint;
	
	public GameObject m_lookToPoint;
	
	private bool  m_started = false;
	private float m_time = 0.0f;
	/// <summary>
	/// Private and not serialized, so it stays at one second.
	/// </summary>
	private float m_delay = 1.0f;
}
