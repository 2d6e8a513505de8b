/*
 * Periodically decides whether our character has room to strafe. Every m_time seconds, Tick rolls
 * against m_chance. When the roll succeeds, it sphere casts to the right and then to the left over
 * m_rayDistance, and the rule triggers when at least one side is clear. Between checks, and when
 * the roll misses, the last result is kept; SetActive clears it and restarts the countdown.
 */
using System;
using UnityEngine;

[Serializable]
public class FSMStrafeRule : FSMRule
{
    [SerializeField] private float m_time = 1.0f;
    [SerializeField] private float m_chance = 0.3f;
    [SerializeField] private float m_rayDistance = 0.7f;
    //--------------------------------------------------------------------------------------------------------------------------
    private float m_currentTime;
    private bool m_triggered = false;
    private Ray m_ray = new Ray();

    #region Constructors

    public FSMStrafeRule() : base() { }
    public FSMStrafeRule(string name) : base(name) { }

    #endregion

    #region Virtual methods

    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);
        m_currentTime = m_time;
        m_triggered = false;
    }

    public override void Tick(FSMState state, float delta)
    {
        base.Tick(state, delta);

        // Counts down by Time.deltaTime, not by the delta argument.
        m_currentTime -= Time.deltaTime;
        if (m_currentTime > 0.0f)
            return;

        m_currentTime = m_time;

        // A chance of 0 never rolls, so the flag keeps its last value.
        if (m_chance == 0.0f)
            return;

        float rnd = UnityEngine.Random.Range(0.0f, 1.0f);
        // Example: with chance 0.3, a roll of 0.45 skips the check and a roll of 0.2 runs it.
        if (rnd > m_chance)
            return;

        Character character = GetState().GetCallback().GetChar();
        Vector3 pos = character.GetPosition();
        Vector3 dir = character.GetRight();

        if (DoRay(pos, dir))
        {
            dir *= -1.0f;
            if (DoRay(pos, dir))
            {
                // When both sides are blocked, there is no room to strafe.
                m_triggered = false;
            }
            else
            {
                m_triggered = true;
            }
        }
        else
        {
            m_triggered = true;
        }
    }

    #endregion

    private bool DoRay(Vector3 pos, Vector3 dir)
    {
        m_ray.origin = pos;
        m_ray.direction = dir;
        if (Physics.SphereCast(m_ray,GetState().GetCallback().GetChar().GetLocomotion().GetCharacterRadius(), m_rayDistance))
        {
            return true;
        }

        return false;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return m_triggered;
    }
}
