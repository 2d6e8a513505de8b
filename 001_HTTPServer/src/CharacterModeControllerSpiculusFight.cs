/*
 * Runs a fighting character's fight mode each frame: Tick picks one task to queue by trying the
 * hit, attack, move, lightning, deceptive strike, insult and warm-up handlers in that order, and
 * falls back to stand. Attack input goes to a combo controller, and the action it has queued
 * decides which task plays and from which start time. Init must run before Tick, since it resolves
 * the task ids, the combo controller and the child transforms the effect code needs. After the
 * task choice, the lightning and sand effects are switched by marker times in the current task,
 * and hit immunity is refreshed.
 */
using UnityEngine;

[System.Serializable]
public class CharacterModeControllerSpiculusFight : CharacterModeControllerSpiculus 
{
	/// <summary>
	/// Rotation speed passed to RotateToTargetDir while an attack task is current and the main
	/// weapon is still active; m_rotVelStand is used in every other case.
	/// </summary>
	[SerializeField] private float m_rotVelAttack = 0.5f;
	[SerializeField] private float m_rotVelStand = 5.0f;
	/// <summary>
	/// Prefab name under "Prefabs/Effects/" that is loaded synchronously the first time the sand
	/// trail starts.
	/// </summary>
	[SerializeField] private string m_effectSandName;
	/// <summary>
	/// Looked up through EffectManager.GetEffectId and played on the right hand during the
	/// lightning marker window.
	/// </summary>
	[SerializeField] private string m_effectLightningName;
	/// <summary>
	/// An effect group of size 1 is created for this name in Init; the glow is played on the right
	/// hand when lightning starts.
	/// </summary>
	[SerializeField] private string m_effectHandGlowName;
	/// <summary>
	/// Handed to SetLightningTime on the character when the hand glow starts.
	/// </summary>
	[SerializeField] private float m_effectLightningTime = 20.0f;

	// Component & link cache
	private CharacterComboController m_comboController;

	// Access cache
	private float m_directionUpdated;
	/// <summary>
	/// Created once and then reused: later sand attacks move it to the leg and toggle it active
	/// instead of instantiating again.
	/// </summary>
	private GameObject m_effectSand;
	private Transform m_rightLeg;
	private GameObject m_effectLightning;
	private GameObject m_effectHandGlow;
	private Transform m_rightHand;
	private Transform m_lightningLight;
	private ParticleSystem m_sandParticleSystem;
	/// <summary>
	/// True while the sand effect is showing, so it is hidden only once per attack and restarted
	/// only once per attack.
	/// </summary>
	private bool m_sandEffectPlayed;

	/// <summary>
	/// Stays -1 until Init resolves the task ids by name.
	/// </summary>
	private int m_idStand = -1;
	private int m_idWalkFront = -1;
	private int m_idWalkRight = -1;
	private int m_idWalkLeft = -1;
	private int m_idTrompRight = -1;
	private int m_idTrompLeft = -1;

	//================================================================================
	// CharacterModeControllerSpiculusFight
	//================================================================================
	public CharacterModeControllerSpiculusFight()
		: base(CharacterModeControllerSpiculus.Type.Fight)
	{}

	//================================================================================
	// Private
	//================================================================================
	private CharacterStateControllerSpiculus.Action GetPressedAttack()
	{
		// The first non-zero input in this fixed order wins, so if Attack1 and Special are both
		// held, Attack1 is returned.
		if (0f != m_input.State(CharacterStateControllerSpiculus.Action.Attack1))
			return CharacterStateControllerSpiculus.Action.Attack1;

		if (0f != m_input.State(CharacterStateControllerSpiculus.Action.Attack2))
			return CharacterStateControllerSpiculus.Action.Attack2;

		if (0f != m_input.State(CharacterStateControllerSpiculus.Action.Attack3))
			return CharacterStateControllerSpiculus.Action.Attack3;

		if (0f != m_input.State(CharacterStateControllerSpiculus.Action.AttackCombo1))
			return CharacterStateControllerSpiculus.Action.AttackCombo1;

		if (0f != m_input.State(CharacterStateControllerSpiculus.Action.AttackCombo2))
			return CharacterStateControllerSpiculus.Action.AttackCombo2;

		if (0f != m_input.State(CharacterStateControllerSpiculus.Action.Special))
			return CharacterStateControllerSpiculus.Action.Special;

		if (0f != m_input.State(CharacterStateControllerSpiculus.Action.SpecialHammer))
			return CharacterStateControllerSpiculus.Action.SpecialHammer;

		if (0f != m_input.State(CharacterStateControllerSpiculus.Action.SpecialDagger))
			return CharacterStateControllerSpiculus.Action.SpecialDagger;

		if (0f != m_input.State(CharacterStateControllerSpiculus.Action.SandAttack))
			return CharacterStateControllerSpiculus.Action.SandAttack;

		if (0f != m_input.State(CharacterStateControllerSpiculus.Action.DeceptiveStrike))
			return CharacterStateControllerSpiculus.Action.DeceptiveStrike;

		// Number acts as the "nothing pressed" value that ProcessAttack checks before feeding the
		// combo controller.
		return CharacterStateControllerSpiculus.Action.Number;
	}

