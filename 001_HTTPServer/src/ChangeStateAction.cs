/*
 * Drives a scenario character into a CharacterStateController status and decides when that step is
 * finished. Init resolves the target: a RespawnPoint becomes its spawned character, and a Trigger
 * is hooked so that entering it ends the step. StartAction sets the status and subscribes to
 * punches. MoveToPoint keeps running until the character comes within 1 unit of the target, enters
 * the trigger or is punched; any other status finishes at once.
 */
using UnityEngine;

public class ChangeStateAction : ScenrioAction
{
	public GameObject 					m_targetCharacter;
	public CharacterStateController.Status		m_state;
	public GameObject					m_target;
	public bool							m_idleAfter;
	public bool							m_run;

	/// <summary>
	/// Set by the punch handler and acted on in the next Update, which then finishes the step.
	/// </summary>
	private bool						m_needFinish;
	public bool							m_isStarted;
	
	private Trigger						m_trigger;

	public override void Init()
	{
		m_isStarted				= false;
		m_needFinish			= false;
		if ( m_target != null )
		{
			RespawnPoint respawnPoint = m_target.GetComponent<RespawnPoint>();
			if ( respawnPoint != null )
			{
				// From here on m_target is the spawned character itself, so the move point follows
				// that character.
				m_target		= respawnPoint.Respawn.Character.gameObject;
			}
			else
			{
				m_trigger		= m_target.GetComponent<Trigger>();

				if ( m_trigger != null )
				{
					m_trigger.OnTrigger += OnTrigger;
					m_trigger.enabled	= true;
				}
			}
		}
	}

	public override void ReInit()
	{
		// A finished step has already had both handlers removed by Finish, so they are removed
		// here only while it is still pending.
		if ( m_finished == false )
		{
			GetCharacter().EventCharacterPunched -= OnCharacterPunched;
			if ( m_trigger != null )
			{
				m_trigger.OnTrigger -= OnTrigger;
			}
		}

		base.ReInit();
	}

	public GameObject GetTarget()
	{
		return m_target;
	}

	public override void StartAction()
	{
		m_isStarted				= true;
		Character ch			= GetCharacter();
		TrapFoothold fh			= ch.gameObject.GetComponentInChildren<TrapFoothold>();
		if ( fh != null )
		{
			fh.FreeTargetImideatly( true );
		}
		CharacterStateController stateController	= ch.GetStateController();
		switch ( m_state )
		{
		case CharacterStateController.Status.MoveToPoint :
			{
				stateController.SetMovePoint(m_target, m_run);
				m_finished			= false;
			}
			break;
		case CharacterStateController.Status.Idle :
			{
				stateController.SetMovePoint(m_target);
				m_finished			= true;
			}
			break;
		case CharacterStateController.Status.Normal :
			{
				stateController.SetMovePoint(null);
				m_finished			= true;
			}
			break;
		}

		stateController.SetStatus( m_state );
		ch.EventCharacterPunched		+= OnCharacterPunched;

		// Only MoveToPoint keeps running; any other status calls Finish at once, which also
		// removes the punch handler that was just added.
		if ( m_state != CharacterStateController.Status.MoveToPoint )
		{
			Finish( ch );
		}
	}

	public override void Update()
	{
		if ( m_isStarted == false )
		{
			return;
		}
		Character ch			= null;
		// After a punch, a trigger-based step first destroys the character's capsule collider and
		// CharacterCollision and disables the trigger, then finishes.
		if ( m_needFinish == true )
		{
			ch					= GetCharacter();
			if ( m_trigger != null )
			{
				CapsuleCollider collider = ch.GetComponent<CapsuleCollider>();
				if ( collider )
				{
					Destroy( collider );
				}
				CharacterCollision collision = ch.GetComponent<CharacterCollision>();
				if ( collision )
				{
					Destroy( collision );
				}
				m_trigger.enabled		= false;
			}
			Finish( ch );

			return;
		}
		// With a trigger in use, arrival is detected by OnTrigger rather than by distance.
		if ( m_trigger != null )
		{
			return;
		}

		ch						= GetCharacter();
		// Squared distance under 1 means within 1 unit; for example, offsets of 0.6 and 0.7 give
		// 0.36 + 0.49 = 0.85, which finishes.
		if ( (m_target.transform.position - ch.GetPosition()).sqrMagnitude < 1.0f )
		{
	 		Finish( ch );
		}
	}

	private void Finish( Character ch )
	{
		ch.EventCharacterPunched -= OnCharacterPunched;
		if ( m_trigger != null )
		{
			m_trigger.OnTrigger -= OnTrigger;
		}
		m_isStarted				= false;
		m_needFinish			= false;
		m_finished				= true;
		if ( m_idleAfter == true )
		{
			CharacterStateController stateController	= ch.GetStateController();
			stateController.SetStatus( CharacterStateController.Status.Idle );
			stateController.SetMovePoint( null );
		}
	}

	private Character GetCharacter()
	{
		Character ch = m_targetCharacter.GetComponent<Character>();
		if(ch == null)
		{
			ch		= m_targetCharacter.GetComponent<RespawnPoint>().Respawn.Character;
		}

		return ch;
	}

	public void OnCharacterPunched( Character current, Character attacker, Punchable.PunchInfo sendPunchInfo )
	{
		m_needFinish			= true;
	}

	private void OnTrigger( Collider collider )
	{
		if ( m_isStarted == false )
		{
			return;
		}
		Character ch		= GetCharacter();
		if ( ch == null )
		{
			return;
		}
		// Only the driven character's own collider ends the step; other objects entering the
		// trigger are ignored.
		if ( collider.gameObject != ch.gameObject )
		{
			return;
		}

		Finish( ch );
	}
}
