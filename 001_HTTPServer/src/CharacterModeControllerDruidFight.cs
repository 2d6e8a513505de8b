/*
 * Drives a druid's fight mode each frame. Tick first turns the druid toward its opponent. It then
 * passes the frame down a fixed chain of handlers: hit, cast speed, cast health, attack and move.
 * The first handler to return true queues its task, and stand is the fallback. Attacks go through
 * the shared combo controller, which picks the next combo point; a random task from that point is
 * queued with its start time and weapon power. Casts heal over time or grant a timed speed
 * multiplier, and ProcessEffects shows the skull and cast effects inside windows set by animation
 * markers. Init must run before Tick, since it caches the task IDs, the combo controller and the
 * skull and arm transforms that the other methods use.
 */
using System.Linq;
using UnityEngine;

// Стояние и удары этого друида
[System.Serializable]
public class CharacterModeControllerDruidFight: CharacterModeControllerDruid
{
    // ---------------------------
    // Constructor
    //
    public CharacterModeControllerDruidFight() :
        base(Type.Fight)
    {
    }

    // ---------------------------
    // Methods
    //
    // PRIVATE

    // Gets pressed attack
    private CharacterStateControllerDruid.Action GetPressedAttack()
    {
		// Actions are checked in a fixed priority order: if Attack1 and AttackCombo2 are both
		// non-zero, Attack1 is returned and the other is ignored this frame.
		if (m_input.State(CharacterStateControllerDruid.Action.Attack1) != 0.0f)
			return CharacterStateControllerDruid.Action.Attack1;
        if (m_input.State(CharacterStateControllerDruid.Action.Attack2) != 0.0f)
            return CharacterStateControllerDruid.Action.Attack2;
        if (m_input.State(CharacterStateControllerDruid.Action.Attack3) != 0.0f)
            return CharacterStateControllerDruid.Action.Attack3;
        if (m_input.State(CharacterStateControllerDruid.Action.AttackCombo1) != 0.0f)
            return CharacterStateControllerDruid.Action.AttackCombo1;
        if (m_input.State(CharacterStateControllerDruid.Action.AttackCombo2) != 0.0f)
            return CharacterStateControllerDruid.Action.AttackCombo2;
        if (m_input.State(CharacterStateControllerDruid.Action.AttackCombo3) != 0.0f)
            return CharacterStateControllerDruid.Action.AttackCombo3;

        // Number means no attack button is pressed; ProcessAttack checks for it before feeding the
        // combo controller.
        return CharacterStateControllerDruid.Action.Number;
    }
    
    // Inits
    public override void Init(CharacterLocomotion locomotion)
    {
        // Base
        base.Init(locomotion);
		
		// Get task IDs
        m_idStand = GetTaskID("Stand");
        // The task ID fields start at -1 and are replaced here from the locomotion's task names,
        // so the Is*Task checks below depend on Init having run.
        m_idStandBreathing = GetTaskID("Stand Breathing");

        m_idWalkFront = GetTaskID("Walk Front");
        m_idWalkRight = GetTaskID("Walk Right");
        m_idWalkBack = GetTaskID("Walk Back");
        m_idWalkLeft = GetTaskID("Walk Left");

        m_idCastHealth = GetTaskID("Cast Health");
        m_idCastSpeed = GetTaskID("Cast Speed");

        m_idTrompLeft = GetTaskID("Tromp Left");
        m_idTrompRight = GetTaskID("Tromp Right");

		// Set dependent controllers
        m_comboController = GetCharacter().GetComboController();

        // Get skull
        m_skull = Utils.FindChildRecursive(GetCharacter().GetTransform(), "Skull");
        // The skull starts hidden; ProcessEffects shows it only inside the marker window of a cast
        // task.
        m_skull.gameObject.SetActive(false);

        // Get tag hand
        m_tagArm = Utils.FindChildRecursive(GetCharacter().GetTransform(), "tag_arm");

        // Create effects
        SingletonGameObject<EffectManager>.Instance.CreateEffectGroup(m_effectCastSpeed, 1, false);
        // Effect groups are created once here with a count for each effect; ProcessEffects later
        // finds them by the same name strings.
        SingletonGameObject<EffectManager>.Instance.CreateEffectGroup(m_effectCastHealth, 5, false);

        SingletonGameObject<EffectManager>.Instance.CreateEffectGroup(m_effectCastSpeedSkull, 1, false);
        SingletonGameObject<EffectManager>.Instance.CreateEffectGroup(m_effectCastHealthSkull, 1, false);
    }
    
