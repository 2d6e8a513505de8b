/*
 * Runs a scripted grab-and-beat sequence for this boss as a state machine. ProcessAttack is called
 * from Tick, queues one special task per state and moves on when task time passes named markers,
 * while LateTick calls Magnite to pull and turn the grabbed opponent toward this character's arm.
 * The order is Hammer, Catch, Attack2 to Attack5, AttackFinal, then Number. Number has no case, so
 * ProcessAttack does nothing there until OnDeactivate resets the state to Hammer. Attach records
 * the opponent as the QTE human and subscribes to its punched event, DeferredAttach starts the
 * magnet and turns collisions off, and Detach undoes both. Init must run before task IDs are
 * compared, and OnActivate before Magnite or OnDeactivate read the cached transforms and opponent.
 */
using UnityEngine;

[System.Serializable]
public class CharacterModeControllerSpiculusQTE : CharacterModeControllerSpiculus
{
	/// <summary>
	/// The order of values is the order of the sequence; Number is the end state that ProcessAttack
	/// has no case for.
	/// </summary>
	public enum State : int
	{
		Hammer = 0,
		Catch,
		Attack2,
		Attack3,
		Attack4,
		Attack5,
		AttackFinal,
		Number
	}

	
	State m_state;

	/// <summary>
	/// One PunchInfo is reused for every hit from DoDamage, with its fields overwritten before each
	/// TakeHit.
	/// </summary>
	Punchable.PunchInfo m_punchInfo = new Punchable.PunchInfo();
	
	Transform m_tagShoulder;
	Transform m_tagArm;
	Transform m_leftHand;
	Character m_opponent;
	/// <summary>
	/// Set by DeferredAttach and cleared by Detach; while it is false, Magnite does nothing.
	/// </summary>
	bool m_magnite = false;
	/// <summary>
	/// False while the opponent is still being pulled in steps; once true, Magnite moves the
	/// opponent by the whole offset on each call, so it stays on the arm.
	/// </summary>
	bool m_magnetDone = false;
	/// <summary>
	/// Makes each state's hit land once. DoDamage and the Hammer branch set it, and each move to
	/// the next attack state clears it.
	/// </summary>
	bool m_damageDone = false;
	bool m_punched = false;
	
	/// <summary>
	/// Each task ID stays -1 until Init looks it up; there is one per state from Hammer to
	/// AttackFinal.
	/// </summary>
	int m_idSpecial_1 = -1;
	int m_idSpecial_2 = -1;
	int m_idSpecial_3 = -1;
	int m_idSpecial_4 = -1;
	int m_idSpecial_5 = -1;
	int m_idSpecial_6 = -1;
	int m_idSpecial_7 = -1;

	[SerializeField] float m_rotVelAttack = 0.5f;
	[SerializeField] float m_rotVelStand = 5f;
	[SerializeField] float m_magnetPower = 10f;
	[SerializeField] float m_handDamage = 50f;
	[SerializeField] float m_finalDamage = 150f;
	[SerializeField] float m_rotationAngle = 135f;
	[SerializeField] PunchType m_finalPunch = PunchType.UppercutLead;
	[SerializeField] float m_hammerAttackAmp = 1f;

	public CharacterModeControllerSpiculusQTE() : base(Type.QTE) { }

	public override void Init( CharacterLocomotion locomotion )
	{
		base.Init( locomotion );
		m_idSpecial_1 = GetTaskID("Hand Special 1 1");
		m_idSpecial_2 = GetTaskID("Hand Special 1 2");
		m_idSpecial_3 = GetTaskID("Hand Special 1 3");
		m_idSpecial_4 = GetTaskID("Hand Special 1 4");
		m_idSpecial_5 = GetTaskID("Hand Special 1 5");
		m_idSpecial_6 = GetTaskID("Hand Special 1 6");
		m_idSpecial_7 = GetTaskID("Hand Special 1 7");
	}

