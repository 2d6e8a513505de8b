/*
 * Runs a scripted grapple between the berserker and its CharacterHuman opponent as a state machine
 * of Start, Fighting and Victory, where Number means idle or finished. OnActivate locks onto the
 * player, caches the opponent, its right weapon and the "tag_range" child, and switches cameras;
 * OnDeactivate chooses the follow-up camera and clears those references. Tick advances the state
 * machine and keeps the opponent's own QTE mode in step with the fighting animation's time.
 * LateTick pulls the opponent toward the tag once magnetism is on. Attach, DeferredAttach and
 * Detach link and unlink the two characters and toggle collision between them.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterModeControllerBerserkerQTE : CharacterModeControllerBerserker
{
	public enum State
	{
		Start,
		Fighting,
		Victory,
		Defeat,
		Number
	}

	/// <summary>
	/// Starts at Number, where the switch in ProcessAttack does nothing. OnActivate sets Start, and
	/// the end of Victory returns the state to Number.
	/// </summary>
	private CharacterModeControllerBerserkerQTE.State m_state = CharacterModeControllerBerserkerQTE.State.Number;

	[SerializeField]
	private float m_magnetPower = 10f;

	[SerializeField]
	private float m_damage = 100f;


	/// <summary>
	/// This and the next two fields are offsets along the berserker's forward, right and up axes
	/// for where the weapon is dropped. With the defaults, the drop point is 4 units behind, 1 to
	/// the right and 0.5 up.
	/// </summary>
	public float m_forward = -4f;

	public float m_right = 1f;

	public float m_up = 0.5f;


	private Weapon m_rightWeapon;

	private Transform m_tagRange;

	private CharacterHuman m_opponent;

	/// <summary>
	/// One instance is reused for every hit. Init fills its fixed fields, and DoDamage sets the
	/// damage each time.
	/// </summary>
	private Punchable.PunchInfo m_punchInfo = new Punchable.PunchInfo();

	/// <summary>
	/// Enables the pull in Magnite, while m_magnetDone records that the opponent has reached the
	/// tag.
	/// </summary>
	private bool m_magnite;

	private bool m_magnetDone;

	private bool m_damageDone;

	private bool m_defeat;

	/// <summary>
	/// Seconds spent in Fighting, counted from m_fightStartTime, before the berserker wins unless
	/// m_defeat is set.
	/// </summary>
	public float m_winTimer = 4f;

	private float m_fightStartTime;

	private int m_idStart = -1;

	private int m_idFighting = -1;

	private int m_idVictory = -1;

	public CharacterModeControllerBerserkerQTE()
		: base(Type.QTE)
	{
	}

	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);
		m_idStart = GetTaskID("Chain Special Start");
		m_idFighting = GetTaskID("Chain Special Fighting");
		m_idVictory = GetTaskID("Chain Special Victory");
		m_punchInfo.m_valid = true;
		m_punchInfo.m_type = PunchType.Special;
		m_punchInfo.m_weapon = GetCharacter().GetHandfight();
		m_punchInfo.m_enemy = GetCharacter();
	}

	public override void OnActivate()
	{
		SingletonManual<LockManager>.Instance.Lock(GetCharacter(), new Target(SingletonManual<CharacterManager>.Instance.GetPlayer()), false);
		m_state = CharacterModeControllerBerserkerQTE.State.Start;
		m_defeat = false;
		m_tagRange = Utils.FindChildRecursive(GetCharacter().GetTransform(), "tag_range");
		// An opponent must be set on activation, because the weapon and opponent references both
		// come from it.
		m_rightWeapon = GetCharacter().GetOpponent().GetCharacter().GetWeaponRight();
		m_opponent = GetCharacter().GetOpponent().GetCharacter() as CharacterHuman;
		SingletonManual<CameraManager>.Instance.SetCamera("CameraQTEBerserker", false);
		SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.Qte);
	}

	public override void OnDeactivate()
	{
		// The neutral camera is used when the opponent is dead or no longer has an opponent of its
		// own; otherwise the fight camera is used.
		if (m_opponent.GetHealth().IsDead() || m_opponent.GetOpponent() == null)
		{
			SingletonManual<CameraManager>.Instance.SetCamera("CameraNeutral", false);
		}
		else
		{
			SingletonManual<CameraManager>.Instance.SetCamera("CameraFight", false);
		}
		SingletonManual<CameraManager>.Instance.FinishCameraEffect(CameraEffect.Type.Qte);
		m_opponent = null;
		m_tagRange = null;
		m_rightWeapon = null;
	}

	protected void Magnite()
	{
		// The opponent is turned to face the berserker. It is then moved so its right weapon
		// approaches the tag horizontally, by at most m_magnetPower × deltaTime per frame. With
		// power 10 and a frame time of 0.02, the step is 0.2: a gap of 1 moves 0.2, while a gap of
		// 0.15 closes fully and sets m_magnetDone.
		if (!(m_rightWeapon == null) && m_magnite)
		{
			m_opponent.SetDirection(-GetCharacter().GetDirection());
			Vector3 vector = m_tagRange.position - m_rightWeapon.transform.position;
			vector.y = 0f;
			// After m_magnetDone is set, the whole remaining offset is applied each frame, which
			// keeps the opponent pinned to the tag.
			if (!m_magnetDone && vector.magnitude > Time.deltaTime * m_magnetPower)
			{
				m_opponent.Move(vector.normalized * Time.deltaTime * m_magnetPower);
				return;
			}
			m_opponent.Move(vector);
			m_magnetDone = true;
		}
	}

	public override void Tick()
	{
		ProcessAttack();
		// Passes the berserker's fighting animation time to the opponent's mode, keeping both
		// animations aligned.
		if (GetCharacter().GetOpponent().GetCharacter() != null && m_curID == m_idFighting)
		{
			CharacterHuman characterHuman = GetCharacter().GetOpponent().GetCharacter() as CharacterHuman;
			characterHuman.GetLocomotion().GetModeQTEBerserk().SyncFight(m_curTask.GetCurrentTime());
		}
	}

	public void LateTick()
	{
		Magnite();
	}

	private void Attach()
	{
		// Links the opponent as the QTE human, turns off collision between the two, and disables
		// SetApplyStrelaToCapsule on both. The back-reference and the magnet wait for
		// DeferredAttach.
		m_magnetDone = false;
		CharacterHuman qTEHuman = GetCharacter().GetOpponent().GetCharacter() as CharacterHuman;
		GetCharacter().SetQTEHuman(qTEHuman);
		GetCharacter().GetQTEHuman().GetDetachController().CollisionOff(GetCharacter(), GetCharacter().GetQTEHuman());
		GetCharacter().GetQTEHuman().GetLocomotion().SetApplyStrelaToCapsule(false);
		GetCharacter().GetLocomotion().SetApplyStrelaToCapsule(false);
	}

	private void DeferredAttach()
	{
		// Called at the start animation's mrk_attach marker. It turns on the pull and gives the
		// opponent its reference to the berserker.
		m_magnite = true;
		CharacterHuman characterHuman = GetCharacter().GetOpponent().GetCharacter() as CharacterHuman;
		characterHuman.SetQTEBerserker(GetCharacter());
	}

	public void Detach()
	{
		// Does nothing when no QTE human is linked, so calling it twice is harmless.
		if (!(GetCharacter().GetQTEHuman() == null))
		{
			GetCharacter().GetLocomotion().SetApplyStrelaToCapsule(true);
			GetCharacter().GetQTEHuman().GetLocomotion().SetApplyStrelaToCapsule(true);
			GetCharacter().GetQTEHuman().GetDetachController().CollisionOn(GetCharacter(), GetCharacter().GetQTEHuman(), 0f);
			GetCharacter().GetQTEHuman().SetQTEBerserker(null);
			GetCharacter().SetQTEHuman(null);
			m_magnetDone = false;
			m_magnite = false;
		}
	}

	public void SetMagnet(bool magnet)
	{
		m_magnite = magnet;
	}

	public void SetDefeat(bool defeat)
	{
		m_defeat = defeat;
	}

	public bool StateIsFiting()
	{
		return m_curID == m_idFighting;
	}

	private bool ProcessAttack()
	{
		switch (m_state)
		{
		case CharacterModeControllerBerserkerQTE.State.Start:
			// Attach runs once, because after it the QTE human is set. DeferredAttach runs once
			// the opponent points back to the berserker.
			if (GetCharacter().GetQTEHuman() == null)
			{
				Attach();
			}
			if (m_curID != m_idStart && m_nextID != m_idStart)
			{
				QueueTask(m_idStart);
			}
			if (m_curID == m_idStart && m_curTask.GetCurrentTime() > CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_attach") && GetCharacter().GetQTEHuman().GetQTEBerserker() == null)
			{
				DeferredAttach();
			}
			// Leaves Start when the start task's time passes 0.9.
			if (m_curID == m_idStart && (double)m_curTask.GetCurrentTime() > 0.9)
			{
				m_state = CharacterModeControllerBerserkerQTE.State.Fighting;
			}
			break;
		case CharacterModeControllerBerserkerQTE.State.Fighting:
			if (m_curID != m_idFighting && m_nextID != m_idFighting)
			{
				QueueTask(m_idFighting);
				// The timer restarts whenever the fighting task has to be queued again.
				m_fightStartTime = Time.time;
			}
			if (m_curID == m_idFighting && !m_defeat && Time.time - m_fightStartTime > m_winTimer)
			{
				m_state = CharacterModeControllerBerserkerQTE.State.Victory;
				// Tells the opponent's QTE mode that it has lost.
				GetCharacter().GetQTEHuman().GetLocomotion().GetModeQTEBerserk().SetDefeat(true);
				m_damageDone = false;
			}
			break;
		case CharacterModeControllerBerserkerQTE.State.Victory:
			if (m_curID != m_idVictory && m_nextID != m_idVictory)
			{
				QueueTask(m_idVictory, true);
			}
			// Runs once, because DoDamage sets m_damageDone. The weapon is taken from the opponent
			// and parented to the tag before the hit. After Detach clears the link, the opponent
			// is set as the QTE human again until mrk_detach_weapon clears it.
			if (m_curID == m_idVictory && m_curTask.GetCurrentTime() > CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_do_damage") && !m_damageDone)
			{
				if ((bool)m_rightWeapon)
				{
					m_opponent.DetachWeapon(m_rightWeapon);
					m_rightWeapon.transform.parent = m_tagRange;
					m_rightWeapon.transform.localPosition = Vector3.zero;
					m_rightWeapon.transform.localRotation = Quaternion.identity;
				}
				DoDamage(GetCharacter().GetQTEHuman(), m_damage);
				Detach();
				GetCharacter().SetQTEHuman(m_opponent);
			}
			// Past mrk_detach_weapon, the weapon is unparented and dropped at the offset point,
			// the link is cleared, and the state returns to Number.
			if (m_curID == m_idVictory && m_curTask.GetCurrentTime() > CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_detach_weapon"))
			{
				if ((bool)m_rightWeapon)
				{
					m_rightWeapon.transform.parent = null;
					Vector3 position = GetCharacter().GetPosition();
					Vector3 direction = GetCharacter().GetDirection();
					Vector3 right = GetCharacter().GetRight();
					position += direction.normalized * m_forward;
					position += right.normalized * m_right;
					position += Vector3.up * m_up;
					m_rightWeapon.Drop(position);
				}
				GetCharacter().SetQTEHuman(null);
				m_state = CharacterModeControllerBerserkerQTE.State.Number;
			}
			break;
		}
		// The result is always true.
		return true;
	}

	private void DoDamage(Character target, float damage)
	{
		m_punchInfo.m_damageDone = damage;
		target.TakeHit(m_punchInfo, false);
		m_damageDone = true;
	}
}