    // Returns true if given task is attack
    public override bool IsAttackTask(int taskID)
    {
        // Attack tasks include those listed by the combo controller, so this needs
        // m_comboController, which Init sets.
        return base.IsAttackTask(taskID) || m_comboController.GetAttackTasks().Contains(taskID);
    }
    
    // Returns true if given task is move
    public override bool IsMoveTask(int taskID)
    {
        // Each of the four walk directions counts as a move task, on top of the base class list.
        return base.IsMoveTask(taskID) || taskID == m_idWalkFront || taskID == m_idWalkRight || taskID == m_idWalkBack || taskID == m_idWalkLeft;
    }

    // Returns true if given task is stand
    public override bool IsStandTask(int taskID)
    {
        // Stand Breathing also counts as standing, so tromp blending in ProcessStandTask runs
        // while breathing too.
        return base.IsStandTask(taskID) || taskID == m_idStand || taskID == m_idStandBreathing;
    }
    
    // Is cast health task
    public bool IsCastHealthTask(int task)
    {
        return task == m_idCastHealth;
    }
    
    // Is cast speed task
    public bool IsCastSpeedTask(int task)
    {
        return task == m_idCastSpeed;
    }
    
    // Returns true if current task is cast speed
    public bool IsCastSpeedTask()
    {
        return IsCastSpeedTask(m_curID);
    }
    
    // Returns true if current task is cast healt
    public bool IsCastHealthTask()
    {
        return IsCastHealthTask(m_curID);
    }
    
    // Is increase speed casted
    public bool IsIncreasedSpeed()
    {
        // The speed boost is active while its countdown is above zero; ProcessCastSpeed counts it
        // down and resets locomotion speed when it runs out.
        return m_incSpeedCurTime > 0.0f;
    }
    
    // Activates
    public override void OnActivate()
    {
        base.OnActivate();
    }
    
    // Deactivates
    public override void OnDeactivate()
    {
        // Base
        base.OnDeactivate();
        
        // Reset speed
        m_incSpeedCurTime = 0.0f;
        // Deactivating the mode cancels a running speed boost at once, restoring speed 1.0 instead
        // of waiting for the countdown.
        GetCharacter().GetLocomotion().SetSpeed(1.0f);

        // Disable skull
        if (Helper.activeInHierarchy(m_skull.gameObject))
            m_skull.gameObject.SetActive(false);

        // Remove effects
        if (m_effectCastHand)
        {
            // Effects are turned off and their references dropped, so ProcessEffects creates fresh
            // ones on the next cast.
            m_effectCastHand.SetActive(false);
            m_effectCastHand = null;
        }
        if (m_effectCastSkull)
        {
            m_effectCastSkull.SetActive(false);
            m_effectCastSkull = null;
        }
    }
    