	//================================================================================
	// overrided virtuals
	//================================================================================
	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);

		// tasks
		m_idStand = GetTaskID("Stand");
		m_idWalkFront = GetTaskID("Walk Front");
		m_idWalkRight = GetTaskID("Walk Right");
		m_idWalkLeft = GetTaskID("Walk Left");
		m_idTrompLeft = GetTaskID("Tromp Left");
		m_idTrompRight = GetTaskID("Tromp Right");

		// IsAttackTask and ProcessAttack dereference this controller, so neither may be used
		// before Init.
		m_comboController = GetCharacter().GetComboController();
		// Sand attack
		m_rightLeg = Utils.FindChildRecursive(GetCharacter().GetTransform(), "tag_right_leg");
		// Lightning attack
		m_rightHand = Utils.FindChildRecursive(GetCharacter().GetTransform(), "tag_right_hand");
		// Its light is enabled and its Animation played when the lightning effect starts.
		m_lightningLight = Utils.FindChildRecursive(GetCharacter().GetTransform(), "lightning_light");

		// init effects stuff
		SingletonGameObject<EffectManager>.Instance.CreateEffectGroup(m_effectHandGlowName, 1, false);
	}

	public override bool IsAttackTask(int taskID)
	{
		// Every task the combo controller lists as an attack counts as an attack task here, in
		// addition to the base set.
		return base.IsAttackTask(taskID)
			|| m_comboController.GetAttackTasks().Contains(taskID);
	}

	public override bool IsMoveTask(int taskID)
	{
		return base.IsMoveTask(taskID)
			|| (taskID == m_idWalkFront)
			|| (taskID == m_idWalkRight)
			|| (taskID == m_idWalkLeft);
	}

	public override bool IsStandTask(int taskID)
	{
		return base.IsStandTask(taskID)
			|| (taskID == m_idStand);
	}

	public override bool IsInsultTask(int taskID)
	{
		return base.IsInsultTask(taskID)
			|| (taskID == m_idInsult);
	}

	public override bool IsWarmingUpTask(int taskID)
	{
		return base.IsWarmingUpTask(taskID)
			|| (taskID == m_idWarmUp);
	}

	public override bool IsDeceptiveStrikeTask(int taskID)
	{
		return base.IsDeceptiveStrikeTask(taskID)
			|| (taskID == m_idDeceptiveStrike);
	}

	public override bool IsLightningTask(int taskID)
	{
		return base.IsLightningTask(taskID)
			|| (taskID == m_idLightning);
	}

	//--------------------------------------------------------------------------------
	public override void OnActivate()
	{
		base.OnActivate();
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
	}

	//--------------------------------------------------------------------------------
	private bool ProcessAttack()
	{
		// Outside any attack, the combo goes back to its start; the flag tells the controller
		// whether a hit task is current or next.
		if (!IsAttackTask(m_curID) && !IsAttackTask(m_nextID))
			m_comboController.Reset(IsHitTask(m_curID) || IsHitTask(m_nextID));							// To the start

		// Press new action
		if (m_comboController.GetNextAction() == null)
		{
			// Input is read only while nothing is queued, so at most one press is buffered ahead
			// of the running attack.
			CharacterStateControllerSpiculus.Action newAction = GetPressedAttack();
			if (newAction != CharacterStateControllerSpiculus.Action.Number)
				m_comboController.Process((int) newAction);
		}

		// Check penalty and skip processing
		if (m_comboController.IsPenalty())
			return false;

		// if current task is attack and next action is setted, then interrupt the task and start new
		if (IsAttackTask(m_curID))
		{
			// if current is mark reached, and we can go to the next
			if (m_curTask.GetCurrentTime() < m_ls.m_mrkCanBreakCombo)
				return false;

			// if no queued attack, reset combo
			if (m_comboController.GetNextAction() == null)
			{
				// No press arrived before the current attack reached its break mark, so the combo
				// ends and the running attack plays out.
				m_comboController.Reset(true);
				return false;
			}
		}

		// Here mode can change to Attack, but task will be played in the next frame
		{
			// Execute pressed action when possibilied
			if (m_comboController.GetNextAction() == null)
				return false;

			// Eat task
			CharacterComboController.Cursor currentAttack = m_comboController.GoToNextAction(false);

			// Enqueue new task
			int randomNumber = Random.Range(0, currentAttack.m_input.m_tasks.Count);
			// One of the tasks listed for this input is picked at random; its start point selects
			// where in the task playback begins.
			int startPoint = currentAttack.m_input.m_tasks[randomNumber].m_startPoint;
			int taskID = currentAttack.m_input.m_tasks[randomNumber].m_id;

			// With startPoint 0 and at least one start point defined, playback begins at the first
			// start point's time; a positive index is used only if it is in range, so startPoint 3
			// with 2 start points leaves the time untouched; startPoint 0 with no start points
			// rewinds to 0.
			if ((0 == startPoint && 0 != CharacterTaskHelper.GetStartPoints(m_tasks[taskID]).Count)
				|| 0 < startPoint)
			{
				if (startPoint < CharacterTaskHelper.GetStartPoints(m_tasks[taskID]).Count)
					m_tasks[taskID].SetCurrentTime(CharacterTaskHelper.GetStartPoints(m_tasks[taskID])[startPoint]);
			}
			else
				m_tasks[taskID].SetCurrentTime(0.0f);

			if (GetCharacter().GetWeaponLeft())
				GetCharacter().GetWeaponLeft().OnStartAttack(m_tasks[taskID], currentAttack.m_action.m_power);

			if (GetCharacter().GetWeaponRight())
				GetCharacter().GetWeaponRight().OnStartAttack(m_tasks[taskID], currentAttack.m_action.m_power);

			if (GetCharacter().GetHandfight())
			{
				// While the character is in the lightning state, hand-fight power is scaled, e.g.
				// power 10 with an amplifier of 1.5 gives 15; the weapons get the unscaled power.
				float amplifier = (GetCharacter().IsLightning()) ? m_lightningAmplifier : 1.0f;
				GetCharacter().GetHandfight().OnStartAttack(m_tasks[taskID], currentAttack.m_action.m_power * amplifier);
			}

			m_tasks[taskID].SetCanBreak(false);
			QueueTask(taskID, true);

			return true;
		}
	}

	protected bool ProcessDeceptiveStrike()
	{
		if (0.0f != m_input.StateDeceptiveStrike())
		{
			m_tasks[m_idDeceptiveStrike].SetCanBreak(false);
			QueueTask(m_idDeceptiveStrike, true);
			return true;
		}
		else
			return false;
	}

	protected bool ProcessLighting()
	{
		if (0.0f != m_input.StateLightning())
		{
			m_tasks[m_idLightning].SetCanBreak(false);
			// Unlike the other queued actions, lightning is set to Realtime priority and queued
			// without the second argument.
			m_tasks[m_idLightning].SetPriority(CharacterTask.Priority.Realtime);
			QueueTask(m_idLightning);
			return true;
		}
		else
			return false;
	}

	protected override bool ProcessHitImmune()
	{
		bool immune = false;
		// Immunity holds only for a hit task and only strictly between its no-hit start and end
		// markers.
		if (IsHitTask(m_curID))
		{
			float time = m_curTask.GetCurrentTime();
			if (time < m_ls.m_mrkNohitEnd && m_ls.m_mrkNohitStart < time)
				immune = true;
		}

		// SetHitImmune is called only on a change; the return reads the character's own flag.
		if (m_ls.m_hitImmune != immune)
		{
			m_ls.m_hitImmune = immune;
			GetCharacter().SetHitImmune(m_ls.m_hitImmune);
		}

		return GetCharacter().IsHitImmune();
	}

	private bool ProcessMoveTask()
	{
		// No input, or only backward input, queues nothing and lets the chain continue to
		// lightning and the later handlers.
		if (0f == m_input.StateMoveX()
			&& 0f >= m_input.StateMoveY())
			return false;

		// Forward input takes precedence over strafing. Backward input with no sideways part
		// queues no move.
		if (0f < m_input.StateMoveY())
		{
			QueueTask(m_idWalkFront);
		}
		else if (0f < m_input.StateMoveX())
		{
			QueueTask(m_idWalkRight);
		}
		else if (m_input.StateMoveX() < 0f)
		{
			QueueTask(m_idWalkLeft);
		}
		else
		{
			Assert.Throw("logic error!", null);
			return false;
		}

		return true;
	}

	private bool ProcessInsultTask()
	{
		if (0.0f != m_input.StateInsult())
		{
			m_tasks[m_idInsult].SetCanBreak(false);
			QueueTask(m_idInsult, true);
			return true;
		}
		else
			return false;
	}

	private bool ProcessWarmingUp()
	{
		if (0.0f != m_input.StateWarmUp())
		{
			m_tasks[m_idWarmUp].SetCanBreak(false);
			QueueTask(m_idWarmUp, true);
			return true;
		}
		else
			return false;
	}

	private bool ProcessStandTask()
	{
		QueueTask(m_idStand);

		// m_directionUpdated is this frame's turn value from RotateToTargetDir; above 0.5 or below
		// -0.5 while already standing, a step animation toward that side is blended in, otherwise
		// both step animations are faded out.
		if (IsStandTask(m_curID) && 0.5f < m_directionUpdated)	// right (from upper view)
			m_tasks[m_idTrompRight].StartBlending(0.7f, 0.3f);
		else if (IsStandTask(m_curID) && m_directionUpdated < -0.5f)	// left
			m_tasks[m_idTrompLeft].StartBlending(0.7f, 0.3f);
		else
		{
			m_tasks[m_idTrompLeft].StopBlending(0.2f);
			m_tasks[m_idTrompRight].StopBlending(0.2f);
		}

		return true;
	}

	private void ProcessSandEffect()
	{
		if (m_curID == m_ls.m_idSandAttack)
		{
			float time = m_curTask.GetCurrentTime();
			// A missing marker reads as -1, so a sand task without mrk_trail_end has every time
			// above -1 and never shows the trail.
			float effectOn = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_trail_start", -1f);
			float effectOff = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_trail_end", -1f);

			if (time > effectOff)
			{
				if (m_sandEffectPlayed)
				{
					m_effectSand.SetActive(false);
					m_sandEffectPlayed = false;
				}
			}
			else if (time > effectOn)
			{
				if (m_effectSand == null)
				{
					// Spawned at the right leg's position and rotation and started immediately.
					m_effectSand = Object.Instantiate(ResourcesProvider.LoadSync("Prefabs/Effects/" + m_effectSandName)) as GameObject;
					if (m_effectSand != null)
					{
						m_effectSand.transform.rotation = m_rightLeg.rotation;
						m_effectSand.transform.position = m_rightLeg.position;
					}
					m_sandParticleSystem = m_effectSand.GetComponent<ParticleSystem>();
					m_sandParticleSystem.Play(true);
					m_sandEffectPlayed = true;
				}
				else if (!m_sandEffectPlayed)
				{
					// Reused instance: moved back to the leg, its old particles cleared and
					// restarted, then shown.
					m_effectSand.transform.rotation = m_rightLeg.rotation;
					m_effectSand.transform.position = m_rightLeg.position;
					m_sandParticleSystem.Clear();
					m_sandParticleSystem.Play(true);
					m_effectSand.SetActive(true);
					m_sandEffectPlayed = true;
				}
			}
		}
		else
		{
			// Leaving the sand attack hides a trail still showing.
			if (m_effectSand != null && m_sandEffectPlayed)
			{
				m_effectSand.SetActive(false);
				m_sandEffectPlayed = false;
			}
		}
	}

	private void ProcessLightningEffect()
	{
		if (m_curID == m_idLightning)
		{
			float time = m_curTask.GetCurrentTime();
			float effectOn = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_effect_on", -1f);
			float effectOff = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_effect_off", -1f);

			// Shown only strictly between the two markers; if mrk_effect_off is missing it reads
			// -1 and the window is empty.
			if (time > effectOn && time < effectOff)
			{
				if (m_effectLightning == null)
				{
					// The time limiter's cap is made infinite so the effect lasts until this
					// method deactivates it.
					int id = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_effectLightningName);
					m_effectLightning = SingletonGameObject<EffectManager>.Instance.PlayEffect(id, m_rightHand);
					if (m_effectLightning)
					{
						EffectTimeLimiter limiter = m_effectLightning.GetComponent<EffectTimeLimiter>();
						if (limiter)
							limiter.m_maxTime = float.PositiveInfinity;
					}

					m_lightningLight.light.enabled = true;
					m_lightningLight.GetComponent<Animation>().Play();

					// start sound
					AudioSource source = m_rightHand.GetComponent<AudioSource>();
					// Volume is 1 or 0 from the current profile's sound setting; the sound plays
					// in both cases.
					source.volume = (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsSoundOn()
						? 1f : 0f);
					source.Play();
				}

				if (m_effectHandGlow == null)
				{
					int id = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_effectHandGlowName);
					m_effectHandGlow = SingletonGameObject<EffectManager>.Instance.PlayEffect(id, m_rightHand);
					if (m_effectHandGlow)
					{
						EffectTimeLimiter limiter = m_effectHandGlow.GetComponent<EffectTimeLimiter>();
						if (limiter)
							limiter.m_maxTime = float.PositiveInfinity;
					}

					// The hand glow outlives the marker window and is removed only once the
					// character's lightning state ends.
					GetCharacter().SetLightningTime(m_effectLightningTime);
				}
			}
			else
			{
				if (m_effectLightning != null)
				{
					// Leaving the marker window stops the lightning effect; clearing the reference
					// lets the next lightning task play it again.
					m_effectLightning.SetActive(false);
					m_effectLightning = null;
				}
			}
		}
		else
		{
			if (m_effectLightning != null)
			{
				m_effectLightning.SetActive(false);
				m_effectLightning = null;
			}
		}

		// Checked every frame whatever task is current, so the glow ends as soon as lightning time
		// runs out.
		if (!GetCharacter().IsLightning() && m_effectHandGlow != null)
		{
			m_effectHandGlow.SetActive(false);
			m_effectHandGlow = null;
		}
	}

	//--------------------------------------------------------------------------------
	public override void Tick()
	{
		// Computed first so ProcessStandTask reads this frame's turn value.
		m_directionUpdated = UpdateDirection();

		ProcessSteps();

		// Short-circuit chain: the first handler that returns true stops the rest, so at most one
		// of them queues a task each frame, with stand as the fallback.
		if (!ProcessHit()
			&& !ProcessAttack()
			&& !ProcessMoveTask()
			&& !ProcessLighting()
			&& !ProcessDeceptiveStrike()
			&& !ProcessInsultTask()
			&& !ProcessWarmingUp())
		{
			ProcessStandTask();
		}

		// Effects and immunity run every frame after the task choice, whichever handler acted.
		ProcessLightningEffect();
		ProcessSandEffect();
		ProcessHitImmune();
	}

	//--------------------------------------------------------------------------------
	private float UpdateDirection()
	{
		// Returns 0, meaning no turn, when there is no opponent, during a hit task, or when an
		// AI's NavMeshAgent controls rotation.
		if (GetCharacter().GetOpponent() == null)
			return 0f;

		if (IsHitTask(m_curID))
			return 0f;

		// Recalc target dir
		if (GetCharacter().IsAI()
			&& GetCharacter().GetLocomotion().GetNavMeshAgent().updateRotation)
			return 0f;

		Vector3 diff = GetCharacter().GetOpponent().GetPosition() - GetCharacter().GetPosition();
		// Flattened so the target direction lies in the horizontal plane.
		diff.y = 0f;
		diff.Normalize();

		GetCharacter().SetTargetDir(diff, false);

		Weapon weapon = GetCharacter().GetWeaponMain();
		// The returned turn value becomes m_directionUpdated and drives the step blending in
		// ProcessStandTask.
		if (IsAttackTask(m_curID) && !weapon.IsAlreadyDeactivated())
			return GetCharacter().RotateToTargetDir(m_rotVelAttack);
		else
			return GetCharacter().RotateToTargetDir(m_rotVelStand);
	}
}
