/*
 * Mode for a dead berserker. Activation restarts the Dead task from time 0, unbreakable and at
 * Realtime priority, and the empty Tick queues nothing more while the mode stays active.
 */
using UnityEngine;

/// <summary>
/// Simple (dummy) controller for dead characters.
/// </summary>
[System.Serializable]
public class CharacterModeControllerBerserkerDead : CharacterModeControllerBerserker
{
    public CharacterModeControllerBerserkerDead()
        : base(Type.Dead)
    {
    }

    public override void Init(CharacterLocomotion locomotion)
    {
        base.Init(locomotion);
        m_idDead = GetTaskID("Dead");
    }

    public override void OnActivate()
    {
        base.OnActivate();

        m_tasks[m_idDead].SetCurrentTime(0.0f);
        m_tasks[m_idDead].SetCanBreak(false);
        m_tasks[m_idDead].SetPriority(CharacterTask.Priority.Realtime);
        QueueTask(m_idDead, true);
    }

    public override void Tick()
    {
    }
}