    // Processes attack
    private bool ProcessAttack()
    {
		// reset chain if not attacking
        if (!IsAttackTask(m_curID) && !IsAttackTask(m_nextID))
		{
            // Outside the attack chain, the combo is reset with a flag for whether a hit task is
            // current or queued. The attack count also restarts, so the breathing trigger counts
            // only consecutive attacks.
            m_comboController.Reset(IsHitTask(m_curID) || IsHitTask(m_nextID));
            m_attackCount = 0.0f;
		}
		
		// start penalty if chain is empty
        if (m_comboController.GetNextAction() == null)
		{
            // With no pending combo point, a pressed attack is handed to the combo controller,
            // which may start a chain or a penalty.
            CharacterStateControllerDruid.Action action = GetPressedAttack();
			if (action != CharacterStateControllerDruid.Action.Number)
                m_comboController.Process((int)action);
		}
		
        // in penalty no attacks
        if (m_comboController.IsPenalty())
            return false;
		
		// try to break chain
		if (IsAttackTask(m_curID))
		{
			// too early to break
			if (m_curTask.GetCurrentTime() < m_ls.m_mrkCanBreakCombo)
				return false;

			// reset combo
            if (m_comboController.GetNextAction() == null)
			{
                // When an attack is past its can-break marker and the combo has no next point, the
                // chain is reset and nothing new is queued.
                m_comboController.Reset(true);
                return false;
			}
		}
		
		// empty chain gives no action
        if (m_comboController.GetNextAction() == null)
            return false;
		
		// go to next chain point
        CharacterComboController.Cursor cursor = m_comboController.GoToNextAction(false);
        // m_attackCount counts attacks in the current chain. With the default of 4, the fourth
        // attack and each one after it restart the breathing timer that ProcessStandTask reads.
        m_attackCount++;
        if (m_attackCount >= m_attackCountToStandBreathing)
            m_standBreathingStartTime = Time.time;

        // choose task
        int taskCount = cursor.m_input.m_tasks.Count;
        // Random.Range with int bounds excludes the upper bound, so with 3 tasks the index is 0, 1
        // or 2.
        int taskNumber = UnityEngine.Random.Range(0, taskCount);

        int startPointNumber = cursor.m_input.m_tasks[taskNumber].m_startPoint;
        // From here on, taskNumber holds the chosen task's ID, not its list index.
        taskNumber = cursor.m_input.m_tasks[taskNumber].m_id;
		
		// set start position
        if (startPointNumber == 0 && CharacterTaskHelper.GetStartPoints(m_tasks[taskNumber]).Count > 0 ||
            startPointNumber > 0)
        {
            // A start point is used if it is positive, or if it is zero and the task has start
            // points. For example, m_startPoint 1 with three start points starts at the second
            // one, while an index at or past the count leaves the task's time unchanged. Zero with
            // no start points, or a negative value, starts at time 0.
            if (startPointNumber < CharacterTaskHelper.GetStartPoints(m_tasks[taskNumber]).Count)
                m_tasks[taskNumber].SetCurrentTime(CharacterTaskHelper.GetStartPoints(m_tasks[taskNumber])[startPointNumber]);
        }
		else
            m_tasks[taskNumber].SetCurrentTime(0.0f);

        // set attack power
        if (GetCharacter().GetWeaponLeft())
            GetCharacter().GetWeaponLeft().OnStartAttack(m_tasks[taskNumber], cursor.m_action.m_power);
        // Each weapon that is present receives the attack task and the combo point's power.
        if (GetCharacter().GetWeaponRight())
            GetCharacter().GetWeaponRight().OnStartAttack(m_tasks[taskNumber], cursor.m_action.m_power);

        // can't interrupt start attacks
        m_tasks[taskNumber].SetCanBreak(false);
		
		// schedule attack task
        QueueTask(taskNumber, true);

        // Returning true stops Tick from trying move or stand this frame.
        return true;
    }
    
    // Processes cast health
    private bool ProcessCastHealth()
    {
        // not in queue, but task is current
        if (m_curID == m_idCastHealth &&
            !SingletonManual<PauseManager>.Instance.IsPause())
        {
            // Healing scales with frame time: at the default 50 per second and a 0.02 s frame, 1
            // health point is added. Nothing is added while paused.
            GetCharacter().GetHealth().IncreaseHealth(m_healtRegenerationPerSecond * Time.deltaTime, false);
            // ProcessStandTask is also called, so the stand task and tromp blending keep being
            // queued while the heal plays.
            ProcessStandTask();
            return true;
        }

        // in queue
        if (m_input.StateCastHealth() > 0.0f)
        {
            // A cast press queues the heal task, and returning true keeps attacks and moves from
            // also queuing this frame.
            QueueTask(m_idCastHealth, true);
            return true;
        }

        return false;
    }
    
