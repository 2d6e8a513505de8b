/*
 * QTE mode plays a grab-and-beat sequence on the opponent as a state machine stepped each Tick.
 * OnActivate locks onto the player, starts at Catch, looks up the bone transforms and switches
 * camera. Each state queues its own Special task, deals one hit after that task's hit marker and
 * advances once past m_mrkCanBreakCombo. Catch first attaches the opponent and, after the
 * mrk_attach marker, enables the pull that LateTick applies. This rotates and moves the opponent
 * until its shoulder tag meets the arm tag. The final punch type detaches, and OnDeactivate
 * restores a camera from the opponent's state.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CharacterModeControllerKolhidQTE : CharacterModeControllerKolhid
{
	/// <summary>
	/// m_magnetPower is the pull distance per second; m_rotationAngle is extra yaw applied to the
	/// opponent; m_finalPunch is both the last hit's type and the type that triggers Detach.
	/// </summary>
	[SerializeField] private float m_magnetPower = 10.0f;
	[SerializeField] private float m_handDamage  = 50.0f;
	[SerializeField] private float m_clubDamage  = 150.0f;	
	[SerializeField] private float m_rotationAngle = 135.0f;
	[SerializeField] private PunchType m_finalPunch = PunchType.Up;
	/// <summary>
	/// States run in declaration order; Number means the sequence is finished or not started.
	/// </summary>
	public enum State
	{
		Catch,
		Attack1,
		Attack2,
		Attack3,
		Attack4,
		Attack5,
		Attack6,
		AttackFinal,
		Number,
	}
		
	private State m_state = State.Number;
	/// <summary>
	/// One punch record reused for every hit: valid flag and attacker set in Init, type, damage and
	/// weapon overwritten per hit.
	/// </summary>
	private Punchable.PunchInfo m_punchInfo = new Punchable.PunchInfo();
	
	private int m_idSpecial_1 = -1;
	private int m_idSpecial_2 = -1;
	private int m_idSpecial_3 = -1;
	private int m_idSpecial_4 = -1;
	private int m_idSpecial_5 = -1;
	private int m_idSpecial_6 = -1;
	private int m_idSpecial_7 = -1;
	private int m_idSpecial_8 = -1;
	
	/// <summary>
	/// Found in OnActivate from the opponent's and own skeletons, and cleared in OnDeactivate.
	/// </summary>
	private Transform m_tagShoulder = null;
	private Transform m_tagArm = null;
	private Transform m_leftHand = null;
	private Character m_opponent = null;

	/// <summary>
	/// m_magnite: pull active between DeferredAttach and Detach. m_magnetDone: opponent has reached
	/// the arm tag. m_damageDone: current state's hit already delivered, cleared on each state
	/// change.
	/// </summary>
	private bool m_magnite = false;
	private bool m_magnetDone = false;
	private bool m_damageDone = false;
	
	public CharacterModeControllerKolhidQTE() : base(Type.QTE)
	{
	}
	
	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);
		
		m_idSpecial_1 = GetTaskID("Club Special 1 1");
		m_idSpecial_2 = GetTaskID("Club Special 1 2");
		m_idSpecial_3 = GetTaskID("Club Special 1 3");
		m_idSpecial_4 = GetTaskID("Club Special 1 4");		
		m_idSpecial_5 = GetTaskID("Club Special 1 5");
		m_idSpecial_6 = GetTaskID("Club Special 1 6");
		m_idSpecial_7 = GetTaskID("Club Special 1 7");
		m_idSpecial_8 = GetTaskID("Club Special 1 8");
		
		m_punchInfo.m_valid = true;
		m_punchInfo.m_enemy = GetCharacter();		
	}
	
	/// <summary>
	/// The character must have an opponent here, since GetOpponent().GetCharacter() is dereferenced
	/// without a check.
	/// </summary>
	public override void OnActivate()
	{			
		SingletonManual<LockManager>.Instance.Lock(GetCharacter(), new Target(SingletonManual<CharacterManager>.Instance.GetPlayer()), false);
		
		m_state = State.Catch;
		Character target = GetCharacter().GetOpponent().GetCharacter();
		m_tagShoulder = Utils.FindChildRecursive(target.GetTransform(), "tag_left_shoulder");					
		m_tagArm = Utils.FindChildRecursive(GetCharacter().GetTransform(), "tag_arm");
		m_leftHand = Utils.FindChildRecursive(GetCharacter().GetTransform(), "LeftHandMiddle1");		
		m_opponent = GetCharacter().GetOpponent().GetCharacter();
		
		SingletonManual<CameraManager>.Instance.SetCamera("CameraQTEKolhid");
	}
	
	public override void OnDeactivate()
	{
		// Neutral camera when the opponent is dead or has no opponent of its own, otherwise the
		// fight camera.
		if (m_opponent.GetOpponent() == null || m_opponent.GetHealth().IsDead())
			SingletonManual<CameraManager>.Instance.SetCamera("CameraNeutral");		
		else
			SingletonManual<CameraManager>.Instance.SetCamera("CameraFight");
		
		m_opponent = null;
		m_tagShoulder = null;	
		m_tagArm = null;
		m_leftHand = null;		
	}
	
	/// <summary>
	/// Every call re-aligns yaw by the signed angle between the flattened arm and shoulder forwards
	/// plus m_rotationAngle. It moves the opponent at most deltaTime*m_magnetPower per call until
	/// within one step, then snaps by the full offset. Example: power 10, dt 0.02 gives 0.2 per
	/// frame; an offset of 0.5 moves 0.2, an offset of 0.15 moves 0.15 and sets done. From then on
	/// each call moves by the full offset, keeping the opponent pinned.
	/// </summary>
	protected void Magnite()
	{
		if (m_magnite)
		{
			Vector3 armForw = m_tagArm.forward;
			armForw.y = 0;
			armForw.Normalize();
			
			Vector3 shodForw = m_tagShoulder.forward;
			shodForw.y = 0;
			
			float angle = Helper.Angle360(armForw, shodForw);
			
			m_opponent.SetRotation(	m_opponent.GetRotation() * 
									Quaternion.AngleAxis(-angle, Vector3.up) * 
									Quaternion.AngleAxis(-m_rotationAngle, Vector3.up), true);
			
			Vector3 offset = m_tagArm.position - m_tagShoulder.position;
			if (!m_magnetDone && offset.magnitude > Time.deltaTime*m_magnetPower)
				m_opponent.Move( offset.normalized * Time.deltaTime*m_magnetPower );
			else
			{
				m_opponent.Move(offset);
				m_magnetDone = true;
			}
		}
	}
	
	public override void Tick()
	{		
		ProcessAttack();
		
		ProcessBreath();	
	}
	
	/// <summary>
	/// The pull is applied only through this method, never from Tick.
	/// </summary>
	public void LateTick()
	{
		Magnite();
	}
	
	/// <summary>
	/// The opponent is cast to CharacterHuman and registered as the QTE human, collision between
	/// the two is turned off, and SetApplyStrelaToCapsule is disabled on both. Resetting
	/// m_magnetDone makes the pull start stepping again.
	/// </summary>
	private void Attach()
	{
		m_magnetDone = false;
		
		CharacterHuman target = GetCharacter().GetOpponent().GetCharacter() as CharacterHuman; 
		GetCharacter().SetQTEHuman(target);
		GetCharacter().GetQTEHuman().GetDetachController().CollisionOff(GetCharacter(), GetCharacter().GetQTEHuman());
		GetCharacter().GetQTEHuman().GetLocomotion().SetApplyStrelaToCapsule(false);			
		GetCharacter().GetLocomotion().SetApplyStrelaToCapsule(false);
	}
	
	/// <summary>
	/// Enables the pull and sets the back-link on the target; Catch calls this while that back-link
	/// is still null, so it acts once per grab.
	/// </summary>
	private void DeferredAttach()
	{
		m_magnite = true;
		
		CharacterHuman target = GetCharacter().GetOpponent().GetCharacter() as CharacterHuman; 
		target.SetQTEKolhid(GetCharacter());
	}
	
	/// <summary>
	/// Undoes Attach and DeferredAttach and does nothing if no QTE human is set. Clearing the QTE
	/// human lets DetermineCurrentMode leave QTE unless Special is held.
	/// </summary>
	private void Detach()
	{
		if (GetCharacter().GetQTEHuman() == null)
			return;
		
		GetCharacter().GetLocomotion().SetApplyStrelaToCapsule(true);
		GetCharacter().GetQTEHuman().GetLocomotion().SetApplyStrelaToCapsule(true);
		GetCharacter().GetQTEHuman().GetDetachController().CollisionOn(GetCharacter(), GetCharacter().GetQTEHuman(), 0.0f);
		GetCharacter().GetQTEHuman().SetQTEKolhid(null);
		GetCharacter().SetQTEHuman(null);
		m_magnetDone = false;
		m_magnite = false;
	}
	
	/// <summary>
	/// Each state re-queues its task unless it is already current or next, then deals its hit once
	/// and moves to the next state past m_mrkCanBreakCombo. It always returns true.
	/// </summary>
	private bool ProcessAttack()
	{		
		switch(m_state)
		{
			case State.Catch:
			{
				// Attach runs only while no QTE human is set, so re-entering Catch does not repeat
				// it.
				if (GetCharacter().GetQTEHuman() == null)
					Attach();
				
				if (m_curID != m_idSpecial_1 && m_nextID != m_idSpecial_1)
				{
					QueueTask(m_idSpecial_1, true);
				}
				else
				if (m_curID == m_idSpecial_1 && GetCharacter().GetQTEHuman().GetQTEKolhid() == null)
				{
					float curTime = m_curTask.GetCurrentTime();
					float mrkAttach = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_attach");
					if (curTime > mrkAttach)
						DeferredAttach();
				}
				
				if (m_curID == m_idSpecial_1 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo)
				{									
					m_state = State.Attack1;
					m_damageDone = false;
				}
				
			}break;
		
		case State.Attack1:
			{
				if (m_curID != m_idSpecial_2 && m_nextID != m_idSpecial_2)
				{
					QueueTask(m_idSpecial_2, true);
				}
				
				if (m_curID == m_idSpecial_2 && !m_damageDone)
				{					
					// A hand blow deals m_handDamage only if health is strictly above it, so it
					// never brings health to zero. Example: health 120 takes 50, health 50 takes
					// 0.
					float health = GetCharacter().GetQTEHuman().GetHealth().GetCurrentHealth();				
					float dmg = (health > m_handDamage) ? m_handDamage : 0;
					DoDamage(GetCharacter().GetQTEHuman(), dmg, PunchType.SidePunch, 
						GetCharacter().GetHandfight(), "mrk_attack_flesh_start");
				}
				
				if (m_curID == m_idSpecial_2 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo)
				{
					m_state = State.Attack2;
					m_damageDone = false;
				}
				
			}break;

		case State.Attack2:
			{
				if (m_curID != m_idSpecial_3 && m_nextID != m_idSpecial_3)
				{
					QueueTask(m_idSpecial_3, true);
				}
				
				if (m_curID == m_idSpecial_3 && !m_damageDone)
				{					
					float health = GetCharacter().GetQTEHuman().GetHealth().GetCurrentHealth();				
					float dmg = (health > m_handDamage) ? m_handDamage : 0;
					// Hand blows alternate between SidePunch and DontMove5 from state to state.
					DoDamage(GetCharacter().GetQTEHuman(), dmg, PunchType.DontMove5, 
						GetCharacter().GetHandfight(), "mrk_attack_flesh_start");
				}
				
				if (m_curID == m_idSpecial_3 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo)
				{					
					m_state = State.Attack3;
					m_damageDone = false;
				}
				
			}break;
			
		case State.Attack3:
			{
				if (m_curID != m_idSpecial_4 && m_nextID != m_idSpecial_4)
				{
					QueueTask(m_idSpecial_4, true);
				}
				
				if (m_curID == m_idSpecial_4 && !m_damageDone)
				{					
					float health = GetCharacter().GetQTEHuman().GetHealth().GetCurrentHealth();				
					float dmg = (health > m_handDamage) ? m_handDamage : 0;
					DoDamage(GetCharacter().GetQTEHuman(), dmg, PunchType.SidePunch, 
						GetCharacter().GetHandfight(), "mrk_attack_flesh_start");
				}
				
				if (m_curID == m_idSpecial_4 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo)
				{					
					m_state = State.Attack4;
					m_damageDone = false;
				}
				
			}break;
			
		case State.Attack4:
			{
				if (m_curID != m_idSpecial_5 && m_nextID != m_idSpecial_5)
				{
					QueueTask(m_idSpecial_5, true);
				}
				
				if (m_curID == m_idSpecial_5 && !m_damageDone)
				{					
					float health = GetCharacter().GetQTEHuman().GetHealth().GetCurrentHealth();				
					float dmg = (health > m_handDamage) ? m_handDamage : 0;
					DoDamage(GetCharacter().GetQTEHuman(), dmg, PunchType.DontMove5, 
						GetCharacter().GetHandfight(), "mrk_attack_flesh_start");
				}
					
				if (m_curID == m_idSpecial_5 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo)
				{
					m_state = State.Attack5;
					m_damageDone = false;
				}
				
			}break;

		case State.Attack5:
			{
				if (m_curID != m_idSpecial_6 && m_nextID != m_idSpecial_6)
				{
					QueueTask(m_idSpecial_6, true);
				}
				
				if (m_curID == m_idSpecial_6 && !m_damageDone)
				{					
					float health = GetCharacter().GetQTEHuman().GetHealth().GetCurrentHealth();				
					float dmg = (health > m_handDamage) ? m_handDamage : 0;
					DoDamage(GetCharacter().GetQTEHuman(), dmg, PunchType.SidePunch, 
						GetCharacter().GetHandfight(), "mrk_attack_flesh_start");
				}
				
				if (m_curID == m_idSpecial_6 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo)
				{
					m_state = State.Attack6;
					m_damageDone = false;
				}
				
			}break;
			
		case State.Attack6:
			{
				if (m_curID != m_idSpecial_7 && m_nextID != m_idSpecial_7)
				{
					QueueTask(m_idSpecial_7, true);
				}
				
				if (m_curID == m_idSpecial_7 && !m_damageDone)
				{					
					float health = GetCharacter().GetQTEHuman().GetHealth().GetCurrentHealth();				
					float dmg = (health > m_handDamage) ? m_handDamage : 0;
					DoDamage(GetCharacter().GetQTEHuman(), dmg, PunchType.DontMove5, 
						GetCharacter().GetHandfight(), "mrk_attack_flesh_start");
				}
				
				if (m_curID == m_idSpecial_7 && m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo)
				{
					m_state = State.AttackFinal;
					m_damageDone = false;
				}
				
			}break;

		case State.AttackFinal:
			{
				if (m_curID != m_idSpecial_8 && m_nextID != m_idSpecial_8)
				{
					QueueTask(m_idSpecial_8, true);
				}
				
				if (m_curID == m_idSpecial_8 && !m_damageDone)
				{					
					// The last blow uses full club damage with the left weapon at
					// mrk_attack_left_start. Its punch type equals m_finalPunch, so DoDamage also
					// detaches the opponent.
					DoDamage(GetCharacter().GetQTEHuman(), m_clubDamage, m_finalPunch, GetCharacter().GetWeaponLeft(), "mrk_attack_left_start");
				}
				
				// This state waits for the task to finish rather than the combo marker; in Number
				// the switch does nothing further.
				if (m_curID == m_idSpecial_8 && m_curTask.IsFinished())
				{
					m_state = State.Number;
				}
				
			}break;
			
		default:
			break;
		}
		
		return true;
	}
	
	/// <summary>
	/// Applies the hit once the current task's time passes the given marker, then sets m_damageDone
	/// so the caller stops calling it. The blood effect plays only when violence is enabled, at the
	/// target's effect point chosen by Utils.GetBestEffectPoint using the left hand. The weapon is
	/// dereferenced for its hit sound, so it must not be null.
	/// </summary>
	protected void DoDamage(Character target, float damage, PunchType ptype, Weapon weapon, string mrkHitStart)
	{
		float mrkStart = CharacterTaskHelper.GetMarkerFrame(m_curTask, mrkHitStart, -1);
		float curTime = m_curTask.GetCurrentTime();
		
		if (curTime > mrkStart)
		{				
			m_punchInfo.m_type = ptype;
			m_punchInfo.m_damageDone = damage;
			m_punchInfo.m_weapon = weapon;
			target.TakeHit(m_punchInfo,false);
			
			// Detach runs right after the hit lands, before effects and sound play.
			if (ptype == m_finalPunch)
				Detach();
			
			if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsViolenceEnable)
			{
				int effect_id = -1;
				EffectManager effectManager = SingletonGameObject<EffectManager>.Instance;
		
				List<Transform> effectpoints = target.GetEffectPoints();
				Transform tr = Utils.GetBestEffectPoint(m_leftHand, effectpoints);		
			
				effect_id = effectManager.GetEffectId("BloodHitClub");
				effectManager.PlayEffect(effect_id, tr);
			}
			
			weapon.GetSounds().PlaySound(WeaponSoundController.SoundType.hitBody);
			
			m_damageDone = true;
		}
	}
}
