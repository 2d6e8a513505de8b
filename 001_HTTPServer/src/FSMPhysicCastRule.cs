using System;
using UnityEngine;

/// <summary>
/// FSM Правило сквозь объект
/// </summary>
[Serializable]
public abstract class FSMPhysicCastRule : FSMRule
{
    /// <summary>
    /// The side the cast is fired toward, relative to the character's facing.
    /// </summary>
    public enum Side { Front, Back, Left, Right }
    /// <summary>
    /// Seconds between casts. The cast result is held between casts.
    /// </summary>
    [SerializeField] private float m_time = 1.0f;
    [SerializeField] private float m_distance = 1.5f;
    //--------------------------------------------------------------------------------------------------------------------------
    private float m_currentTime = 0.0f;
    private Side m_side = Side.Front;
    private bool m_finished = false;

    #region Constructors

    /// <summary>
    /// The parameterless constructor is kept for serialization.
    /// </summary>
    public FSMPhysicCastRule() : base() { }
    public FSMPhysicCastRule(string name) : base(name) { }

    #endregion

    public void SetSide(Side side)
    {
        m_side = side;
    }

    /// <summary>
    /// Вызывается изменения состояния правила
    /// </summary>
    /// <param name="active">Если true то правило активно, иначе происходит выход из правила</param>
    /// <param name="state">Это состояние которое содержит правило</param>
    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);
        // Clears the result and the timer when the rule is turned on or off, so the first Tick
        // after activation casts at once instead of reusing an old hit.
        m_finished = false;
        m_currentTime = 0.0f;
    }

    /// <summary>
    /// Tick updates
    /// </summary>
    /// <param name="state">Состояние в котором производятся расчеты</param>
    /// <param name="delta">Переданное время</param>
    public override void Tick(FSMState state, float delta)
    {
        base.Tick(state, delta);

        // Counts down with Time.deltaTime rather than the delta passed in, so it follows the frame
        // clock even if the caller passes a scaled delta.
        m_currentTime -= Time.deltaTime;
        if (m_currentTime <= 0.0f)
        {
            Vector3 pos = state.GetCallback().GetChar().GetPosition();
            Vector3 dir = Vector3.zero;
            switch (m_side)
            {
                case Side.Front: dir = state.GetCallback().GetChar().GetDirection(); break;
                case Side.Back: dir = state.GetCallback().GetChar().GetDirection(); dir *= -1.0f; break;
                // Left is taken as the negated right vector.
                case Side.Left: dir = state.GetCallback().GetChar().GetRight(); dir *= -1.0f; break;
                case Side.Right: dir = state.GetCallback().GetChar().GetRight(); break;
            }

            // A hit within m_distance means the rule triggers. A miss clears the trigger until the
            // next cast.
            if (PhysicCast(pos,dir,m_distance))
            {
                m_finished = true;
            }
            else
            {
                m_finished = false;
            }

            // With m_time 1.0 the cast repeats about once a second, not every frame.
            m_currentTime = m_time;
        }
    }

    /// <summary>
    /// Проверка сквозь объект 
    /// </summary>
    protected override bool CheckTriggered(FSMState state)
    {
        return m_finished;
    }

    #region Virtual methods

    /// <summary>
    /// Для проверки при Tick состояние на проход сквозь объект
    /// </summary>
    protected abstract bool PhysicCast(Vector3 pos, Vector3 dir, float distance);

    #endregion
}