    // Increases speed
    public void IncreaseSpeed()
    {
        // start increasing
        m_incSpeedCurTime = m_increaseSpeedTime;
        // The boost lasts m_increaseSpeedTime seconds (10 by default) at m_increaseSpeedMult speed
        // (2 by default); calling this again restarts the full duration.
        GetCharacter().GetLocomotion().SetSpeed(m_increaseSpeedMult);
    }
    
    // Processes cast speed
    private bool ProcessCastSpeed()
    {
        // maybe healing
        if (m_curID == m_idCastHealth)
            return false;

        // start this task
        if (m_input.StateCastSpeed() > 0.0f)
        {
            // A cast speed press is handled before the checks below, even while a boost is
            // running, and the boost restarts once the new cast finishes.
            QueueTask(m_idCastSpeed, true);
            return true;
        }

        // try to increase
        if (m_curID == m_idCastSpeed)
        {
            if (m_tasks[m_idCastSpeed].IsFinished())
            {
                // The boost starts only once the cast animation has finished; returning false lets
                // the rest of Tick queue the next task.
                IncreaseSpeed();
                return false;
            }
            // While the cast is still playing, true keeps the other handlers from replacing it.
            return true;
        }

        // processes time
        if (m_incSpeedCurTime > 0.0f)
        {
            // The countdown runs only on ticks that reach this point, so it pauses during a heal
            // cast, a speed cast or a cast speed press. At a 0.02 s deltaTime, the default 10 s
            // lasts 500 such ticks.
            m_incSpeedCurTime -= Time.deltaTime;

            // Once the countdown reaches zero or below, locomotion speed goes back to 1.0.
            if (m_incSpeedCurTime <= 0.0f)
                GetCharacter().GetLocomotion().SetSpeed(1.0f);
        }

        return false;
    }
    /// <summary>
    /// Immunity holds only during a hit task whose current time lies strictly between the no-hit
    /// start and end markers.
    /// </summary>
    protected override bool ProcessHitImmune()
    {
        bool hitImmune = false;

        if (IsHitTask(m_curID))
        {
            float ct = m_curTask.GetCurrentTime();
            if (ct < m_ls.m_mrkNohitEnd && m_ls.m_mrkNohitStart < ct)
                hitImmune = true;
        }

        // m_ls.m_hitImmune remembers the last value sent, so SetHitImmune is called only when the
        // value changes.
        if (m_ls.m_hitImmune != hitImmune)
        {
            m_ls.m_hitImmune = hitImmune;
            GetCharacter().SetHitImmune(m_ls.m_hitImmune);
        }

        // The result is read back from the character rather than taken from the local flag.
        return GetCharacter().IsHitImmune();
    }
    
    // Processes move task
    private bool ProcessMoveTask()
    {
        // Check normal state
        if (0.0f == m_input.StateMoveX() && 0.0f == m_input.StateMoveY())
            return false;

        // Move task
        if (m_input.StateMoveY() > 0.0f)
            QueueTask(m_idWalkFront);
        else
        if (m_input.StateMoveY() < 0.0f)
            QueueTask(m_idWalkBack);
        else
        if (m_input.StateMoveX() > 0.0f)
            QueueTask(m_idWalkRight);
        else
        if (m_input.StateMoveX() < 0.0f)
            QueueTask(m_idWalkLeft);
        else
        {
            Assert.Throw("logic error!", null);
            return false;
        }

        // Forward and back take priority over sideways: MoveY 1 with MoveX -1 queues Walk Front,
        // and MoveX picks right or left only when MoveY is 0.
        return true;
    }
    
