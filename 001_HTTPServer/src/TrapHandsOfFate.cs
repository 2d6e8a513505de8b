/*
 * Runs a trap that catches wounded or stunned non-player humans knocked into a sector in front of
 * it, then pulls them to a magnet point and holds them. Tick carries the whole flow each frame. It
 * collects candidates into m_target, binds one whose special hit points into the trap, pulls it
 * toward tag_magnet, fires the catch once, then prunes stale candidates. m_victim and m_damaged
 * hold the catch state and are reset together in OnUnbind. UpdateActive decides each frame whether
 * the trap is offered for the player's current opponent. Init must run before Tick, since it
 * caches the tags and animations that Tick uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TrapHandsOfFate : Trap
{
	/// <summary>
	/// The three animation states handled by SwitchState; Number only counts them, and passing it
	/// to SwitchState reaches the asserting default branch.
	/// </summary>
	private enum State
	{
		Idle,
		Agressive,
		AgressiveToIdle,

		Number
	}

	[SerializeField]
	private float m_magnetDistance = 3.6f;
	/// <summary>
	/// Horizontal distance from tag_magnet below which a bound target that is still flying from the
	/// hit gets caught.
	/// </summary>
	[SerializeField]
	private float m_damageDist = 2.0f;
	[SerializeField]
	private float m_velocity = 5.0f;
	/// <summary>
	/// Full width of the catch sector in degrees; every test compares against half of it, so 160
	/// accepts up to 80 degrees either side of tag_sector_center's forward axis.
	/// </summary>
	[SerializeField]
	private float m_sector = 160;
	/// <summary>
	/// The hold lasts the larger of m_workTime and the target's stunning time, plus m_addinTime;
	/// see the catch step in Tick.
	/// </summary>
	[SerializeField]
	private float m_workTime = 3;
	[SerializeField]
	private float m_addinTime = 1;
	[SerializeField]
	private float m_blend = 0.2f;
	/// <summary>
	/// Largest player-to-opponent distance at which UpdateActive still offers this trap.
	/// </summary>
	[SerializeField]
	private float m_showButtonDist = 3.0f;
	[SerializeField]
	List<AudioClip> m_sounds;

	private Animation m_left;
	private Animation m_right;
	private Animation m_center;
	private CharacterHuman m_victim;
	/// <summary>
	/// Candidate humans collected by Tick; m_victim is the caught human, and m_damaged turns true
	/// when the catch fires so it fires once per binding.
	/// </summary>
	private List<CharacterHuman> m_target = new List<CharacterHuman>();
	private bool m_damaged = false;
	private Transform m_tagMagnet;
	private Transform m_tagSectorCenter;
	/// <summary>
	/// Index of the last clip played, so the next pick differs; -1 means nothing has played yet.
	/// </summary>
	private int m_soundID = -1;

	public TrapHandsOfFate()
		: base(Type.HandsOfFate)
	{
	}

	public override void Init()
	{
		base.Init();

		// Left and Right parts are optional and null-checked everywhere, but Center is used
		// unchecked, so a "Center" child with an Animation component is required.
		Transform t = transform.FindChild("Left");
		if (t)
		{
			m_left = t.GetComponent<Animation>();
		}
		t = transform.FindChild("Right");
		if (t)
		{
			m_right = t.GetComponent<Animation>();
		}
		m_center = transform.FindChild("Center").GetComponent<Animation>();

		InitState();

		m_tagMagnet = Utils.FindChildRecursive(transform, "tag_magnet");
		m_tagSectorCenter = Utils.FindChildRecursive(transform, "tag_sector_center");
		
		SetActive(true);
	}

	public override void Tick()
	{
		base.Tick();

		SyncAnimations();
		if (m_victim)
		{
			if (m_sounds.Count > 0)
			{
				if (!GetComponent<AudioSource>().isPlaying)
				{
					// A roll equal to the last clip steps to the next index: with 3 clips and last
					// id 2, a roll of 2 becomes 0. With one clip, (0+1)%1 is 0, so it repeats.
					int id = UnityEngine.Random.Range(0, m_sounds.Count);
					if (id == m_soundID)
					{
						id = (id + 1) % m_sounds.Count;
					}
					m_soundID = id;

					GetComponent<AudioSource>().clip = m_sounds[id];
					GetComponent<AudioSource>().Play();
				}
			}

			if (m_victim.StateIsTrap() && !m_victim.GetHealth().IsDead())
			{
				// Pulls the held victim horizontally toward tag_magnet at m_velocity per second.
				// The step is clamped to the remaining offset: 5 * 0.02 gives 0.1, so with 0.04
				// left it moves only 0.04. delta points from magnet to victim, hence the negated
				// Move.
				Vector3 trapDir = m_victim.GetPosition();
				Vector3 magnetPos = m_tagMagnet.position;
				trapDir.y = magnetPos.y;
				Vector3 delta = trapDir - magnetPos;
				Vector3 impuls = delta.normalized * m_velocity * Time.deltaTime;
				impuls = delta.sqrMagnitude < impuls.sqrMagnitude ? delta : impuls;
				m_victim.Move(- impuls);
				// Returning here skips candidate handling while a victim is held.
				SetActive(UpdateActive());
				return;
			}
			else
			{
				// The victim left the trap state or died, so it is freed and unbound; candidate
				// handling then continues in the same frame.
				SingletonManual<TrapManager>.Instance.OnFreeTrap(m_victim, false);
				SingletonManual<TrapManager>.Instance.Unbind(this, m_victim, false);
			}
		}

		// A human becomes a candidate when it is within m_magnetDistance of tag_sector_center and
		// inside half the sector angle. It must also be wounded or stunned, not mid-hit unless
		// stunned, not the player, and not fat, giant, dead, already listed or already trapped.
		foreach (CharacterHuman human in SingletonManual<CharacterManager>.Instance.GetHumans())
		{
			Vector3 delta = human.GetPosition() - m_tagSectorCenter.position;

			if (delta.magnitude < m_magnetDistance && Vector3.Angle(m_tagSectorCenter.forward, delta.normalized) < m_sector / 2)
			{
				if (human.GetHealth().IsWound() || human.StateIsStunning())
				{
					if (!human.StateIsHitting() || human.StateIsStunning())
					{
						if (!human.IsPlayer())
						{
							if (!human.IsFat() && !human.IsGiant() && !human.GetHealth().IsDead() && !m_target.Contains(human) && !human.StateIsTrap())
							{
								m_target.Add(human);
							}
						}
					}
				}
			}
		}

		for (int i = 0; i < m_target.Count; i++)
		{
			// A target bound here is pulled toward the magnet without clamping while it keeps
			// flying from the hit. If it stops hitting before reaching m_damageDist, it is
			// unbound.
			if (SingletonManual<TrapManager>.Instance.GetTrapBindedTo(m_target[i]) == this)
			{
				if (m_target[i].StateIsHitting())
				{
					Vector3 trapDir = m_target[i].GetPosition();
					Vector3 magnetPos = m_tagMagnet.position;
					trapDir.y = magnetPos.y;
					Vector3 delta = trapDir - magnetPos;
					float linearVelocity = m_velocity * Time.deltaTime;
					Vector3 impuls = delta.normalized * linearVelocity;
					m_target[i].Move(-impuls);

					if (delta.magnitude < m_damageDist && !m_damaged)
					{
						Character enemy = m_target[i].GetReceivePunch().m_enemy;
						enemy.GetTrapListeners().CallMethod((ICharacterTrapListener behaviuor) =>
						{
							behaviuor.OnTrapHandsOfFateSent();
						});

						SwitchState(State.Agressive, QueueMode.PlayNow);

						// Work time
						float damageWorkTime = m_workTime;
						// With m_workTime 3, stunning time 4.5 and m_addinTime 1, DoDamage gets
						// 5.5; with stunning time 2 it gets 4. The damage amount passed is zero.
						if (m_target[i].GetStunningTime() > m_workTime)
						{
							damageWorkTime = m_target[i].GetStunningTime();
						}

						SingletonManual<TrapManager>.Instance.OnCatchTrap(this, m_target[i], enemy, false);
						DoDamage(m_target[i], 0.0f, PunchType.FlyKickBodyDuck, damageWorkTime + m_addinTime);

						// The caught target is turned to face along the sector axis.
						m_target[i].SetDirection(m_tagSectorCenter.forward);

						// Each held weapon is announced to the weapon drop listeners and then
						// detached.
						if (m_target[i].GetWeaponLeft())
						{
							SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod((IWeaponDropListener behaviuor) =>
							{
								behaviuor.OnWeaponDropOnTrap(m_target[i].GetWeaponLeft());
							});
							m_target[i].DetachWeapon(m_target[i].GetWeaponLeft());
						}
						if (m_target[i].GetWeaponRight())
						{
							SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod((IWeaponDropListener behaviuor) =>
							{
								behaviuor.OnWeaponDropOnTrap(m_target[i].GetWeaponRight());
							});
							m_target[i].DetachWeapon(m_target[i].GetWeaponRight());
						}

						m_victim = m_target[i];
						m_damaged = true;
					}
				}
				else
				{
					SingletonManual<TrapManager>.Instance.Unbind(this, m_target[i], false);
				}
			}
			else
			{
				if (m_target[i].StateIsHitting())
				{
					// An unbound target counts only for a special hit while not stunned. It is
					// dropped if it is outside the sector or EnemyDirectionFits rejects the hit;
					// i-- keeps the loop from skipping the next element.
					if (!m_target[i].StateIsStunning() && m_target[i].GetReceivePunch().IsSpecial())
					{
						Vector3 delta = m_target[i].GetPosition() - m_tagSectorCenter.position;

						if (delta.magnitude > m_magnetDistance || Vector3.Angle(m_tagSectorCenter.forward, delta.normalized) > m_sector / 2 || !EnemyDirectionFits(m_target[i].GetReceivePunch().m_enemy.GetPosition(), m_target[i].GetPosition()))
						{
							m_target.Remove(m_target[i--]);
						}
						else
						{
							// Binds only while no character is bound here. If another trap holds
							// the target, this trap takes over when the direction from its sector
							// center to the target is closer in angle to the target-to-attacker
							// direction.
							if (!SingletonManual<TrapManager>.Instance.TrapHaveBindedCharacter(this))
							{
								Trap otherTrap = SingletonManual<TrapManager>.Instance.GetTrapBindedTo(m_target[i]);
								if (otherTrap != null)
								{
									Vector3 damageDir = m_target[i].GetReceivePunch().m_enemy.GetPosition() - m_target[i].GetPosition();
									Vector3 delta1 = m_target[i].GetPosition() - otherTrap.transform.position;
									float angle1 = Vector3.Angle(delta.normalized, damageDir.normalized);
									float angle2 = Vector3.Angle(delta1.normalized, damageDir.normalized);
									if (angle1 < angle2)
									{
										SingletonManual<TrapManager>.Instance.Bind(this, m_target[i], false);
									}
								}
								else
								{
									SingletonManual<TrapManager>.Instance.Bind(this, m_target[i], false);
								}
							}
						}
					}
				}
			}
		}

		for (int i = 0; i < m_target.Count; i++)
		{
			// Drops candidates that are dead, fainted or trapped, or whose stun ended without a
			// wound.
			if (m_target[i].GetHealth().IsDead() || m_target[i].GetHealth().IsFaint() || m_target[i].StateIsTrap() || 
				(m_target[i].StateIsStunningEnd() && !m_target[i].GetHealth().IsWound()))
			{
				m_target.Remove(m_target[i--]);
			}
		}

		SetActive(UpdateActive());
	}

	private void SyncAnimations()
	{
		if (m_victim)
		{
			// While the victim runs the hands-idle locomotion task and the centre aggressive clip
			// plays, the task time follows the clip's normalized time, so the victim's pose tracks
			// the hands.
			if ((m_victim.GetLocomotion().GetTaskDispather().GetCurrentTaskID() == m_victim.GetLocomotion().GetState().m_idTrapHandsIdle) &&
				m_center.IsPlaying("St_Centre_Aggressive"))
			{
				m_victim.GetLocomotion().GetTaskDispather().GetCurrentTask().SetCurrentTime(m_center["St_Centre_Aggressive"].normalizedTime);
			}
		}
	}

	/// <summary>
	/// Returns this trap only if all hold, else null: the player's opponent is a human candidate
	/// bound to no trap, and no victim is held. The opponent must be inside the sector angle and
	/// magnet distance and within m_showButtonDist of the player, and EnemyDirectionFits must
	/// accept the player's position.
	/// </summary>
	Trap UpdateActive()
	{
		CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		Target opponent = player.GetOpponent();
		if (opponent == null)
			return null;

		CharacterHuman character = opponent.GetCharacter() as CharacterHuman;
		if (character == null)
		{
			return null;
		}

		if (m_target.Contains(character))
		{
			if (!SingletonManual<TrapManager>.Instance.GetTrapBindedTo(character))
			{
				if (!m_victim)
				{
					Vector3 delta = character.GetPosition() - m_tagSectorCenter.position;
					if (Vector3.Angle(m_tagSectorCenter.forward, delta.normalized) < m_sector / 2)
					{
						if (EnemyDirectionFits(player.GetPosition(), character.GetPosition()))
						{
							if (Vector3.Distance(player.GetPosition(), character.GetPosition()) < m_showButtonDist)
							{
								if (Vector3.Distance(m_tagSectorCenter.position, character.GetPosition()) < m_magnetDistance)
								{
									return this;
								}
							}
						}
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Starts idle on each part at a random phase from 0 to 1, so the parts do not move in
	/// lockstep.
	/// </summary>
	private void InitState()
	{
		if (m_left)
		{
			m_left.Play("St_Left_Idle");
		}
		if (m_right)
		{
			m_right.Play("St_Right_Idle");
		}
		m_center.Play("St_Centre_Idle");

		if (m_right)
		{
			m_right["St_Right_Idle"].normalizedTime = UnityEngine.Random.Range(0.0f, 1.0f);
		}
		if (m_left)
		{
			m_left["St_Left_Idle"].normalizedTime = UnityEngine.Random.Range(0.0f, 1.0f);
		}

		m_center["St_Centre_Idle"].normalizedTime = UnityEngine.Random.Range(0.0f, 1.0f);
	}

	/// <summary>
	/// Aggressive and transition clips are loaded on first use and added to the component.
	/// Agressive cross-fades at once and ignores mode, while Idle and AgressiveToIdle queue with
	/// mode.
	/// </summary>
	private void SwitchState(State state, QueueMode mode)
	{
		switch (state)
		{
			case State.Idle:
				if (m_left)
				{
					m_left.CrossFadeQueued("St_Left_Idle", m_blend, mode);
				}
				if (m_right)
				{
					m_right.CrossFadeQueued("St_Right_Idle", m_blend, mode);
				}
				m_center.CrossFadeQueued("St_Centre_Idle", m_blend, mode);
				break;

			case State.Agressive:
				if (m_left)
				{
					if (m_left.GetClip("St_Left_Aggressive") == null)
					{
						m_left.AddClip(ResourcesProvider.LoadSync("Animation/in-game/MainCharacters/Crowd/TrapCharacters/St_Left/St_Left_Aggressive") as AnimationClip, "St_Left_Aggressive");
					}
					m_left.CrossFade("St_Left_Aggressive", m_blend);
				}
				if (m_right)
				{
					if (m_right.GetClip("St_Right_Aggressive") == null)
					{
						m_right.AddClip(ResourcesProvider.LoadSync("Animation/in-game/MainCharacters/Crowd/TrapCharacters/St_Right/St_Right_Aggressive") as AnimationClip, "St_Right_Aggressive");
					}
					m_right.CrossFade("St_Right_Aggressive", m_blend);
				}
				if (m_center.GetClip("St_Centre_Aggressive") == null)
				{
					m_center.AddClip(ResourcesProvider.LoadSync("Animation/in-game/MainCharacters/Crowd/TrapCharacters/St_Centre/St_Centre_Aggressive") as AnimationClip, "St_Centre_Aggressive");
				}
				m_center.CrossFade("St_Centre_Aggressive", m_blend);
				break;

			case State.AgressiveToIdle:
				if (m_left)
				{
					if (m_left.GetClip("St_L_Aggressive_TR_ST_L_Idle") == null)
					{
						m_left.AddClip(ResourcesProvider.LoadSync("Animation/in-game/MainCharacters/Crowd/TrapCharacters/St_Left/St_L_Aggressive_TR_ST_L_Idle") as AnimationClip, "St_L_Aggressive_TR_ST_L_Idle");
					}
					m_left.CrossFadeQueued("St_L_Aggressive_TR_ST_L_Idle", m_blend, mode);
				}
				if (m_right)
				{
					if (m_right.GetClip("St_R_Aggressive_TR_St_R_Idle") == null)
					{
						m_right.AddClip(ResourcesProvider.LoadSync("Animation/in-game/MainCharacters/Crowd/TrapCharacters/St_Right/St_R_Aggressive_TR_St_R_Idle") as AnimationClip, "St_R_Aggressive_TR_St_R_Idle");
					}
					m_right.CrossFadeQueued("St_R_Aggressive_TR_St_R_Idle", m_blend, mode);
				}
				if (m_center.GetClip("St_C_Aggressive_TR_St_C_Idle") == null)
				{
					m_center.AddClip(ResourcesProvider.LoadSync("Animation/in-game/MainCharacters/Crowd/TrapCharacters/St_Centre/St_C_Aggressive_TR_St_C_Idle") as AnimationClip, "St_C_Aggressive_TR_St_C_Idle");
				}
				m_center.CrossFadeQueued("St_C_Aggressive_TR_St_C_Idle", m_blend, mode);
				break;

			default:
				Assert.Throw("Logic error");
				break;
		}
	}

	public override void OnBind(Character c)
	{
		base.OnBind(c);
	}

	public override void OnUnbind(Character c)
	{
		base.OnUnbind(c);
		// All candidates and catch state are cleared. The transition then plays now, and idle is
		// queued with CompleteOthers so it starts after the transition ends.
		m_target.Clear();
		m_victim = null;
		m_damaged = false;
		SwitchState(State.AgressiveToIdle, QueueMode.PlayNow);
		SwitchState(State.Idle, QueueMode.CompleteOthers);
	}

	public float GetAddInTime()
	{
		return m_addinTime;
	}

	public float GetWorkTime()
	{
		return m_workTime;
	}

	/// <summary>
	/// catetA is the flat distance from tag_sector_center to the trap origin, and catetB equals
	/// catetA times the tangent of half the sector. With 160 degrees and catetA 0.5, catetB is
	/// about 2.84, and the work points lie that far left and right of the origin. It returns true
	/// when the attacker-to-target direction lies within the angle these points span as seen from
	/// the target.
	/// </summary>
	private bool EnemyDirectionFits(Vector3 enemy, Vector3 target)
	{
		Vector3 pos1 = m_tagSectorCenter.transform.position;
		Vector3 pos2 = transform.position;
		pos1.y = pos2.y = 0.0f;

		float catetA = Vector3.Distance(pos1, pos2);
		float distHalf = catetA / Mathf.Cos(m_sector / 2 * Mathf.Deg2Rad);
		float catetB = Mathf.Sqrt(Mathf.Pow(distHalf, 2) - Mathf.Pow(catetA, 2));
		Vector3 workPos1 = transform.position + transform.right * catetB;
		Vector3 workPos2 = transform.position - transform.right * catetB;

		workPos1.y = workPos2.y = 0.0f;

		Vector3 workPos1Dir = workPos1 - target;
		Vector3 workPos2Dir = workPos2 - target;
		Vector3 enemyDir = target - enemy;
		float angle = Vector3.Angle(workPos1Dir.normalized, workPos2Dir.normalized);
		float angle1 = Vector3.Angle(workPos1Dir.normalized, enemyDir.normalized);
		float angle2 = Vector3.Angle(workPos2Dir.normalized, enemyDir.normalized);

		if (angle1 < angle && angle2 < angle)
		{
			return true;
		}
		return false;
	}
}
