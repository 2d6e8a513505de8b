/*
 * Picks, each tick, what a human character's head should turn toward and passes it to SetTarget.
 * Tick clears the per-tick pick and refreshes a persistent candidate list, then a priority method
 * chooses the target. Players always run this; AI characters run it only when the main camera is
 * near and roughly facing them. Outside combat the head alternates between random look and idle
 * phases, and the player prefers nearby characters over buttons, weapons and the Macler. In combat
 * the head faces the opponent while standing, moving or dodging. The m_current fields remember the
 * last applied target, so the selection paths call SetTarget only when it changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeadLookControllerHuman : HeadLookController
{
	public enum HeadLookTarget
	{
		Character,
		Macler,
		Weapon,
		Button
	}

	/// <summary>
	/// The candidate list survives across ticks and is pruned by UpdateCharacters. The current
	/// picks are cleared every Tick, while the target type keeps its last value until it is
	/// reassigned.
	/// </summary>
	private class Target
	{
		public List<Character> GetTargetsCharacter()
		{
			return m_targetsCharacter;
		}
		
		public GameObject GetCurrentTarget()
		{
			return m_currentTarget;
		}

		public Character GetCurrentTargetsCharacter()
		{
			return m_currentTargetCharacter;
		}

		public HeadLookTarget GetTargetType()
		{
			return m_targetType;
		}

		public void SetCurrentTarget(GameObject target)
		{
			m_currentTarget =  target;
		}

		public void SetCurrentTargetCharacter(Character character)
		{
			m_currentTargetCharacter = character;
		}

		public void SetTargetType(HeadLookTarget type)
		{
			m_targetType = type;
		}

		public void ResetTarget()
		{
			m_currentTargetCharacter = null;
			m_currentTarget = null;
		}

		HeadLookTarget m_targetType;
		Character m_currentTargetCharacter;
		GameObject m_currentTarget;
		List<Character> m_targetsCharacter = new List<Character>();
	}

	CharacterHuman	m_character;
	Character		m_currentTargetCharacter;
	GameObject		m_currentTarget;

	Target			m_target = new Target();

	/// <summary>
	/// Ranges, in seconds, for the random lengths of the look and idle phases in ProcessTimeToLook.
	/// </summary>
	[SerializeField] float	m_minTimeForLook = 1.5f;
	[SerializeField] float	m_maxTimeForLook = 3.5f;
	[SerializeField] float	m_minTimeForIdle = 2f;
	[SerializeField] float	m_maxTimeForIdle = 5f;

	/// <summary>
	/// Radii, in the units of CharacterHelper.Distance: the first for collecting characters, the
	/// second for buttons, weapons and the Macler.
	/// </summary>
	[SerializeField] float m_minDistToLookCharacters = 4;
	[SerializeField] float m_minDistToLookOther = 2;

	/// <summary>
	/// AI heads look around only when the character is within this horizontal distance of the main
	/// camera and within this angle of its forward direction.
	/// </summary>
	[SerializeField] float m_camLookDist = 8;
	[SerializeField] float m_camLookAngle = 45;

	/// <summary>
	/// Holds the look/idle phase and the time it flips. Both start at their defaults, so the first
	/// ProcessTimeToLook call after Time.time passes 0 flips into a look phase.
	/// </summary>
	bool	m_stateIsLook;
	float	m_timeToChangeState;
	
	/// <summary>
	/// Flips the phase when its time runs out and rolls the next length. For example, entering a
	/// look phase at 10 s with a roll of 2.3 ends it at 12.3 s, and the idle phase that follows
	/// lasts 2 to 5 s. During idle it drops the target and returns false.
	/// </summary>
	bool ProcessTimeToLook()
	{
		if (Time.time > m_timeToChangeState)
		{
			m_stateIsLook = !m_stateIsLook;
			if (m_stateIsLook)
			{
				m_timeToChangeState = Time.time + Random.Range(m_minTimeForLook, m_maxTimeForLook);
			}
			else
			{
				m_timeToChangeState = Time.time + Random.Range(m_minTimeForIdle, m_maxTimeForIdle);
			}
		}

		if (!m_stateIsLook)
		{
			m_currentTargetCharacter = null;
			m_currentTarget = null;
			SetTarget(null);
			return false;
		}

		return true;
	}

	public override void Init ()
	{
		base.Init ();

		m_character = GetComponent<CharacterHuman>();
	}

	public override void Tick ()
	{
		base.Tick ();

		m_target.ResetTarget();

		if (m_character.IsPlayer())
		{
			UpdateTargetListPlayer();

			LookWithPriorityPlayer();
		}
		else
		{
			var cam = SingletonManual<CameraManager>.Instance.GetMainCamera();

			// Heights are zeroed so that only the horizontal angle and distance count. At 6 units
			// and 30° the AI looks; at 50°, or at 9 units, the head is released.
			Vector3 dirToHero = m_character.GetPosition() - cam.transform.position;
			Vector3 camForward = cam.transform.forward;
			
			dirToHero.y = camForward.y = 0;
			
			var angle = Vector3.Angle(dirToHero.normalized, camForward.normalized);
			
			if ( angle > m_camLookAngle ||
			    dirToHero.magnitude > m_camLookDist)
			{
				m_currentTargetCharacter = null;
				m_currentTarget = null;
				SetTarget(null);
			}
			else
			{
				UpdateTargetListAI();
				
				LookWithPriorityAI();
			}
		}
	}

	void LookWithPriorityPlayer()
	{
		// A QTE, death, a wound, an entry or long task of normal mode, or game over each release
		// the head.
		if ((m_character.GetQTEKolhid() != null) || (m_character.GetQTESpiculus() != null) || m_character.GetHealth().IsDead() || m_character.GetHealth().IsWound() ||
		    m_character.GetLocomotion().GetModeNormal().IsEntryOrLongActiveTask() || m_character.GetGameOver())
		{
			// reset target
			m_currentTargetCharacter = null;
			m_currentTarget = null;
			SetTarget(null);
		}
		else if (m_character.IsNormal())
		{
			if (!ProcessTimeToLook())
			{
				return;
			}

			if (m_character.StateIsTriumph())
			{
				m_currentTargetCharacter = null;
				m_currentTarget = null;
				SetTarget(null);
				return;
			}
			
			// The type becomes Character once UpdateCharacters has found anyone. It is not reset
			// when the list empties, so in that case no pick is made and the head is released.
			if (m_target.GetTargetType() == HeadLookTarget.Character)
			{
				// The pick starts as the first candidate. A later candidate replaces it if the
				// pick is fighting and the candidate is not, or if the candidate is not fighting
				// and has a greater character type. Example: with A (type 1), B (type 3, fighting)
				// and C (type 2), B is skipped and C replaces A. The result depends on list order.
				if (m_target.GetTargetsCharacter().Count > 0)
				{
					m_target.SetCurrentTargetCharacter(m_target.GetTargetsCharacter()[0]);
					if (m_target.GetTargetsCharacter().Count > 1)
					{
						foreach(Character c in m_target.GetTargetsCharacter())
						{
							// if target fighting
							if (m_target.GetCurrentTargetsCharacter().IsFighting())
							{
								if (!c.IsFighting())
								{
									m_target.SetCurrentTargetCharacter(c);
								}
							}
							else if (m_target.GetCurrentTargetsCharacter().GetCharacterType() < c.GetCharacterType())
							{
								if (!c.IsFighting())
								{
									// get stong enemy									
									m_target.SetCurrentTargetCharacter(c);
								}
							}
						}
					}
				}
				
				if (m_target.GetCurrentTargetsCharacter() != m_currentTargetCharacter)
				{
					m_currentTargetCharacter = m_target.GetCurrentTargetsCharacter();

					SetTarget(m_currentTargetCharacter ? m_currentTargetCharacter.TagHead : null);
				}
			}
			else
			{
				// Buttons and weapons are looked at directly. For the Macler, the head aims at its
				// child node named tag_head.
				if (m_target.GetCurrentTarget() != m_currentTarget)
				{
					m_currentTarget = m_target.GetCurrentTarget();
					// seach node if Maler
					if (m_target.GetTargetType() == HeadLookTarget.Macler)
					{
						SetTarget(m_currentTarget ? Utils.FindChildRecursive(m_currentTarget.transform, "tag_head"): null);
					}
					else
					{
						SetTarget(m_currentTarget ? m_currentTarget.transform : null);
					}
				}
			}
		}
		else if (m_character.IsFighting())
		{
			// Faces the opponent while standing unwounded, moving or dodging.
			if ((m_character.StateIsStanding() && !m_character.GetHealth().IsWound()) ||
			    m_character.StateIsMoving() || m_character.GetLocomotion().GetModeFight().IsDodge())
			{
				m_target.SetCurrentTargetCharacter(m_character.GetOpponent().GetCharacter());
				if (m_target.GetCurrentTargetsCharacter() != m_currentTargetCharacter)
				{
					m_currentTargetCharacter = m_target.GetCurrentTargetsCharacter();
					
					SetTarget(m_currentTargetCharacter ? m_currentTargetCharacter.TagHead : null);
				}
			}
			else
			{
				// Other combat states release the head once, because Tick already cleared the
				// pick.
				if (m_target.GetCurrentTargetsCharacter() != m_currentTargetCharacter)
				{
					m_currentTargetCharacter = m_target.GetCurrentTargetsCharacter(); // always null in this state
					SetTarget(null);
				}
			}
		}
	}

	void LookWithPriorityAI()
	{
		if (m_character.GetHealth().IsDead() || m_character.GetHealth().IsWound() ||
		    m_character.GetLocomotion().GetModeNormal().IsEntryOrLongActiveTask() || m_character.GetGameOver())
		{
			// reset target
			m_currentTargetCharacter = null;
			m_currentTarget = null;
			SetTarget(null);
		}
		else if (m_character.IsNormal())
		{
			if (!ProcessTimeToLook())
			{
				return;
			}

			if (m_character.StateIsWin())
			{
				m_currentTargetCharacter = null;
				m_currentTarget = null;
				SetTarget(null);
				return;
			}
			
			if (m_target.GetTargetType() == HeadLookTarget.Character)
			{
				if (m_target.GetTargetsCharacter().Count > 0)
				{
					m_target.SetCurrentTargetCharacter(m_target.GetTargetsCharacter()[0]);
					if (m_target.GetTargetsCharacter().Count > 1)
					{
						foreach(Character c in m_target.GetTargetsCharacter())
						{
							// A player candidate ends the scan as the pick, whatever came before
							// it, so an AI character prefers the player whenever one is listed.
							if (c.IsPlayer())
							{
								m_target.SetCurrentTargetCharacter(c);
								break;
							}
							// if target fighting
							if (m_target.GetCurrentTargetsCharacter().IsFighting())
							{
								if (!c.IsFighting())
								{
									m_target.SetCurrentTargetCharacter(c);
								}
							}
							else if (m_target.GetCurrentTargetsCharacter().GetCharacterType() < c.GetCharacterType())
							{
								if (!c.IsFighting())
								{
									// get stong enemy									
									m_target.SetCurrentTargetCharacter(c);
								}
							}
						}
					}
				}
				
				if (m_target.GetCurrentTargetsCharacter() != m_currentTargetCharacter)
				{
					m_currentTargetCharacter = m_target.GetCurrentTargetsCharacter();

					SetTarget(m_currentTargetCharacter ? m_currentTargetCharacter.TagHead : null);
				}
			}
		}
		else if (m_character.IsFighting())
		{
			if ((m_character.StateIsStanding() && !m_character.GetHealth().IsWound()) ||
			    m_character.StateIsMoving() || m_character.GetLocomotion().GetModeFight().IsDodge())
			{
				m_target.SetCurrentTargetCharacter(m_character.GetOpponent().GetCharacter());
				if (m_target.GetCurrentTargetsCharacter() != m_currentTargetCharacter)
				{
					m_currentTargetCharacter = m_target.GetCurrentTargetsCharacter();
					
					SetTarget(m_currentTargetCharacter ? m_currentTargetCharacter.TagHead : null);
				}
			}
			else
			{
				if (m_target.GetCurrentTargetsCharacter() != m_currentTargetCharacter)
				{
					m_currentTargetCharacter = m_target.GetCurrentTargetsCharacter(); // always null in this state
					SetTarget(null);
				}
			}
		}
	}

	void UpdateTargetListPlayer()
	{
		// While fighting, in triumph or in a QTE, the list is not refreshed and keeps its previous
		// entries.
		if (m_character.IsFighting() || m_character.StateIsTriumph() || 
		    (m_character.GetQTEKolhid() != null) || (m_character.GetQTESpiculus() != null))
		{
			return;
		}
		// all other characters closer than 4 meters
		UpdateCharacters();
		// search other - 2 meters
		UpdateOther();
	}

	void UpdateTargetListAI()
	{
		if (m_character.IsFighting() || m_character.StateIsTriumph())
		{
			return;
		}
		// all other characters closer than 4 meters
		UpdateCharacters();
	}

	void UpdateCharacters()
	{
		// update old
		for (int i = 0; i < m_target.GetTargetsCharacter().Count; i++)
		{
			// Drops dead or out-of-range entries. The i-- keeps the index on the element that
			// shifts into the removed slot.
			if (m_target.GetTargetsCharacter()[i].GetHealth().IsDead() || CharacterHelper.Distance(m_target.GetTargetsCharacter()[i], m_character) > m_minDistToLookCharacters)
			{
				m_target.GetTargetsCharacter().RemoveAt(i);
				i--;
			}
		}
		var characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
		foreach(Character c in characters)
		{
			if (c == m_character)
			{
				continue;
			}
			var distToCharacter = CharacterHelper.Distance(c, m_character);
			// Adds others within range that are not already listed, dead or wounded. The character
			// itself is skipped.
			if (distToCharacter < m_minDistToLookCharacters && !m_target.GetTargetsCharacter().Contains(c))
			{
				if (c.GetHealth().IsDead() || c.GetHealth().IsWound())
				{
					continue;
				}
				m_target.GetTargetsCharacter().Add(c);
			}
		}

		// An empty list leaves the previous type in place, so UpdateOther can still set a
		// non-character type.
		if (m_target.GetTargetsCharacter().Count > 0)
		{
			m_target.SetTargetType(HeadLookTarget.Character);
		}
	}

	void UpdateOther()
	{
		// Runs only when there are no character candidates. It checks in priority order: button,
		// then weapon, then Macler, each within m_minDistToLookOther. If none qualifies, the type
		// and the empty pick stay as they were.
		if (m_target.GetTargetsCharacter().Count == 0)
		{
			Button button = SingletonManual<ButtonManager>.Instance.GetNearestButtonInRadius(m_character, m_minDistToLookOther);
			if (button)
			{
				m_target.SetCurrentTarget(button.gameObject);
				m_target.SetTargetType(HeadLookTarget.Button);
				return;
			}
			Weapon weapon = SingletonManual<WeaponManager>.Instance.GetNearestWeaponInRadius(m_character, m_minDistToLookOther, true);
			if (weapon)
			{
				m_target.SetCurrentTarget(weapon.gameObject);
				m_target.SetTargetType(HeadLookTarget.Weapon);
				return;			
			}
			MaclerController maclerController = SingletonManual<CharacterManager>.Instance.GetMacler();
			if (CharacterHelper.Distance(m_character, maclerController) < m_minDistToLookOther)
			{
				m_target.SetCurrentTarget(maclerController.gameObject);
				m_target.SetTargetType(HeadLookTarget.Macler);
			}
		}
	}
}