    // Processes stand task
    private bool ProcessStandTask()
    {
		// stand
        if (GetCharacter().GetHealth().IsWound() || Time.time - m_standBreathingStartTime < m_timeInStandBreathing)
            QueueTask(m_idStandBreathing);
        else
            QueueTask(m_idStand);
		
		// tromp
        if (IsStandTask(m_curID) && m_directionUpdated > 0.5f)
            m_tasks[m_idTrompRight].StartBlending(0.7f, 0.3f);
        else
        if (IsStandTask(m_curID) && m_directionUpdated < -0.5f)
            m_tasks[m_idTrompLeft].StartBlending(0.7f, 0.3f);
        else
        {
            // A right tromp blends in when the druid is standing and m_directionUpdated is above
            // 0.5, and a left one when it is below -0.5. In every other case both tromp blends
            // fade out.
            m_tasks[m_idTrompLeft].StopBlending(0.2f);
            m_tasks[m_idTrompRight].StopBlending(0.2f);
        }
		
        // A stand task is always queued, so this always returns true. Stand Breathing is chosen
        // while wounded, or for m_timeInStandBreathing seconds after the breathing timer was set;
        // the -100 start value keeps it off at game start.
        return true;
    }
    
    // Updates
    public override void Tick()
    {
        // Rotate
        m_directionUpdated = UpdateDirection();

        // Set the blending and speed according to the stand turn amount
        ProcessSteps();

        // Process task
        if (!ProcessHit() &&
            !ProcessCastSpeed() &&
            !ProcessCastHealth() &&
            !ProcessAttack() &&
            !ProcessMoveTask())
            ProcessStandTask();
		
        // Effects and hit immunity are updated every tick, whichever handler took the frame.
        ProcessEffects();
        ProcessHitImmune();
    }
    
