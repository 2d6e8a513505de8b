/*
 * Searches for a new target on a timer and latches the result: Tick does the search and
 * CheckTriggered only reports the latched flag. A search runs every m_checkTime seconds, and only
 * while the controller's target is neither a character nor a cutter. It tries three candidates in
 * order. First, a random AI already targeting us. Second, the player, if the Distributor still
 * allows more opponents on them. Third, the nearest living AI that has no target. The first
 * success is sent to the Distributor and latches the flag until SetActive runs again.
 */
using System;
using UnityEngine;

/// <summary>
/// Правило обнаружения цели по типу "фан + слава"
/// </summary>
[Serializable]
public class FSMFindOpponentGloryRule : FSMRule
{
    [SerializeField] private float m_checkTime = 0.5f;

    private bool m_triggered = false;
    private float m_time = 0.0f;
    private Character m_ourCharacter = null;

    public FSMFindOpponentGloryRule()
	{
	}

    public FSMFindOpponentGloryRule(string name) : base(name)
    {
    }

    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);
        if (active)
        {
            // Preloading the timer with the full interval makes the first Tick after activation
            // search at once.
            m_time = m_checkTime;
            m_ourCharacter = state.GetCallback().GetChar();
        }
        else
        {
            m_ourCharacter = null;
        }
        m_triggered = false;
    }

    public override void Tick(FSMState state, float delta)
    {
        base.Tick(state, delta);
        if (m_triggered)
        {
            // Once a target is assigned, no further search happens until the rule is reactivated.
            return;
        }
        m_time += delta;
        if (m_time < m_checkTime)
        {
            return;
        }
        m_time = 0.0f;
        
        Target target = state.GetCallback().GetController().GetTarget();
        if (target != null)
        {
            if (target.GetCharacter() != null || target.GetCutter() != null)
            {
                return;
            }
        }

        Distributor distributor = SingletonManual<Distributor>.Instance;
        // First search - Search with negative attention 
        System.Collections.Generic.List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
        // First pass: living AI characters, other than ours, whose Distributor target is our
        // character.
        characters = characters.FindAll
                (
                    delegate(Character i)
                    {
                        return
                                i.IsAI() == true &&
                                i.GetHealth().IsAlive() &&
                                i != m_ourCharacter &&
                                distributor.GetTarget(i) == m_ourCharacter;
                    }
                );

        if (characters != null && characters.Count > 0)
        {
            // The integer Random.Range excludes the upper bound, so any index from 0 to Count-1
            // can come out.
            Character newTarget = characters[UnityEngine.Random.Range(0, characters.Count)];

            
            distributor.SetTarget(m_ourCharacter, newTarget);
            m_triggered = true;
            return;
        }
        // If not found, try to find player

        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();

        if (distributor.GetOpponentsCount(player) < distributor.GetMaxOpponents())
        {
          distributor.SetTarget(m_ourCharacter, player);
          m_triggered = true;
          return;
        }

        // Ну если мы не можем не посадить на нас игрока, то предлагаем атаковать все подряд.

        characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
        characters = characters.FindAll
        (
                    delegate(Character i)
                    {
                        return
                                i.IsAI() == true &&
                                i.GetHealth().IsAlive() &&
                                i != m_ourCharacter && distributor.GetTarget(i) == null;
                    }
        );

        // If this pass also finds nobody, the flag stays false and the search repeats after the
        // next interval.
        if (characters != null && characters.Count > 0)
        {
            Character newTarget = null;
            float distance = float.MaxValue;
            Vector3 curPos = m_ourCharacter.GetPosition();
            foreach (Character item in characters)
            {
                // Distance is measured in the ground plane only, by zeroing the height difference.
                // Squared lengths are enough to find the minimum.
                Vector3 dir = curPos - item.GetPosition();
                dir.y = 0.0f;
                if (distance > dir.sqrMagnitude)
                {
                    newTarget = item;
                    distance = dir.sqrMagnitude;
                }
            }
            if (newTarget != null)
            {
                distributor.SetTarget(m_ourCharacter, newTarget);
                m_triggered = true;
                return;
            }
        }
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return m_triggered;
    }
}
