/*
 * Moves the character toward a PositionProvider target. UpdateDirection refreshes the direction on
 * a countdown, using m_woundTime instead of m_updateTime while the character is wounded. On every
 * tick the controller is told to walk or run with the m_moveForward sign. The target's force mode
 * overrides the state's own mode; otherwise MODE_Both decides from health and distance. The state
 * never finishes on its own.
 */
using System;
using UnityEngine;

[Serializable]
public class FSMMoveState : FSMState
{
    public enum Mode
    {
        MODE_Walk,
        MODE_Run,
        MODE_Both,
    };

    [SerializeField] private Mode m_mode = Mode.MODE_Both;

    protected PositionProvider m_target = null;

    // Run set up fields
    [SerializeField] private float m_runHealth = 60.0f; // Running health
    [SerializeField] private float m_runDistance = 30.0f; // Min. distance of running
    // Update direction field
    [SerializeField] private float m_updateTime = -1.0f; // A time after how much we request for new dir.
    [SerializeField] private float m_woundTime = -1.0f; // UpdateTime but when wound
    private float m_currentTime = -1.0f; // Current time delta
    // This param hepls us to change the direction of the forward movement
    private float m_moveForward = 1;    // It is the sign on the forward move

    public FSMMoveState()
    {
    }
    public FSMMoveState(string name) : base(name)
    {

    }

    public override bool IsFinished()
    {
        return false;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public void SetTarget(PositionProvider target)
    {
        m_target = target;
    }

    public void SetMoveForward(float mode)
    {
        m_moveForward = mode;
    }

    /// <summary>
    /// Смена направления движения
    /// </summary>
    protected virtual void UpdateDirection()
    {
        Vector3 pos = m_target.GetPosition() - GetCallback().GetChar().GetPosition();
        pos.y = 0;
        pos.Normalize();
        GetCallback().GetChar().SetTargetDir(pos);
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();
        // Attention max time count. 
        m_currentTime = UnityEngine.Random.Range(-1.0f, m_updateTime);
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        if (!m_target.IsValid())
        {
            return;
        }

        Character character = GetCallback().GetChar();
        IController controller = GetCallback().GetController();
        float timeToWait = character.GetHealth().IsWound() ? m_woundTime : m_updateTime;

        m_currentTime -= delta;
        // A non-positive wait time refreshes the direction on every tick. Otherwise the countdown
        // is reloaded after each refresh, so m_updateTime 2 refreshes about every 2 seconds.
        if (timeToWait <= 0.0f || m_currentTime <= 0.0f)
        {
            UpdateDirection();
            m_currentTime = timeToWait;
        }

        if (m_target.IsForceMode())
        {
            if (m_target.IsRun())
            {
                controller.Run(m_moveForward);
            }
            else
            {
                controller.Walk(m_moveForward);
            }
        }
        else if (m_mode == Mode.MODE_Walk)
        {
            controller.Walk(m_moveForward);
        }
        else if (m_mode == Mode.MODE_Run)
        {
            controller.Run(m_moveForward);
        }
        else
        {
            // Runs only when health is at least m_runHealth percent and the target is at least
            // m_runDistance away, compared on squared lengths. With the defaults 60 and 30, 70%
            // health at 40 units runs, while 50% health or 20 units walks.
            bool isRun = true;
            isRun &= character.GetHealth().GetCurrentHealthInPercent() >= m_runHealth;
            Vector3 pos = character.GetPosition() - m_target.GetPosition();
            isRun &= pos.sqrMagnitude >= m_runDistance * m_runDistance;
            if (isRun)
            {
                controller.Run(m_moveForward);
            }
            else
            {
                controller.Walk(m_moveForward);
            }
        }
    }
}