	/// <summary>
	/// Locks this character onto the player and caches the bones that Magnite and DoDamage use: the
	/// opponent's right shoulder tag, this character's arm tag and its left hand. It also makes
	/// this character immune to hits for the whole sequence.
	/// </summary>
	public override void OnActivate()
	{
		SingletonManual<LockManager>.Instance.Lock( GetCharacter(), new Target(SingletonManual<CharacterManager>.Instance.GetPlayer()) );
		Character target = GetCharacter().GetOpponent().GetCharacter();
		m_tagShoulder = Utils.FindChildRecursive(target.GetTransform(), "tag_right_shoulder");
		m_tagArm = Utils.FindChildRecursive(GetCharacter().GetTransform(), "tag_arm");
		m_leftHand = Utils.FindChildRecursive(GetCharacter().GetTransform(),"LeftHandMiddle1");
		m_opponent = GetCharacter().GetOpponent().GetCharacter();
		m_damageDone = false;
		m_punched = false;
		GetCharacter().SetHitImmune(true);
		GetCharacter().GetHealth().ClearBleeding();
	}
	
	public override void OnDeactivate()
	{
		// Picks the neutral camera when the fight is over for the opponent (it has no opponent of
		// its own, or it is dead) and the fight camera otherwise. The camera is switched only when
		// the main camera's name differs.
		if( (m_opponent.GetOpponent() == null) || m_opponent.GetHealth().IsDead() )
		{
			if(SingletonManual<CameraManager>.Instance.GetMainCamera().name != "CameraNeutral")
			{
				SingletonManual<CameraManager>.Instance.SetCamera("CameraNeutral");
			}
		}
		else if(SingletonManual<CameraManager>.Instance.GetMainCamera().name != "CameraFight")
		{
			SingletonManual<CameraManager>.Instance.SetCamera("CameraFight");
		}
		
		m_opponent = null;
		m_tagShoulder = null;
		m_tagArm = null;
		m_leftHand = null;
		GetCharacter().SetHitImmune(false);
		m_state = State.Hammer;
	}

	protected void Magnite()
	{
		if( m_magnite )
		{
			// Both directions are flattened to the ground plane, so the opponent turns only around
			// the vertical axis; it is then turned a further m_rotationAngle, 135 degrees by
			// default.
			Vector3 handDir	= m_tagArm.forward;	handDir.y = 0f;	handDir.Normalize();
			Vector3 torsoDir = m_tagShoulder.forward; torsoDir.y = 0f;
			float dirAngle = Helper.Angle360(handDir, torsoDir);
			m_opponent.SetRotation(m_opponent.GetRotation() * Quaternion.AngleAxis(-dirAngle, Vector3.up) * Quaternion.AngleAxis(-m_rotationAngle, Vector3.up), true);
			
			// offsetPos runs from the opponent's shoulder to this character's arm tag, so moving
			// the opponent by it lines the two up.
			Vector3 offsetPos = m_tagArm.position - m_tagShoulder.position;
			// Each call pulls at most m_magnetPower * deltaTime. With 10 and 0.02 s the step is
			// 0.2: an offset of 0.5 moves 0.2, and an offset of 0.15 is closed in one move, which
			// ends the pull.
			if( !m_magnetDone && (offsetPos.magnitude > Time.deltaTime * m_magnetPower))
			{
				m_opponent.Move(offsetPos.normalized * Time.deltaTime * m_magnetPower );
			}
			else
			{
				m_opponent.Move(offsetPos);
				m_magnetDone = true;
			}
		}
	}

	public override void Tick()
	{
		ProcessAttack();
	}

	public void LateTick()
	{
		Magnite();
	}

	/// <summary>
	/// Starts the sequence at Catch with the QTE camera and skips the Hammer swing. Attach runs
	/// first because Catch reads GetQTEHuman.
	/// </summary>
	public void StartFromCath()
	{
		Attach();
		
		m_state = State.Catch;
		SingletonManual<CameraManager>.Instance.SetCamera("CameraQTESpiculus");
	}

