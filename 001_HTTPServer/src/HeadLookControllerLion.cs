/*
 * Chooses where a lion's head looks each frame and hands the result to SetTarget in the base
 * class. Tick first clears the per-frame picks and stops all looking when the lion is beyond
 * m_camLookDist from the main camera or more than m_camLookAngle off its forward direction.
 * Otherwise UpdateTargetListLion collects nearby living, unwounded non-lion characters, or the
 * Macler object when no character is near. LookWithPriorityLion then picks among them, with a
 * timer that switches between looking and idle while the lion is normal, and looks at the opponent
 * while it is fighting. The cached fields make SetTarget run only when the choice changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeadLookControllerLion : HeadLookController
{
	public enum HeadLookTarget
	{
		Character,
		Macler
	}

	/// <summary>
	/// ResetTarget clears only the current picks. The candidate list and the target type carry over
	/// from frame to frame, and UpdateCharacters prunes the list.
	/// </summary>
	private class Target
	{
		private HeadLookControllerLion.HeadLookTarget m_targetType;

		private Character m_currentTargetCharacter;

		private GameObject m_currentTarget;

		private List<Character> m_targetsCharacter = new List<Character>();

		public List<Character> GetTargetsCharacter()
		{
			return this.m_targetsCharacter;
		}

		public GameObject GetCurrentTarget()
		{
			return this.m_currentTarget;
		}

		public Character GetCurrentTargetsCharacter()
		{
			return this.m_currentTargetCharacter;
		}

		public HeadLookControllerLion.HeadLookTarget GetTargetType()
		{
			return this.m_targetType;
		}

		public void SetCurrentTarget(GameObject target)
		{
			this.m_currentTarget = target;
		}

		public void SetCurrentTargetCharacter(Character character)
		{
			this.m_currentTargetCharacter = character;
		}

		public void SetTargetType(HeadLookControllerLion.HeadLookTarget type)
		{
			this.m_targetType = type;
		}

		public void ResetTarget()
		{
			this.m_currentTargetCharacter = null;
			this.m_currentTarget = null;
		}
	}

	[SerializeField]
	private float m_minTimeForLook = 1.5f;

	[SerializeField]
	private float m_maxTimeForLook = 3.5f;

	[SerializeField]
	private float m_minTimeForIdle = 2f;

	[SerializeField]
	private float m_maxTimeForIdle = 5f;

	[SerializeField]
	private float m_minDistToLookCharacters = 4f;

	[SerializeField]
	private float m_minDistToLookOther = 2f;

	[SerializeField]
	private float m_camLookDist = 8f;

	[SerializeField]
	private float m_camLookAngle = 45f;

	private CharacterLion m_characterLion;

	/// <summary>
	/// What was last passed to SetTarget; LookWithPriorityLion compares the new pick against these
	/// to avoid repeated calls.
	/// </summary>
	private Character m_currentTargetCharacter;

	private GameObject m_currentTarget;

	private HeadLookControllerLion.Target m_target = new HeadLookControllerLion.Target();

	private bool m_stateIsLook;

	/// <summary>
	/// Time.time at which the look and idle phases next switch.
	/// </summary>
	private float m_timeToChangeState;

	public override void Init()
	{
		base.Init();
		this.m_characterLion = base.GetComponent<CharacterLion>();
	}

	/// <summary>
	/// Each time the deadline passes the phase flips. A look phase lasts 1.5 to 3.5 s and an idle
	/// phase 2 to 5 s with the defaults. During idle every look target is cleared and false is
	/// returned.
	/// </summary>
	private bool ProcessTimeToLook()
	{
		if (Time.time > this.m_timeToChangeState)
		{
			this.m_stateIsLook = !this.m_stateIsLook;
			if (this.m_stateIsLook)
			{
				this.m_timeToChangeState = Time.time + UnityEngine.Random.Range(this.m_minTimeForLook, this.m_maxTimeForLook);
			}
			else
			{
				this.m_timeToChangeState = Time.time + UnityEngine.Random.Range(this.m_minTimeForIdle, this.m_maxTimeForIdle);
			}
		}
		if (!this.m_stateIsLook)
		{
			this.m_currentTargetCharacter = null;
			this.m_currentTarget = null;
			this.SetTarget(null);
			return false;
		}
		return true;
	}

	/// <summary>
	/// A dead or wounded lion looks at nothing. A normal lion follows the timer and the candidates,
	/// and a fighting lion follows its opponent.
	/// </summary>
	private void LookWithPriorityLion()
	{
		if (this.m_characterLion.GetHealth().IsDead() || this.m_characterLion.GetHealth().IsWound())
		{
			this.m_currentTargetCharacter = null;
			this.m_currentTarget = null;
			this.SetTarget(null);
		}
		else if (this.m_characterLion.IsNormal())
		{
			if (!this.ProcessTimeToLook())
			{
				return;
			}
			if (this.m_target.GetTargetType() == HeadLookControllerLion.HeadLookTarget.Character)
			{
				if (this.m_target.GetTargetsCharacter().Count != 0)
				{
					this.m_target.SetCurrentTargetCharacter(this.m_target.GetTargetsCharacter()[0]);
					// Starts from the first candidate and moves to a later one that is not
					// fighting, when the current pick is fighting or has a lower character type.
					// For example, with candidates [fighting A, idle B] the pick moves from A to
					// B.
					if (this.m_target.GetTargetsCharacter().Count > 1)
					{
						foreach (Character current in this.m_target.GetTargetsCharacter())
						{
							if (this.m_target.GetCurrentTargetsCharacter().IsFighting() && !current.IsFighting())
							{
								this.m_target.SetCurrentTargetCharacter(current);
							}
							else if (this.m_target.GetCurrentTargetsCharacter().GetCharacterType() < current.GetCharacterType() && !current.IsFighting())
							{
								this.m_target.SetCurrentTargetCharacter(current);
							}
						}
					}
				}
				// With an empty list the pick is still null from this frame's reset, so a previous
				// look target is cleared here.
				if (this.m_target.GetCurrentTargetsCharacter() != this.m_currentTargetCharacter)
				{
					this.m_currentTargetCharacter = this.m_target.GetCurrentTargetsCharacter();
					this.SetTarget((!this.m_currentTargetCharacter) ? null : this.m_currentTargetCharacter.TagHead);
				}
			}
			else if (this.m_target.GetCurrentTarget() != this.m_currentTarget)
			{
				this.m_currentTarget = this.m_target.GetCurrentTarget();
				if (this.m_target.GetTargetType() == HeadLookControllerLion.HeadLookTarget.Macler)
				{
					// For the Macler type the look goes to the child transform "tag_head" instead
					// of the object's root.
					this.SetTarget((!this.m_currentTarget) ? null : Utils.FindChildRecursive(this.m_currentTarget.transform, "tag_head"));
				}
				else
				{
					this.SetTarget((!this.m_currentTarget) ? null : this.m_currentTarget.transform);
				}
			}
		}
		else if (this.m_characterLion.IsFighting())
		{
			// Looks at the opponent's head only while standing and not wounded. Otherwise the
			// pick, reset to null this frame, clears the target once.
			if (this.m_characterLion.StateIsStanding() && !this.m_characterLion.GetHealth().IsWound())
			{
				this.m_target.SetCurrentTargetCharacter(this.m_characterLion.GetOpponent().GetCharacter());
				if (this.m_target.GetCurrentTargetsCharacter() != this.m_currentTargetCharacter)
				{
					this.m_currentTargetCharacter = this.m_target.GetCurrentTargetsCharacter();
					this.SetTarget((!this.m_currentTargetCharacter) ? null : this.m_currentTargetCharacter.TagHead);
				}
			}
			else if (this.m_target.GetCurrentTargetsCharacter() != this.m_currentTargetCharacter)
			{
				this.m_currentTargetCharacter = this.m_target.GetCurrentTargetsCharacter();
				this.SetTarget(null);
			}
		}
	}

	public override void Tick()
	{
		base.Tick();
		this.m_target.ResetTarget();
		Camera mainCamera = SingletonManual<CameraManager>.Instance.GetMainCamera();
		Vector3 vector = this.m_characterLion.GetPosition() - mainCamera.transform.position;
		Vector3 forward = mainCamera.transform.forward;
		// Height is removed from both vectors, so only the horizontal angle and distance count.
		vector.y = (forward.y = 0f);
		if (Vector3.Angle(vector.normalized, forward.normalized) > this.m_camLookAngle || vector.magnitude > this.m_camLookDist)
		{
			this.m_currentTargetCharacter = null;
			this.m_currentTarget = null;
			this.SetTarget(null);
		}
		else
		{
			this.UpdateTargetListLion();
			this.LookWithPriorityLion();
		}
	}

	/// <summary>
	/// Drops dead candidates and those beyond m_minDistToLookCharacters, stepping the index back
	/// after each RemoveAt. It then adds every non-lion, living, unwounded character that is closer
	/// than that distance and not already in the list.
	/// </summary>
	private void UpdateCharacters()
	{
		for (int i = 0; i < this.m_target.GetTargetsCharacter().Count; i++)
		{
			if (this.m_target.GetTargetsCharacter()[i].GetHealth().IsDead() || CharacterHelper.Distance(this.m_target.GetTargetsCharacter()[i], this.m_characterLion) > this.m_minDistToLookCharacters)
			{
				this.m_target.GetTargetsCharacter().RemoveAt(i);
				i--;
			}
		}
		List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
		foreach (Character current in characters)
		{
			if (!(current == this.m_characterLion) && !current.IsLion())
			{
				float distance = CharacterHelper.Distance(current, this.m_characterLion);
				if (distance < this.m_minDistToLookCharacters && !this.m_target.GetTargetsCharacter().Contains(current) && !current.GetHealth().IsDead() && !current.GetHealth().IsWound())
				{
					this.m_target.GetTargetsCharacter().Add(current);
				}
			}
		}
		// The type is set to Character only when candidates exist; otherwise the type from earlier
		// frames is kept.
		if (this.m_target.GetTargetsCharacter().Count != 0)
		{
			this.m_target.SetTargetType(HeadLookControllerLion.HeadLookTarget.Character);
		}
	}

	/// <summary>
	/// The Macler object is considered only when no character is a candidate, and only within
	/// m_minDistToLookOther.
	/// </summary>
	private void UpdateOther()
	{
		if (this.m_target.GetTargetsCharacter().Count == 0)
		{
			MaclerController macler = SingletonManual<CharacterManager>.Instance.GetMacler();
			if (CharacterHelper.Distance(this.m_characterLion, macler) < this.m_minDistToLookOther)
			{
				this.m_target.SetCurrentTarget(macler.gameObject);
				this.m_target.SetTargetType(HeadLookControllerLion.HeadLookTarget.Macler);
			}
		}
	}

	/// <summary>
	/// A fighting lion keeps its existing list without an update, because LookWithPriorityLion uses
	/// the opponent in that case.
	/// </summary>
	private void UpdateTargetListLion()
	{
		if (this.m_characterLion.IsFighting())
		{
			return;
		}
		this.UpdateCharacters();
		this.UpdateOther();
	}
}