    // Processes effects
    private void ProcessEffects()
    {
        // effects for skull
        if (IsCastHealthTask(m_curID) || IsCastSpeedTask(m_curID))
        {
            // time
            float time = m_curTask.GetCurrentTime();
            // A missing marker yields -1. With no on-marker every time is past it, but with no
            // off-marker time < -1 never holds, so the skull never shows.
            float timeOn = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_skull_on", -1.0f);
            float timeOff = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_skull_off", -1.0f);
            // Both ends of the window are open, so the skull is hidden exactly at the marker
            // frames.
            bool show = time > timeOn && time < timeOff;

            // remove skull
            if (m_effectCastSkull != null && Helper.activeInHierarchy(m_skull.gameObject) && !show)
            {
                // Leaving the window drops the skull effect while the skull is still active.
                m_effectCastSkull.SetActive(false);
                m_effectCastSkull= null;
            }

            // create skull
            if (m_effectCastSkull == null && Helper.activeInHierarchy(m_skull.gameObject) && show)
            {
                // The skull effect is created only if the skull is already active, and the skull
                // is shown only at the end of this block, so on the first tick of the window the
                // effect appears one tick after the skull.
                string effectSkull = IsCastHealthTask(m_curID) ? m_effectCastHealthSkull : m_effectCastSpeedSkull;
                int effectSkullId = SingletonGameObject<EffectManager>.Instance.GetEffectId(effectSkull);

                // A negative ID means GetEffectId found no effect with that name, and nothing is
                // played.
                if (effectSkullId >= 0)
                {
                    m_effectCastSkull = SingletonGameObject<EffectManager>.Instance.PlayEffect(effectSkullId, m_skull);
                    if (m_effectCastSkull)
                    {
                        // An infinite max time keeps the effect alive until this class deactivates
                        // it.
                        EffectTimeLimiter limit = m_effectCastSkull.GetComponent<EffectTimeLimiter>();
                        if (limit)
                            limit.m_maxTime = float.PositiveInfinity;
                    }
                }
            }

            // show/hide skull
            m_skull.gameObject.SetActive(show);
        }
        else
        // hide skull
        if (Helper.activeInHierarchy(m_skull.gameObject))
        {
            // Outside cast tasks the skull is hidden.
            m_skull.gameObject.SetActive(false);
        }

        // effects for heal or speed
        if (IsCastHealthTask(m_curID) || IsCastSpeedTask(m_curID))
        {
            // time
            float time = m_curTask.GetCurrentTime();
            // The hand effect has its own marker pair, with the same -1 fallback as the skull
            // markers.
            float timeOn = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_effect_on", -1.0f);
            float timeOff = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_effect_off", -1.0f);

            // start effect
            if (time > timeOn && time < timeOff)
            {
                // effect for hand or skull, don't show both on same point
                if (m_effectCastHand == null && m_effectCastSkull == null)
                {
                    // Nothing is played while a hand or skull effect already exists, so a single
                    // window starts at most one set of effects.
                    string effect = IsCastHealthTask(m_curID) ? m_effectCastHealth : m_effectCastSpeed;
                    int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(effect);

                    m_effectCastHand = SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, m_tagArm);
                    if (m_effectCastHand)
                    {
                        EffectTimeLimiter limit = m_effectCastHand.GetComponent<EffectTimeLimiter>();
                        if (limit)
                            limit.m_maxTime = float.PositiveInfinity;
                    }

                    if (IsCastHealthTask(m_curID))
                    {
                        // For health casts, the same effect is also played on the tag_heal_effect
                        // child of each cutter that is not broken. These are kept in
                        // m_effectsCastSkullOnCutters for later removal.
                        foreach (Cutter cutter in SingletonManual<CutterManager>.Instance.GetCutters())
                        {
                            if (cutter.IsBroken())
                                continue;

                            Transform skullTag = Utils.FindChildRecursive(cutter.transform, "tag_heal_effect");
                            GameObject skullEffect = SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, skullTag);
                            if (skullEffect)
                            {
                                EffectTimeLimiter limit = skullEffect.GetComponent<EffectTimeLimiter>();
                                if (limit)
                                    limit.m_maxTime = float.PositiveInfinity;

                                m_effectsCastSkullOnCutters.Add(skullEffect);
                            }
                        }
                    }

                    // The skull effect is started here as well, so the skull block's create step
                    // then finds m_effectCastSkull set and skips.
                    string effectSkull = IsCastHealthTask(m_curID) ? m_effectCastHealthSkull : m_effectCastSpeedSkull;
                    effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(effectSkull);
					
                    if (effectId >= 0)
                    {
                        m_effectCastSkull = SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, m_skull);
                        if (m_effectCastSkull != null)
                        {
                            EffectTimeLimiter limit = m_effectCastSkull.GetComponent<EffectTimeLimiter>();
                            if (limit)
                                limit.m_maxTime = float.PositiveInfinity;
                        }
                    }
                }
            }
            // stop effect
            else
            {
                // Past the hand window, the hand and cutter effects end, and the skull effect is
                // left to the skull window above.
                if (m_effectCastHand != null)
                {
                    m_effectCastHand.SetActive(false);
                    m_effectCastHand = null;
                }

                if (m_effectsCastSkullOnCutters.Count > 0)
                {
                    foreach (GameObject effect in m_effectsCastSkullOnCutters)
                        effect.SetActive(false);

                    m_effectsCastSkullOnCutters.Clear();
                }
            }
        }
        // stop both effects
        else
        {
            // When not casting at all, every cast effect is stopped and the cutter list is
            // emptied.
            if (m_effectCastHand != null)
            {
                m_effectCastHand.SetActive(false);
                m_effectCastHand = null;
            }

            if (m_effectCastSkull != null)
            {
                m_effectCastSkull.SetActive(false);
                m_effectCastSkull = null;
            }

            if (m_effectsCastSkullOnCutters.Count > 0)
            {
                foreach (GameObject effect in m_effectsCastSkullOnCutters)
                    effect.SetActive(false);

                m_effectsCastSkullOnCutters.Clear();
            }
        }
    }
    
    // Updates
    private float UpdateDirection()
    {
        // There is no rotation when there is no opponent, during a hit task, or for an AI whose
        // NavMeshAgent rotates it. The 0 returned here also stops tromp blending.
        if (GetCharacter().GetOpponent() == null)
            return 0.0f;
        if (IsHitTask(m_curID))
            return 0.0f;
        if (GetCharacter().IsAI() && GetCharacter().GetLocomotion().GetNavMeshAgent().updateRotation)
            return 0.0f;

        // The direction to the opponent is flattened to the ground plane before normalizing, so
        // height differences don't tilt the target.
        Vector3 dir = GetCharacter().GetOpponent().GetPosition() - GetCharacter().GetPosition();
        dir.y = 0.0f;
        dir.Normalize();
        GetCharacter().SetTargetDir(dir, false);
		
        Weapon mainWeapon = GetCharacter().GetWeaponMain();
        // While attacking with the main weapon still active, the druid turns at m_rotVelAttack
        // (0.5 by default) instead of m_rotVelStand (5 by default). The returned value becomes
        // m_directionUpdated.
        if (IsAttackTask(m_curID) && !mainWeapon.IsAlreadyDeactivated())
            return GetCharacter().RotateToTargetDir(m_rotVelAttack);
        return GetCharacter().RotateToTargetDir(m_rotVelStand);
	}

    // ---------------------------
    // Data
    //
    // SERIALIZABLE

    // Td print
    [SerializeField] private float m_healtRegenerationPerSecond = 50.0f;
    [SerializeField] private float m_increaseSpeedMult = 2.0f;     // increase speed mult
    /// <summary>
    /// Length in seconds of the speed boost, counted down in ProcessCastSpeed.
    /// </summary>
    [SerializeField] private float m_increaseSpeedTime = 10.0f; // *10* increase speed time
    
    /// <summary>
    /// ProcessAttack compares m_attackCount against this value.
    /// </summary>
    [SerializeField] private int m_attackCountToStandBreathing = 4; // *4* count of attack at wich druid will breath
    [SerializeField] private float m_timeInStandBreathing = 5.0f;  // *5* time in stand breathing

    // Rotation velocity
    [SerializeField] private float m_rotVelAttack = 0.5f;
    [SerializeField] private float m_rotVelStand = 5.0f;
    
    // effects
    [SerializeField] private string m_effectCastHealth;
    [SerializeField] private string m_effectCastSpeed;
    [SerializeField] private string m_effectCastHealthSkull;
    [SerializeField] private string m_effectCastSpeedSkull;
    
    // PRIVATE
    // Task IDs
    private int m_idStand = -1;
    /// <summary>
    /// All task IDs stay -1 until Init looks them up.
    /// </summary>
    private int m_idStandBreathing = -1;

    private int m_idWalkFront = -1;
    private int m_idWalkRight = -1;
    private int m_idWalkBack = -1;
    private int m_idWalkLeft = -1;

    private int m_idCastHealth = -1;
    private int m_idCastSpeed = -1;

    private int m_idTrompRight = -1;
    private int m_idTrompLeft = -1;
    
    // Depended components
	private CharacterComboController m_comboController = null;
    
	// Tmp
    private float m_incSpeedCurTime = 0.0f;
    private float m_attackCount = 0.0f;
    /// <summary>
    /// Starts far in the past, so at game start Time.time minus this value exceeds
    /// m_timeInStandBreathing.
    /// </summary>
    private float m_standBreathingStartTime = -100.0f;
    /// <summary>
    /// The last rotation result from UpdateDirection; its sign and size pick the tromp blend.
    /// </summary>
    private float m_directionUpdated = 0.0f;

    // Skull
    private Transform m_skull = null;
    private Transform m_tagArm = null;
    private GameObject m_effectCastHand = null;
    /// <summary>
    /// The effect played on the skull; ProcessEffects keeps at most one at a time.
    /// </summary>
    private GameObject m_effectCastSkull = null;
    /// <summary>
    /// Heal effects played on cutters during a health cast; cleared when the hand window or the
    /// cast ends.
    /// </summary>
    private System.Collections.Generic.List<GameObject> m_effectsCastSkullOnCutters = new System.Collections.Generic.List<GameObject>();
}