	void Attach()
	{
		m_magnetDone = false;
		GetCharacter().SetQTEHuman(GetCharacter().GetOpponent().GetCharacter() as CharacterHuman);
		GetCharacter().GetQTEHuman().EventCharacterPunched += OnCharacterPunched;
	}

	/// <summary>
	/// Catch calls this once its task passes the mrk_attach marker. From then on Magnite drives the
	/// opponent, and the back link set here stops Catch from calling it again.
	/// </summary>
	void DeferredAttach()
	{
		m_magnite = true;
		GetCharacter().GetQTEHuman().SetQTESpiculus(GetCharacter());
		GetCharacter().GetLocomotion().SetApplyStrelaToCapsule(false);
		GetCharacter().GetQTEHuman().GetLocomotion().SetApplyStrelaToCapsule(false);
		GetCharacter().GetQTEHuman().GetDetachController().CollisionOff(GetCharacter(), GetCharacter().GetQTEHuman());
	}

	/// <summary>
	/// Returns at once when nothing is attached, so a second call does nothing.
	/// </summary>
	void Detach()
	{
		if( GetCharacter().GetQTEHuman() == null ) return;
		
		GetCharacter().GetLocomotion().SetApplyStrelaToCapsule(true);
		GetCharacter().GetQTEHuman().EventCharacterPunched -= OnCharacterPunched;
		GetCharacter().GetQTEHuman().GetLocomotion().SetApplyStrelaToCapsule(true);
		GetCharacter().GetQTEHuman().GetDetachController().CollisionOn(GetCharacter(), GetCharacter().GetQTEHuman(), 0f );
		GetCharacter().GetQTEHuman().SetQTESpiculus(null);
		GetCharacter().SetQTEHuman(null);
		
		m_magnetDone = false;
		m_magnite = false;
	}

