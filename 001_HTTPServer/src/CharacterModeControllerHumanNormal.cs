/*
 * Controls a human character's everyday animations: standing, walking, running, turning, entry and
 * long-active poses, winning and the funny walks. Each Tick first sets a target direction from
 * navigation, a move point, a target opponent or the camera-relative stick, and rotates toward it.
 * It then lets the base class advance tasks and handle traps, hits and steps. After that a
 * priority chain picks one task per tick: a take-up task, the triumph dance, an entry pose, a
 * move, the win, and finally a standing loop as the fallback. Init must run before Tick, since
 * every task index is -1 until it is looked up by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterModeControllerHumanNormal : CharacterModeControllerHuman
{
    /// <summary>
    /// Raised by DetectMoveType with the character and the new move task index whenever the chosen
    /// move task changes.
    /// </summary>
    public Action<CharacterHuman, int> EventMoveIdChanged;

    /// <summary>
    /// Rotation rate passed to RotateToTargetDir in normal play.
    /// </summary>
    [SerializeField]
    private float m_playerRot = 2.5f;

    /// <summary>
    /// Rotation rate used instead while the character is in a trap state.
    /// </summary>
    [SerializeField]
    private float m_playerRotInHandsOfFate = 1f;

    #region index LegacyAnimation

    private int m_idStand = -1;

    private int m_idStandWound = -1;

    private int m_idStandBreathing = -1;

    private int m_idRun = -1;

    private int m_idWalk = -1;

    private int m_idWalkBack = -1;

    private int m_idWalkWound = -1;

    private int m_idTurnLeft = -1;

    private int m_idTurnRight = -1;

    private int m_idWin = -1;

    /// <summary>
    /// Task used for ordinary moves. Init sets it to the run task, and only DetectMoveType and
    /// ForceChangeMoveId change it afterwards.
    /// </summary>
    private int m_idMove = -1;

    private int m_idEntrySure = -1;

    private int m_idEntryStandard = -1;

    private int m_idEntryEnergetic = -1;

    private int m_idEntryEnergeticDead = -1;

    private int m_idEntryTimid = -1;

    private int m_idLongActive = -1;

    private int m_idLongActive2 = -1;

    private int m_idLongActive3 = -1;

    private int m_idFunnyWalkWarmUp = -1;

    private int m_idFunnyWalkHelmetFrenzy = -1;

    private int m_idFunnyRunStumble = -1;

    private int m_idDodgeBack = -1;

    #endregion

    /// <summary>
    /// Indices of the four stand-up recoveries after a hit; while one of them plays, the player's
    /// stick does not steer the character.
    /// </summary>
    private List<int> m_standUpTasks = new List<int>(4);

    /// <summary>
    /// Camera rotation at the last tick with stick input; it is only refreshed while the stick is
    /// off centre.
    /// </summary>
    private Quaternion m_lastCamerRotation = default(Quaternion);

    public CharacterModeControllerHumanNormal()
        : base(CharacterModeControllerHuman.Type.Normal)
    {
    }

    public override void Tick()
    {
        // Direction is updated before base.Tick, so rotation is applied even on ticks where no new
        // task is chosen.
        UpdateDirection();

        base.Tick();
        ProcessTraps();
        ProcessHit();
        ProcessSteps();
        // Each step returns true when it handled the tick, which stops the later steps;
        // ProcessStandTask is reached only when every earlier step declines.
        if (ProcessTakeUpTask())
        {
            //Task - когда объект поднимается, или опускается
        }
        //Task - танец перед финальным побоищем
        else if (m_input.State(CharacterStateControllerHuman.Action.Triumph) != 0f)
        {
            ProcessTriumphTask();
        }
        else
        {
            if (ProcessEntryTask()) { }
            else if (ProcessMoveTask()) { }
            else if (ProcessWinTask()) { }
            else ProcessStandTask();
        }
        ProcessBreath();
    }

    public override void Init(CharacterLocomotion locomotion)
    {
        base.Init(locomotion);
        m_idStand = GetTaskID("Neutral Stand");
        m_idStandWound = GetTaskID("Neutral Stand Wound");
        m_idRun = GetTaskID("Neutral Run");
        m_idWalk = GetTaskID("Neutral Walk");
        m_idWalkBack = GetTaskID("Fight Walk Back");
        m_idWalkWound = GetTaskID("Neutral Walk Wound");
        m_idTurnLeft = GetTaskID("Turn Left");
        m_idTurnRight = GetTaskID("Turn Right");
        m_idStandBreathing = GetTaskID("Neutral Stand Breathing");
        m_idWin = GetTaskID("Win");
        // Ordinary moves start as running; DetectMoveType may switch this to walking later.
        m_idMove = m_idRun;
        m_idEntrySure = GetTaskID("Entry Sure");
        m_idEntryStandard = GetTaskID("Entry Standard");
        m_idEntryEnergetic = GetTaskID("Entry Energetic");
        m_idEntryEnergeticDead = GetTaskID("Entry Energetic Dead");
        m_idEntryTimid = GetTaskID("Entry Timid");
        m_idLongActive = GetTaskID("Long Active");
        m_idLongActive2 = GetTaskID("Long Active 2");
        m_idLongActive3 = GetTaskID("Long Active 3");

        m_idFunnyWalkWarmUp = GetTaskID("Funny Walk WarmUp");
        m_idFunnyWalkHelmetFrenzy = GetTaskID("Funny Walk Helmet Frenzy");
        m_idFunnyRunStumble = GetTaskID("Funny Run Stumble");
        
        m_standUpTasks.Add(GetTaskID("HIT Front Hi Standup Left 01"));
        m_standUpTasks.Add(GetTaskID("HIT Front Uppercut Standup Left 01"));
        m_standUpTasks.Add(GetTaskID("HIT Front Hi Standup Right 02"));
        m_standUpTasks.Add(GetTaskID("HIT Front Uppercut Standup Right 02"));

        m_idDodgeBack = GetTaskID("Fight Dodge Back");
    }

    public override void DeInit()
    {
        base.DeInit();
    }

    /// <summary>
    /// Entry and funny tasks count as move tasks here, while the long-active poses are grouped with
    /// the stand tasks in IsStandTask.
    /// </summary>
    public override bool IsMoveTask(int taskID)
    {
        return (taskID == m_idRun ||
            taskID == m_idWalk ||
            taskID == m_idWalkWound ||
            taskID == m_idWalkBack ||
            taskID == m_idEntrySure ||
            taskID == m_idEntryStandard ||
            taskID == m_idEntryEnergetic ||
            taskID == m_idEntryEnergeticDead ||
            taskID == m_idEntryTimid ||
            taskID == m_idFunnyWalkWarmUp ||
            taskID == m_idFunnyWalkHelmetFrenzy ||
            taskID == m_idFunnyRunStumble);
    }

    /// <summary>
    /// Checks the current task against the stand-up list; the overload below checks any given
    /// index.
    /// </summary>
    public bool IsStandUpTask()
    {
        return m_standUpTasks.Contains(m_curID);
    }

    public bool IsStandUpTask(int taskID)
    {
        return m_standUpTasks.Contains(taskID);
    }

    public override bool IsRunTask(int taskID)
    {
        return taskID == m_idRun;
    }

    public override bool IsStandTask(int taskID)
    {
        return taskID == m_idStand ||
            taskID == m_idStandWound ||
            taskID == m_idStandBreathing ||
            taskID == m_idLongActive ||
            taskID == m_idLongActive2 ||
            taskID == m_idLongActive3;
    }

    /// <summary>
    /// Used by ProcessEntryTask so an entry or long-active pose is not restarted while one is
    /// already playing.
    /// </summary>
    public bool IsEntryOrLongActiveTask()
    {
        return m_curID == m_idEntrySure
            || m_curID == m_idEntryStandard
            || m_curID == m_idEntryEnergetic
            || m_curID == m_idEntryEnergeticDead
            || m_curID == m_idEntryTimid
            || m_curID == m_idLongActive
            || m_curID == m_idLongActive2
            || m_curID == m_idLongActive3;
    }

    public override bool IsFunnyTask(int taskID)
    {
        return taskID == m_idFunnyRunStumble
            || taskID == m_idFunnyWalkHelmetFrenzy
            || taskID == m_idFunnyWalkWarmUp;
    }

    public override bool IsWinTask(int taskID)
    {
        return taskID == m_idWin;
    }

    public override void OnActivate()
    {
        base.OnActivate();
        // Fades the super attack start sound when this mode takes over.
        GetCharacter().GetSounds().FadeSound(SoundController.SoundType.superAttackStart);
    }

    /// <summary>
    /// Returns false without reading input while an entry or long-active pose is current, so the
    /// chain goes on to move, win or stand. Otherwise the first non-zero input wins, in the order
    /// energetic, energetic dead, standard, sure, timid, then long active 1 to 3; if several are
    /// set, only the first is queued.
    /// </summary>
    protected bool ProcessEntryTask()
    {
        int idEntry = -1;

        if (IsEntryOrLongActiveTask()) return false;

        if (m_input.StateEntryEnergetic() != 0f)
        {
            idEntry = m_idEntryEnergetic;
        }
        else if (m_input.StateEntryEnergeticDead() != 0f)
        {
            idEntry = m_idEntryEnergeticDead;
        }
        else if (m_input.StateEntryStandard() != 0f)
        {
            idEntry = m_idEntryStandard;
        }
        else if (m_input.StateEntrySure() != 0f)
        {
            idEntry = m_idEntrySure;
        }
        else if (m_input.StateEntryTimid() != 0f)
        {
            idEntry = m_idEntryTimid;
        }
        else if (m_input.StateLongActive() != 0f)
        {
            idEntry = m_idLongActive;
        }
        else if (m_input.StateLongActive2() != 0f)
        {
            idEntry = m_idLongActive2;
        }
        else if (m_input.StateLongActive3() != 0f)
        {
            idEntry = m_idLongActive3;
        }

        if (idEntry != -1)
        {
            QueueTask(idEntry);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks a move task in priority order: the three funny walks, walking back, a full move, a
    /// move to point, and finally a plain walk. Returns false only when none applies, so the tick
    /// falls through to win or stand. Example: MoveY 0.3 alone misses the 0.5 thresholds and ends
    /// in a walk or wounded walk, while MoveX 0.3 with MoveY 0 returns false and the character
    /// stands.
    /// </summary>
    protected bool ProcessMoveTask()
    {
        if (m_input.StateFunnyWalkHelmetFrenzy() != 0f)
        {
            ProcessMoveTask(m_idFunnyWalkHelmetFrenzy);
        }
        else if (m_input.StateFunnyWalkWarmUp() != 0f)
        {
            ProcessMoveTask(m_idFunnyWalkWarmUp);
            // PlaySound is called on every tick this branch is taken, not only when the walk
            // starts.
            SoundController sounds = GetCharacter().GetSounds();
            sounds.PlaySound(SoundController.SoundType.funnyWalkWarmUp);
        }
        else if (m_input.StateFunnyRunStumble() != 0f)
        {
            ProcessMoveTask(m_idFunnyRunStumble);
        }
        else if (m_input.State(CharacterStateControllerHuman.Action.MoveY) < -0.5f &&
            !Helper.IsNearZero(m_input.State(CharacterStateControllerHuman.Action.Block)))
        {
            ProcessMoveTask(m_idWalkBack);
        }
        else if ((Mathf.Abs(m_input.State(CharacterStateControllerHuman.Action.MoveY)) > 0.5f)
             || (Mathf.Abs(m_input.State(CharacterStateControllerHuman.Action.MoveX)) > 0.5f)
             || ((m_input.IsRunToTarget) && (CharacterHelper.Distance(GetCharacter(), m_input.TargetOpp) >= SingletonManual<LockManager>.Instance.LockDistance)))
        {
            DetectMoveType();
            ProcessMoveTask(m_idMove);
        }
        else if (m_input.IsMoveToPoint)
        {
            // A move to point uses the point's own run flag rather than stamina.
            if (m_input.GetMovePoint().IsRun())
                ProcessMoveTask(m_idRun);
            else ProcessMoveTask(m_idWalk);
        }
        else
        {
            if (!Helper.IsNearZero(m_input.State(CharacterStateControllerHuman.Action.MoveY)))
            {
                if (GetCharacter().GetHealth().IsWound())
                {
                    ProcessMoveTask(m_idWalkWound);
                }
                else
                {
                    ProcessMoveTask(m_idWalk);
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Runs only in real-time multiplayer mode and not on a client, so on a client m_idMove changes
    /// only through ForceChangeMoveId.
    /// </summary>
    private void DetectMoveType()
    {

        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode()) return;

        if (SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
            return;

        int oldMoveId = m_idMove;

        // With empty stamina the character walks. If some stamina has returned but IsCanRunAgain
        // is still false, a character whose current or next task is the walk keeps walking, so it
        // does not flip back to running as soon as stamina rises above zero; otherwise it runs.
        if (Helper.IsNearZero(GetCharacter().GetStamina().GetCurrentStamina()))
        {
            m_idMove = m_idWalk;
        }
        else
        {
            if (!GetCharacter().GetStamina().IsCanRunAgain && (m_curID == m_idWalk || m_nextID == m_idWalk))
                m_idMove = m_idWalk;
            else
                m_idMove = m_idRun;
        }

        // The event fires only on an actual change, e.g. run to walk when stamina reaches zero,
        // not on every tick.
        if (oldMoveId != m_idMove)
        EventMoveIdChanged.SafeInvoke(GetCharacter(), m_idMove);
    }

    /// <summary>
    /// Turning is considered only when starting from a standing task, current or target.
    /// destinationDir defaults to the current facing, which gives an angle of 0 and no turn, unless
    /// the character is a multiplayer player whose status supplies another direction.
    /// </summary>
    protected override void ProcessMoveTask(int idMove)
    {
        if (IsStandTask(m_curID) || IsStandTask(m_toID))
        {
            Vector3 destinationDir = GetCharacter().GetDirection();
            ///Turn
            if (GetCharacter().IsMPPlayer())
            {
                switch (m_input.GetStatus())
                {
                    case CharacterStateController.Status.MoveToPoint:
                        // Directions are flattened onto the ground plane before the angle is
                        // measured.
                        destinationDir = (m_input.GetMovePoint().GetPosition() - GetCharacter().GetPosition());
                        destinationDir.y = 0f;
                        break;
                    case CharacterStateController.Status.Normal:
                        if (m_input.IsRunToTarget)
                            destinationDir = m_input.TargetOpp.GetPosition() - GetCharacter().GetPosition();
                        else if (GetCharacter().IsPlayer() && !SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
                            {
                                // A player outside real-time multiplayer turns toward the camera's
                                // forward direction.
                                destinationDir = SingletonManual<CameraManager>.Instance.GetMainCamera().transform.forward;
                            }
                        destinationDir.y = 0f;
                        break;
                    case CharacterStateController.Status.Idle:
                        break;
                    default:
                        Assert.Throw("unknown character status " + m_input.GetStatus());
                        break;
                }
            }
            // Angles above 90 queue the right turn and angles below -90 the left turn; the turn is
            // made unbreakable and the move task is not queued on this tick. Anything within ±90
            // goes straight to the base move.
            float angle = Helper.Angle360(GetCharacter().GetDirection(), destinationDir);

            if (angle > 90.0f)
            {
                m_tasks[m_idTurnRight].SetCanBreak(false);
                QueueTask(m_idTurnRight);
                return;
            }
            else if (angle < -90.0f)
            {
                m_tasks[m_idTurnLeft].SetCanBreak(false);
                QueueTask(m_idTurnLeft);
                return;
            }
        }
        //Run
        base.ProcessMoveTask(idMove);
    }

    /// <summary>
    /// Re-allows breaking of a turn task that ProcessMoveTask locked, so the stand can replace it.
    /// Breathing takes precedence over the wounded stand, and the neutral stand is the fallback.
    /// </summary>
    protected void ProcessStandTask()
    {
        if (IsTurnTask(m_curID))
        {
            m_tasks[m_curID].SetCanBreak(true);
        }
        if (GetCharacter().GetStamina().IsBreathing() ||
            GetCharacter().StateIsBreathing())
        {
            ProcessStandTask(m_idStandBreathing);
        }
        else if (GetCharacter().GetHealth().IsWound())
        {
            ProcessStandTask(m_idStandWound);
        }
        else
        {
            ProcessStandTask(m_idStand);
        }
    }

    /// <summary>
    /// Returns true while the win animation is still playing, so the chain stops there; once it has
    /// finished it returns false and the stand task takes over, even if the win input is still set.
    /// </summary>
    protected bool ProcessWinTask()
    {
        if (m_input.StateWin() == 0f)
        {
            return false;
        }
        if (m_curID == m_idWin)
        {
            return !m_curTask.IsFinished();
        }
        QueueTask(m_idWin);
        return true;
    }

    /// <summary>
    /// Sets the target direction for this tick, then rotates toward it at the normal or trap rate.
    /// A stunned character is left untouched, and an AI whose NavMeshAgent handles rotation skips
    /// the rotation step.
    /// </summary>
    private void UpdateDirection()
    {
        if (GetCharacter().StateIsStunning())
        {
            return;
        }

        if (GetCharacter().IsAI())
        {
            // The agent's simulated position is pinned to the character's position each tick so
            // the agent stays in step with where the character actually is.
            GetCharacter().GetLocomotion().GetNavMeshAgent().nextPosition = GetCharacter().GetPosition();
            if (GetCharacter().GetLocomotion().GetNavMeshAgent().updateRotation)
            {
                return; // Character should rotate by NavMesh
            }
        }
        else if (GetCharacter().IsMPPlayer())
        {
            switch (m_input.GetStatus())
            {
                case CharacterStateController.Status.MoveToPoint:
                    Vector3 d = m_input.GetMovePoint().GetPosition() - GetCharacter().GetPosition();
                    d.y = 0f;
                    d.Normalize();
                    GetCharacter().SetTargetDir(d, true);
                    break;
                case CharacterStateController.Status.Idle:
                    break;
                case CharacterStateController.Status.Normal:
                    if (m_input.IsRunToTarget)
                    {
                        Vector3 d2 = m_input.TargetOpp.GetPosition() - GetCharacter().GetPosition();
                        d2.y = 0f;
                        d2.Normalize();
                        GetCharacter().SetTargetDir(d2, true);
                    }
                    else if (GetCharacter().IsPlayer() && !IsStandUpTask())
                    {
                        // The stick vector is turned into world space by the camera rotation.
                        // Holding block or dodging back flips it, so the character faces away from
                        // the stick direction; e.g. stick straight up with the camera facing +Z
                        // gives a target of +Z, or -Z while blocking.
                        if (!Helper.IsNearZero(m_input.StateMoveX()) || !Helper.IsNearZero(m_input.StateMoveY()))
                        {
                            m_lastCamerRotation = SingletonManual<CameraManager>.Instance.GetMainCamera().transform.rotation;
                            Vector3 v = new Vector3(m_input.StateMoveX(), 0f, m_input.StateMoveY());
                            v = (m_lastCamerRotation) * (v);
                            if (!Helper.IsNearZero(m_input.StateBlock()) || m_curID == m_idDodgeBack)
                            {
                                v *= -1f;
                            }
                            v.y = 0f;
                            v.Normalize();
                            GetCharacter().SetTargetDir(v, false);
                        }
                    }
                    break;
                default:
                    Assert.Throw("Unknown role '" + m_input.GetStatus() + "' of player");
                    break;
            }
        }
        else
        {
            // Characters that are neither AI nor multiplayer players are reported as an unknown
            // type.
            Assert.Throw(String.Format("Unknown type of character '{0}'", GetCharacter().GetCharacterType()));
        }

        if (GetCharacter().StateIsTrap())
            GetCharacter().RotateToTargetDir(m_playerRotInHandsOfFate);
        else
            GetCharacter().RotateToTargetDir(m_playerRot);
    }

    // Нужно для принудительной смены текущей анимации бега в мультиплеере.  
    public void ForceChangeMoveId(int newMoveId) {
        m_idMove = newMoveId;
    }
}
