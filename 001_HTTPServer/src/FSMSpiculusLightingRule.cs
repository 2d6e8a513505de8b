/*
 * Rule that fires at random intervals of m_minTime to m_maxTime seconds, measured with Time.time
 * from the last timer restart. The timer restarts when it fires and on every tick while the
 * character is casting lightning, so the interval counts from the end of a cast.
 */
using UnityEngine;

[System.Serializable]
public class FSMSpiculusLightingRule : FSMRule
{
    float m_choosedTime;

    [SerializeField]
    protected float m_minTime = 5f;

    [SerializeField]
    protected float m_maxTime = 10f;

    float m_currentTime = -1f;

    public FSMSpiculusLightingRule() {}
    public FSMSpiculusLightingRule(string name) : base(name) {}

    public override void SetActive (bool active, FSMState state)
    {
        base.SetActive(active, state);

        // m_currentTime starts at -1, so only the first SetActive call starts the timer; later
        // calls leave it running.
        if (m_currentTime < 0f)
        {
            InitTimer();
        }
    }

    public override void Tick(FSMState state, float delta)
    {
        base.Tick(state, delta);

        CharacterSpiculus spiculus = GetState().GetCallback().GetChar() as CharacterSpiculus;
        if (spiculus.IsLightning())
        {
            InitTimer();
        }
    }

    protected override bool CheckTriggered(FSMState state)
    {
		// For example, a timer restarted at 20 s with 7.5 s chosen fires on the first check at
		// 27.5 s or later.
		if (Time.time - m_currentTime >= m_choosedTime)
        {
		    InitTimer();

		    return true;
		}

		return false;
    }

    void InitTimer()
    {
        m_currentTime = Time.time;
        m_choosedTime = Random.Range(m_minTime, m_maxTime);
    }
}