	bool ProcessAttack()
	{
		switch( m_state )
		{
			// Hammer faces the opponent, attaches it so its punched event is heard, keeps the
			// first special queued, and starts the swing once the flesh marker passes.
			case State.Hammer:

				UpdateDirection();

				if( GetCharacter().GetQTEHuman() == null ) Attach();

				// A task is queued only when it is neither running nor already next, so calling
				// this on every tick queues it once. Every state uses this pattern.
				if( m_curID != m_idSpecial_1 && m_nextID != m_idSpecial_1 )
				{
					QueueTask( m_idSpecial_1, true );
				}

				if( m_curID == m_idSpecial_1 && !m_damageDone  )
				{
					float t = m_curTask.GetCurrentTime();
					float tMrk = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_attack_flesh_start");
					if( t > tMrk )
					{
						// Damage is multiplied by m_lightningAmplifier only while IsLightning is
						// true.
						float amplifier = GetCharacter().IsLightning() ? m_lightningAmplifier : 1f;
						GetCharacter().GetHandfight().OnStartAttack(m_tasks[m_idSpecial_1], m_hammerAttackAmp * amplifier);
						
						m_damageDone = true;
					}
				}
				
				// If a punch was registered during special 1, was not blocked and left the
				// opponent alive, the sequence moves to Catch. If the swing ends without one, the
				// opponent is detached and the sequence ends at Number.
				if( m_damageDone )
				{
					if(m_punched && !m_opponent.GetReceivePunch().m_beBlocked && !m_opponent.GetHealth().IsDead())
					{
						SingletonManual<CameraManager>.Instance.SetCamera("CameraQTESpiculus");
						
						m_state = State.Catch;
					}
					else if( m_curID == m_idSpecial_1 && m_curTask.IsFinished() )
					{
						Detach();
						m_state = State.Number;
					}
				}
				break;
	
			case State.Catch:
				if( m_curID != m_idSpecial_2 && m_nextID != m_idSpecial_2 )
				{
					QueueTask( m_idSpecial_2, true );
				}
				else if( m_curID == m_idSpecial_2 && GetCharacter().GetQTEHuman().GetQTESpiculus() == null )
				{
					float t = m_curTask.GetCurrentTime();
					float tMrk = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_attach");
					if( t > tMrk ) { DeferredAttach(); }
				}
				
				// Each attack state moves on when its task passes the combo-break time in m_ls,
				// and it clears m_damageDone for the next hit.
				if( m_curID == m_idSpecial_2 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo ) 
				{
					m_state = State.Attack2;
					m_damageDone = false;
				}
				break;
	
			case State.Attack2:
				if( m_curID != m_idSpecial_3 && m_nextID != m_idSpecial_3 )
				{
					QueueTask( m_idSpecial_3, true );
				}
				
				if( m_curID == m_idSpecial_3  && !m_damageDone  )
				{
					float amplifier = GetCharacter().IsLightning() ? m_lightningAmplifier : 1f;
					float health = GetCharacter().GetQTEHuman().GetHealth().GetCurrentHealth();
					// A jab deals its damage only if the target has more health than that amount,
					// so jabs never kill. With 50 damage and no lightning, a target at 40 health
					// takes 0.
					float damage = health > m_handDamage * amplifier ? m_handDamage * amplifier: 0f;
					// DoDamage is called on every tick until its hit marker passes and it sets
					// m_damageDone.
					DoDamage(GetCharacter().GetQTEHuman(), damage, PunchType.JabLead, GetCharacter().GetHandfight());
				}
				
				if( m_curID == m_idSpecial_3 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo ) 
				{
					m_state = State.Attack3;
					m_damageDone = false;
				}
				break;
	
			case State.Attack3:
				
				if( m_curID != m_idSpecial_4 && m_nextID != m_idSpecial_4 )
				{
					QueueTask( m_idSpecial_4, true );
				}
				
				if( m_curID == m_idSpecial_4  && !m_damageDone  )
				{
					float amplifier = GetCharacter().IsLightning() ? m_lightningAmplifier : 1f;
					float health = GetCharacter().GetQTEHuman().GetHealth().GetCurrentHealth();
					float damage = health > m_handDamage * amplifier ? m_handDamage * amplifier: 0f;
					DoDamage(GetCharacter().GetQTEHuman(), damage, PunchType.JabRear, GetCharacter().GetHandfight());
				}
				
				if( m_curID == m_idSpecial_4 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo ) 
				{
					m_state = State.Attack4;
					m_damageDone = false;
				}
				break;
	
			case State.Attack4:
				if( m_curID != m_idSpecial_5 && m_nextID != m_idSpecial_5 )
				{
					QueueTask( m_idSpecial_5, true );
				}
				
				if( m_curID == m_idSpecial_5  && !m_damageDone  )
				{
					float amplifier = GetCharacter().IsLightning() ? m_lightningAmplifier : 1f;
					float health = GetCharacter().GetQTEHuman().GetHealth().GetCurrentHealth();
					float damage = health > m_handDamage * amplifier ? m_handDamage * amplifier: 0f;
					DoDamage(GetCharacter().GetQTEHuman(), damage, PunchType.JabLead, GetCharacter().GetHandfight());
				}
				
				if( m_curID == m_idSpecial_5 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo ) 
				{
					m_state = State.Attack5;
					m_damageDone = false;
				}
				break;
				
			case State.Attack5:
				if( m_curID != m_idSpecial_6 && m_nextID != m_idSpecial_6 )
				{
					QueueTask(m_idSpecial_6, true);
				}
				
				if( m_curID == m_idSpecial_6  && !m_damageDone  )
				{
					float amplifier = GetCharacter().IsLightning() ? m_lightningAmplifier : 1f;
					float health = GetCharacter().GetQTEHuman().GetHealth().GetCurrentHealth();
					float damage = health > m_handDamage * amplifier ? m_handDamage * amplifier: 0f;
					DoDamage(GetCharacter().GetQTEHuman(), damage, PunchType.JabRear, GetCharacter().GetHandfight());
				}
				
				if( m_curID == m_idSpecial_6 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo ) 
				{
					m_state = State.AttackFinal;
					m_damageDone = false;
				}
				break;
				
			case State.AttackFinal:
				
				if( m_curID != m_idSpecial_7 && m_nextID != m_idSpecial_7 )
				{
					QueueTask(m_idSpecial_7, true);
				}
				
				if( m_curID == m_idSpecial_7  && !m_damageDone  )
				{
					float amplifier = GetCharacter().IsLightning() ? m_lightningAmplifier : 1f;
					// The final blow skips the health check. DoDamage detaches the opponent
					// because this punch type equals m_finalPunch.
					DoDamage(GetCharacter().GetQTEHuman(), m_finalDamage * amplifier, m_finalPunch, GetCharacter().GetHandfight());
				}
				
				// Unlike the jab states, this state waits for the task to finish instead of the
				// combo-break time.
				if( m_curID == m_idSpecial_7 && m_curTask.IsFinished() )
				{
					m_state = State.Number;
				}
				break;
		}
		
		return true;
	}

