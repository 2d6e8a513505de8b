/*
 * Drives a human through a lion quick-time event, one instance per character. OnActivate fetches
 * the lion, disarms the character, turns off their collision, makes the character hit-immune and,
 * for the player, switches to the lion camera. Every Tick first pulls the character onto the lion
 * with Magnet, then advances a state machine: Waiting, then Overturn, then Fighting. From Fighting
 * it moves on to LionDefeat only when OnStartLionDefeat is called from outside. OnActivate must
 * run before Tick, because Magnet reads m_lion and the initial Number state has no case in the
 * switch. NeedShowTapButton reports when the tap prompt belongs on screen.
 */
using UnityEngine;

[System.Serializable]
public class CharacterModeControllerHumanQTELion : CharacterModeControllerHuman 
{
	#region Vars

	public enum State 
	{
		Waiting,
		Overturn,
		Fighting,
		LionDefeat,

		Number
	}

	CharacterLion   m_lion;
	/// <summary>
	/// Starts at the Number sentinel until OnActivate sets it to Waiting.
	/// </summary>
	State 			m_state = State.Number;
	/// <summary>
	/// Set once the character has reached the lion. From then on Magnet snaps straight onto the
	/// lion instead of stepping toward it.
	/// </summary>
	bool 			m_magnetDone;

	[SerializeField]
	float 			m_magnetPower = 10;

	#endregion


	#region ControllerInterface

	public CharacterModeControllerHumanQTELion() : base(CharacterModeControllerHuman.Type.QTELion)
	{
	}

	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);
	}

	public override void OnActivate()
	{
		base.OnActivate();

		// Runs before m_lion is fetched and before the state is set to Waiting.
		ProcessHit();

		m_lion = GetCharacter().GetQTELion();

		// Caches the dust marker time of the overturn task. The Overturn state later overwrites it
		// with -1 once the dust effect has played, and NeedShowTapButton reads that -1.
		m_ls.m_mrkDustFallDown = CharacterTaskHelper.GetMarkerFrame(m_tasks[m_ls.m_idOverturn], "mrk_dust_fall_down");


		m_state = State.Waiting;

		GetCharacter().DetachWeapon(GetCharacter().GetWeaponLeft());
		GetCharacter().DetachWeapon(GetCharacter().GetWeaponRight());

		if(GetCharacter().IsPlayer() == true)
		{
			SingletonManual<CameraManager>.Instance.SetCamera("CameraQTELion", false);

			SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.Qte);

			CharacterHelper.Disable(GetCharacter());
		}

		// Collision between the two stays off for the whole event. OnStartLionDefeat turns it back
		// on.
		GetCharacter().GetDetachController().CollisionOff(GetCharacter(), m_lion);



		GetCharacter().SetHitImmune(true);
		m_magnetDone=false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();

		if(GetCharacter().IsPlayer() == true)
		{
			SingletonManual<CameraManager>.Instance.FinishCameraEffect(CameraEffect.Type.Qte);

			CharacterHelper.Enable(GetCharacter());

			// Input is disabled again after Enable when the character is still caught in a
			// foothold trap.
			if(GetCharacter().StateIsTrap() && GetCharacter().GetLastTrap().GetTrapType() == Trap.Type.Foothold)
			{
				CharacterHelper.DisableInput(GetCharacter());
			}
			
			if(GetCharacter().GetOpponent() == null || GetCharacter().GetHealth().IsDead())
			{
				SingletonManual<CameraManager>.Instance.SetCamera("CameraNeutral", false);
			}
			else
			{
				SingletonManual<CameraManager>.Instance.SetCamera("CameraFight", false);
			}
		}

		m_lion = null;
	}

	#endregion


	#region Updates

	public override void Tick()
	{
		base.Tick();


		// Runs before the switch on every tick, so the character keeps following the lion in every
		// state except LionDefeat.
		Magnet();


		switch(m_state)
		{
		////////////////////
		// Waiting
		////////////////////
		case State.Waiting:
			{
				// Waits until the task system has made the overturn task current.
				if(m_curID == m_ls.m_idOverturn)
				{
					m_state = State.Overturn;
				}
			}
			break;

		////////////////////
		// Overturn
		////////////////////
		case State.Overturn:
			{
				// The >= 0 check makes the dust effect fire once. After firing, the marker is set
				// to -1, which also switches on NeedShowTapButton.
				if(m_ls.m_mrkDustFallDown >= 0.0f && m_tasks[m_ls.m_idOverturn].GetCurrentTime() > m_ls.m_mrkDustFallDown)
				{
					m_ls.m_mrkDustFallDown = -1.0f;

					SingletonGameObject<EffectManager>.Instance.PlayEffect(m_ls.m_fallEffectId, GetCharacter().GetTransform());
				}

				if(m_tasks[m_ls.m_idOverturn].IsFinished() == true)
				{
					QueueTask(m_ls.m_idLionFighting);
					m_state = State.Fighting;
				}
			}
			break;

		////////////////////
		// Fighting
		////////////////////
		case State.Fighting:
			{

			}
			break;

		////////////////////
		// LionDefeat
		////////////////////
		case State.LionDefeat:
			{
				// This branch runs on every tick after the mrk_detach marker (0.5 is passed as the
				// fallback). The release steps therefore repeat until the task changes.
				if(m_curID == m_ls.m_idLionAttack)
				{
					if(m_curTask.GetCurrentTime() > CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_detach", 0.5f))
					{
						GetCharacter().SetQTELion(null);

						GetCharacter().SetHitImmune(false);

						SingletonManual<CameraManager>.Instance.FinishCameraEffect(CameraEffect.Type.Qte);
					}
				}
			}
			break;
		default:
			Assert.Throw("Unknown state '"+m_state+"'!");
			break;
		}
	}

	public void OnStartLionDefeat()
	{
		if(m_lion == null)
		{
			return;
		}

		// Restores collision with the lion, passing 2 as an extra argument.
		GetCharacter().GetDetachController().CollisionOn(GetCharacter(), m_lion, 2);

		// Passing true to QueueTask here selects a different overload than the plain QueueTask
		// call used for the fighting task.
		QueueTask(m_ls.m_idLionAttack, true);

		m_state = State.LionDefeat;
	}

	void Magnet()
	{
		if(m_state == State.LionDefeat)
		{
			return;
		}

		// Faces the character opposite to the lion's facing.
		GetCharacter().SetDirection(-m_lion.GetDirection());

		Vector3 dirToLion = m_lion.GetPosition()-GetCharacter().GetPosition();
		dirToLion.y = 0;
		// Moves at most m_magnetPower times deltaTime per frame. Example: power 10 at 0.02 s gives
		// 0.2 units per frame, so a 1.0 gap closes in four steps plus one final snap of the last
		// 0.2.
		if(m_magnetDone==false && dirToLion.magnitude > Time.deltaTime*m_magnetPower)
		{
			GetCharacter().Move(dirToLion.normalized*Time.deltaTime*m_magnetPower);
		}
		else
		{
			GetCharacter().Move(dirToLion);
			m_magnetDone = true;
		}
	}

	public bool NeedShowTapButton()
	{
		// True only while this mode is active, after the dust effect has fired and before the lion
		// defeat starts.
		return IsActive() && m_ls.m_mrkDustFallDown == -1.0f && !(m_state == State.LionDefeat);
	}
	#endregion
}
