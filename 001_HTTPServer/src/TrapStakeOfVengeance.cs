/*
 * Runs a stake trap that impales a wounded or stunned human driven into its sector by a special,
 * unblocked punch. Tick collects candidates and binds at most one per frame, picking between
 * competing stakes by angle. LateTick drags the bound victim until its Spine2 bone meets
 * tag_impaled, then deals infinite damage and plays sound and blood effects. OnBind and OnUnbind
 * set and clear the victim state, including its character controller. UpdateActive reports whether
 * the player's opponent could be driven onto the stake. Init must run first, since it caches the
 * tags and the squared distance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Random = UnityEngine.Random;


public class TrapStakeOfVengeance : Trap
{
	[SerializeField]
	private float m_magnetDistance = 3.6f;
	[SerializeField]
	private float m_damageDist = 1.0f;
	[SerializeField]
	private float m_velocity = 6.0f;
	[SerializeField]
	private float m_sector = 90;
	[SerializeField]
	private float m_showButtonDist = 3.0f;
	[SerializeField]
	AudioSource m_audioSource;
	[SerializeField]
	AudioClip m_sound;

	private Transform m_trapTag;
	private Transform m_targetTag;
	/// <summary>
	/// Cached in Init for sqrMagnitude tests; later changes to m_magnetDistance do not update it.
	/// </summary>
	private float m_sqrMagnetDistance;
	private List<CharacterHuman> m_target = new List<CharacterHuman>();
	private CharacterHuman m_victim;
	private bool m_damaged = false;
	private Transform m_tagSectorCenter;
	/// <summary>
	/// Height of tag_impaled above the victim's Spine2 bone, taken at bind time and read through
	/// GetDeltaY; 0 when nothing is bound.
	/// </summary>
	private float m_deltaY;

	public TrapStakeOfVengeance()
		: base(Type.StakeOfVengence)
	{
	}

	[Conditional("DEBUG_TRAP")]
	void Log(string msg)
	{
	}

	public float GetDeltaY()
	{
		return m_deltaY;
	}

	public override void Init()
	{
		base.Init();

		m_sqrMagnetDistance = m_magnetDistance * m_magnetDistance;
		m_trapTag = Utils.FindChildRecursive(transform, "tag_impaled");
		m_tagSectorCenter = Utils.FindChildRecursive(transform, "tag_sector_center");
		m_audioSource.clip = m_sound;

		SetActive(true);
	}

	public override void Tick()
	{
		base.Tick();

		// Sector axis: the horizontal unit vector from tag_sector_center toward tag_impaled, used
		// by every angle test.
		Vector3 dir = m_trapTag.position - m_tagSectorCenter.position;
		dir.y = 0.0f;
		dir.Normalize();

		// While a victim is held, all scanning stops and LateTick does the work.
		if (m_victim)
		{
			return;
		}

		foreach (CharacterHuman human in SingletonManual<CharacterManager>.Instance.GetHumans())
		{
			Vector3 delta = human.GetPosition() - m_tagSectorCenter.position;

			if (!human.GetHealth().IsDead())
			{
				if (human.GetHealth().IsWound() || human.StateIsStunning())
				{
					if (!human.StateIsHitting() || human.StateIsStunning())
					{
						// Players become candidates only in multiplayer real-time mode.
						if (!human.IsPlayer() || SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
						{
							if (!human.IsFat() && !human.IsGiant() && !m_target.Contains(human) && delta.sqrMagnitude < m_sqrMagnetDistance && Vector3.Angle(dir, delta.normalized) < m_sector / 2)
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
			if (m_target[i] != m_victim)
			{
				if (!m_damaged)
				{
					// Only a special, unblocked hit on a target that is not stunned can bind, and
					// only before the catch has fired.
					if (m_target[i].StateIsHitting() && !m_target[i].StateIsStunning() && m_target[i].GetReceivePunch().IsSpecial() && !m_target[i].GetReceivePunch().m_beBlocked)
					{
						Vector3 delta = m_target[i].GetPosition() - m_tagSectorCenter.position;
						Vector3 dirDamage = m_target[i].GetPosition() - m_target[i].GetReceivePunch().m_enemy.GetPosition();
						if (delta.sqrMagnitude > m_sqrMagnetDistance || Vector3.Angle(dir, delta.normalized) > m_sector / 2 || !EnemyDirectionFits(m_target[i].GetReceivePunch().m_enemy.GetPosition(), m_target[i].GetPosition()))
						{
							m_target.Remove(m_target[i--]);
						}
						else
						{
							Trap otherTrap = SingletonManual<TrapManager>.Instance.GetTrapBindedTo(m_target[i]);

							if (otherTrap != null)
							{
								// Against another stake, this one binds when the direction from
								// its sector center to the target is closer in angle to the
								// target-to-attacker direction. A target held by another trap type
								// is dropped. break limits binding to one per frame.
								if (otherTrap.GetTrapType() == Type.StakeOfVengence)
								{
									TrapStakeOfVengeance otherStateTrap = otherTrap as TrapStakeOfVengeance;
									Vector3 delta1 = m_target[i].GetPosition() - otherStateTrap.GetTagCenter().position;
									float angle1 = Vector3.Angle(delta.normalized, -dirDamage.normalized);
									float angle2 = Vector3.Angle(delta1.normalized, -dirDamage.normalized);

									if (angle1 < angle2)
									{
										SingletonManual<TrapManager>.Instance.Bind(this, m_target[i], false);
										break;
									}
								}
								else
								{
									m_target.Remove(m_target[i--]);
								}
							}
							else
							{
								SingletonManual<TrapManager>.Instance.Bind(this, m_target[i], false);
								break;
							}
						}
					}
				}
			}
		}

		for (int i = 0; i < m_target.Count; i++)
		{
			// Drops candidates whose stun ended without a wound.
			if (m_target[i].StateIsStunningEnd() && !m_target[i].GetHealth().IsWound())
			{
				m_target.Remove(m_target[i--]);
			}
		}

		SetActive(UpdateActive());
	}

	public override void LateTick()
	{
		base.LateTick();

		if (m_victim)
		{
			// The Spine2-to-tag offset is subtracted from the victim position in 3D. With
			// m_velocity 6 and a 0.02 frame, the step is 0.12; if 0.05 remains, the victim moves
			// exactly 0.05.
			Vector3 delta = m_targetTag.position - m_trapTag.position;
			Vector3 impuls = delta.normalized * m_velocity * Time.deltaTime;
			if (delta.sqrMagnitude < impuls.sqrMagnitude)
			{
				m_victim.SetPosition(m_victim.GetPosition() - delta);
			}
			else
			{
				m_victim.SetPosition(m_victim.GetPosition() - impuls);
			}

			delta = m_targetTag.position - m_trapTag.position;
			// The catch fires once. m_damaged and SetActive(null) then keep it from repeating and
			// stop offering the trap.
			if (delta.magnitude < m_damageDist && !m_damaged)
			{
				SingletonManual<TrapManager>.Instance.OnCatchTrap(this, m_victim, m_victim.GetReceivePunch().m_enemy, false);
				DoDamage(m_victim, float.PositiveInfinity, PunchType.ThrowSwallowTail);
				m_audioSource.Play();
				// Blood plays only when the violence setting is on: one effect at the victim's
				// effect point best matching Spine2, one at tag_impaled.
				if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsViolenceEnable)
				{
					List<Transform> effectPoints = m_victim.GetEffectPoints();
					Transform endPoint = Utils.GetBestEffectPoint(m_targetTag, effectPoints);

					int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("BloodHitClub");
					SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, endPoint);

					effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("BloodSliceHead");
					SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, m_trapTag);
				}

				m_damaged = true;

				SetActive(null);
			}
		}
	}

	/// <summary>
	/// Same checks as the sector tests in Tick, plus the opponent must be stunned or wounded right
	/// now; returns null while a victim is held.
	/// </summary>
	Trap UpdateActive()
	{
        if (m_victim)
	    {
		    return null;
	    }

		Character character = SingletonManual<CharacterManager>.Instance.GetPlayer();
		Target opponent = character.GetOpponent();
		if (opponent == null)
			return null;

		CharacterHuman human = opponent.GetCharacter() as CharacterHuman;
		if (human == null)
		{
			return null;
		}

		Vector3 dir = m_trapTag.position - m_tagSectorCenter.position;
		dir.y = 0.0f;
		dir.Normalize();

		if (m_target.Contains(human))
		{
			if (!SingletonManual<TrapManager>.Instance.GetTrapBindedTo(human))
			{
				Vector3 enemyDir = human.GetPosition() - m_tagSectorCenter.position;

				if (Vector3.Angle(dir, enemyDir.normalized) < m_sector / 2)
				{
					if (EnemyDirectionFits(character.GetPosition(), human.GetPosition()))
					{
						if (Vector3.Distance(character.GetPosition(), human.GetPosition()) < m_showButtonDist)
						{
							if ((m_tagSectorCenter.position - human.GetPosition()).sqrMagnitude < m_sqrMagnetDistance)
							{
								if (human.StateIsStunning() || human.GetHealth().IsWound())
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

	public override void OnBind(Character c)
	{
		base.OnBind(c);
		// c must be a CharacterHuman with a Spine2 child. Its controller stays off while bound and
		// is turned back on in OnUnbind.
		m_victim = c as CharacterHuman;
		m_victim.GetLocomotion().GetCharacterController().enabled = false;
		m_targetTag = Utils.FindChildRecursive(m_victim.GetTransform(), "Spine2");
		m_deltaY = m_trapTag.position.y - m_targetTag.transform.position.y;
		m_damaged = false;
	}

	public override void OnUnbind(Character c)
	{
		base.OnUnbind(c);
		m_victim.GetLocomotion().GetCharacterController().enabled = true;
		m_victim = null;
		m_damaged = false;
		m_deltaY = 0;
	}

	/// <summary>
	/// The work points sit beside tag_impaled, on a line at right angles to the sector axis, catetA
	/// times the tangent of half the sector away. With 90 degrees and catetA 2, they lie 2 units to
	/// either side. It returns true when the attacker-to-target direction falls within the angle
	/// the two points span as seen from the target.
	/// </summary>
	private bool EnemyDirectionFits(Vector3 enemy, Vector3 target)
	{
		Vector3 tagCenterdir = m_trapTag.position - m_tagSectorCenter.position;
		tagCenterdir.y = 0.0f;
		tagCenterdir.Normalize();

		Vector3 sideDir = Vector3.Cross(tagCenterdir, Vector3.up);

		Vector3 pos1 = m_tagSectorCenter.position;
		Vector3 pos2 = m_trapTag.position;
		pos1.y = pos2.y = 0.0f;

		float catetA = Vector3.Distance(pos1, pos2);
		float distHalf = catetA / Mathf.Cos(m_sector / 2 * Mathf.Deg2Rad);
		float catetB = Mathf.Sqrt(Mathf.Pow(distHalf, 2) - Mathf.Pow(catetA, 2));
		Vector3 workPos1 = m_tagSectorCenter.position + tagCenterdir * catetA + sideDir * catetB;
		Vector3 workPos2 = m_tagSectorCenter.position + tagCenterdir * catetA - sideDir * catetB;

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

	/// <summary>
	/// Read by competing stakes in Tick for the angle comparison.
	/// </summary>
	public Transform GetTagCenter()
	{
		return m_tagSectorCenter;
	}
}