	/// <summary>
	/// Lands a hit only once the current task time passes the named marker. Before that it does
	/// nothing and leaves m_damageDone false, so callers try again on the next tick.
	/// </summary>
	protected void DoDamage( Character target, float damage, PunchType ptype, Weapon weapon, string mrkHitStart = "mrk_attack_flesh_start" )
	{
		float tMrk = CharacterTaskHelper.GetMarkerFrame(m_curTask, mrkHitStart, -1f);
		float t = m_curTask.GetCurrentTime();

		if( t > tMrk )
		{
			m_punchInfo.m_type = ptype;
			m_punchInfo.m_damageDone = damage;
			m_punchInfo.m_valid = true;
			m_punchInfo.m_weapon = weapon;
			m_punchInfo.m_enemy = GetCharacter();

			target.TakeHit( m_punchInfo, false );
			
			// Detach is chosen by punch type, not by state, so any hit made with m_finalPunch
			// releases the opponent.
			if( ptype == m_finalPunch )
			{
				Detach();
			}
			
			// The blood effect plays only when the profile enables violence. It plays at the
			// target's effect point chosen against this character's left hand, and the hit sound
			// plays either way.
			if( SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsViolenceEnable )
			{
				int hitId = -1;
				{
					var effectManager = SingletonGameObject<EffectManager>.Instance;
					var effectPoints = target.GetEffectPoints();
					var point = Utils.GetBestEffectPoint(m_leftHand, effectPoints);
					hitId = effectManager.GetEffectId("BloodHitClub");
					effectManager.PlayEffect(hitId, point);
				}
			}

			weapon.GetSounds().PlaySound(WeaponSoundController.SoundType.hitBody);
			m_damageDone = true;
		}
	}

	/// <summary>
	/// Turns this character toward its opponent on the ground plane. It turns slowly
	/// (m_rotVelAttack) during the hammer task while the main weapon is not yet deactivated, and at
	/// m_rotVelStand otherwise. It returns 0 without turning when there is no opponent or a hit
	/// task is running.
	/// </summary>
	private float UpdateDirection()
	{
		if( GetCharacter().GetOpponent() == null ) return 0f;

		if( IsHitTask( m_curID ) ) return 0f;

		Vector3 toWeapon = 	GetCharacter().GetOpponent().GetPosition() - GetCharacter().GetPosition();
		toWeapon.y = 0f;
		toWeapon.Normalize();
		GetCharacter().SetTargetDir(toWeapon);

		Weapon m_weapon = GetCharacter().GetWeaponMain();
		
		if( m_curID == m_idSpecial_1 && !m_weapon.IsAlreadyDeactivated() )
		{	
			return GetCharacter().RotateToTargetDir( m_rotVelAttack );
		}
		else
		{
			return GetCharacter().RotateToTargetDir( m_rotVelStand );
		}
	}
	
	/// <summary>
	/// Subscribed in Attach. It flags a punch only while the hammer task is current, and the Hammer
	/// state reads that flag to decide on the catch.
	/// </summary>
	public void OnCharacterPunched( Character current, Character attacker, Punchable.PunchInfo sendPunchInfo )
	{
		if( m_curID == m_idSpecial_1 ) m_punched = true;
	}

}
