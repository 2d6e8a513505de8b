/*
 * Keeps a fixed number of booster slots, ticks the boosters in them and turns per-booster
 * callbacks such as BoosterActivated and BoosterComplete into events that carry the slot index. It
 * also records, per booster type, when the active duration ends, so that several boosters of the
 * same type share one duration and cooldown window. It also tracks traps placed through a trapper
 * booster and switches that booster's permission to place more as traps are set and triggered.
 * Init must run first because it allocates the slot array; SetBoosters later replaces that array
 * as a whole.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

//=============================================================================
// BoosterController
//=============================================================================
public class BoosterController
{	
	//=========================================================================
    // EVENTS
    //=========================================================================
	public event System.Action<int> EventBoosterActivated;
	public event System.Action<int> EventBoosterComplete;
	public event System.Action<int> EventBoosterCompleteLast;
	public event System.Action<int> EventBoosterDecrease;
    public event System.Action<int, bool> EventBoosterAllowChange;
    /// <summary>
    /// The float argument is the elapsed cooldown time computed in BoosterCooldownChange; it is 0
    /// when the cooldown flag is false.
    /// </summary>
    public event System.Action<int, bool, float> EventBoosterCooldownChange;
	//=========================================================================
	private int m_countBoosts            = 0;
    /// <summary>
    /// Number of traps currently placed: incremented in SetTrap and decremented in OnTrapActivated.
    /// </summary>
    private int m_trapCount              = 0;
    private int m_maxBoosts              = 3;
    /// <summary>
    /// Allocated on the first SetTrap with the trapper's max trap count as its length, and not
    /// resized afterwards.
    /// </summary>
    private TrapFoothold[] m_traps       = null;
    private Booster[] m_boosts           = null;
    /// <summary>
    /// Per booster type, the Time.time at which the active duration ends; the cooldown then runs
    /// until this value plus GetCooldown().
    /// </summary>
    private Dictionary<Booster.BoosterType, float> m_boosterTypeFinishDurationTime = new Dictionary<Booster.BoosterType, float>();

	//=========================================================================
	[Conditional("DEBUG_BOOSTERCONTROLLER")]
    private void Log(string msg)
    {
        
    }
	//=========================================================================
	public void Init(int maxBoosts)
	{
		m_maxBoosts = maxBoosts;
		m_boosts = new Booster[ maxBoosts ];
		
		for(int i = 0; i < maxBoosts; ++i)
		{
			m_boosts[i] = null;
		}
	}
	//=========================================================================
	public void DeInit()
    {
        DestroyAllTraps();
		for(int i = 0; i < m_maxBoosts; ++i)
		{
			// Empty slots are skipped because RemoveBooster calls DeInit on the slot and
			// decrements m_countBoosts.
			if(null == m_boosts[i])
            {
				continue;
            }
			
			RemoveBooster(i);
		}
	}
	//=========================================================================
	public void SetBoosters(Booster[] boosts)
	{
        // The new array is indexed up to both m_boosts.Length and m_maxBoosts, so it must be at
        // least that long.
        int countCurrentBoosters = 0;

        // destroy all old boosters that are not set by new boosters
	    for (int i = 0; i < m_boosts.Length; ++i)
	    {
	        if (boosts[i] != null)
	        {
	            countCurrentBoosters++;
	        }

            if (m_boosts[i] == null)
            {
                continue;
            }

	        // An old booster survives if the same instance appears in any slot of the new array,
	        // even a different one; only boosters missing from it get DeInit.
	        bool isFind = false;
	        for (int j = 0; j < m_maxBoosts; ++j)
	        {
	            if (m_boosts[i] != boosts[j])
	            {
	                continue;
	            }
	            isFind = true;
	            break;
	        }

	        if (isFind)
	        {
	            continue;
	        }

	        m_boosts[i].DeInit();
	    }

	    // The caller's array reference becomes the controller's state; it is not copied.
	    m_boosts          = boosts;
		m_countBoosts     = countCurrentBoosters;

        // Runs after the swap so the trapper check sees the new boosters, and destroys placed
        // traps if no trapper remains.
        CheckBoosterPermission();
	}
	//=========================================================================
	public Booster GetBooster(int index)
	{
        // Bounds are checked only in real-time multiplayer mode; otherwise an out-of-range index
        // throws from the array access.
        if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            if (index < 0 || index >= m_maxBoosts)
            {
                return null;
            }
        }
		
		return m_boosts[index];
	}

    public Booster GetBoosterByID(int id)
    {
        // Returns the first booster whose ID matches, or null.
        for (int i = 0; i < m_boosts.Length; i++)
        {
            if (m_boosts[i] == null)
            {
                continue;
            }

            if (m_boosts[i].GetID() == id)
            {
                return m_boosts[i];
            }
        }

        return null;
    }

    public float GetCooldownRemainingTime(Booster booster)
    {
        // -1 means no cooldown is running. With a finish time of 10 and a cooldown of 5: at time 8
        // the duration is still active and the full 5 is returned, at 12 it returns 3, and at 16
        // it returns -1.
        if (false == m_boosterTypeFinishDurationTime.ContainsKey(booster.BoostType))
        {
            return -1f;
        }
        if (m_boosterTypeFinishDurationTime[booster.BoostType] + booster.GetCooldown() <= Time.time)
        {
            return -1f;
        }

        if (m_boosterTypeFinishDurationTime[booster.BoostType] - Time.time > 0f)
        {
            return booster.GetCooldown();
        }

        return m_boosterTypeFinishDurationTime[booster.BoostType] + booster.GetCooldown() - Time.time;
    }

    public void RemoveCooldownRemaningTime(Booster booster)
    {
        if (m_boosterTypeFinishDurationTime.ContainsKey(booster.BoostType))
        {
            // Without a record the type reports -1, and the next RecordBoosterCooldownTime starts
            // a fresh window.
            m_boosterTypeFinishDurationTime.Remove(booster.BoostType);
        }
    }

	//=========================================================================
	public void RemoveBooster(int index)
	{
		// The slot must be occupied; the count is decremented with no check.
		m_boosts[ index ].DeInit();
		m_boosts[ index ] = null;
		m_countBoosts--;
	}
	//=========================================================================
	public void Tick()
	{
		for(int i = 0; i < m_maxBoosts; ++i)
		{
			if(m_boosts[i] == null)
            {
				continue;
            }
			
			m_boosts[ i ].Tick();
		}
	}

	//=========================================================================
	public bool ActivateBooster(int index)
	{
		Booster booster = m_boosts[index];
		
        // If TryActivate refuses, an assertion is raised naming the type and index.
        if (false == booster.TryActivate())
		{
			Assert.Throw("Activate disabled booster '" + booster.BoostType + "' with " + index + " index");
			return false;
		}
		return true;
	}
	//=========================================================================
	public void BoosterComplete(Booster booster)
	{
		for(int i = 0; i < m_maxBoosts; ++i)
		{
			// Matching is by reference. EventBoosterComplete fires first; when no uses remain, the
			// slot is cleared before EventBoosterCompleteLast fires, so its listeners see an empty
			// slot.
			if(m_boosts[i] == booster)
            {
				EventBoosterComplete.SafeInvoke(i);
				
				if(booster.GetCount() == 0)
				{     
					RemoveBooster(i);
					EventBoosterCompleteLast.SafeInvoke(i);
                }
				return;
			}
		}
        Assert.Throw("Complete nonexistence booster");
	}
	//=========================================================================
	public void BoosterActivated(int index, Booster booster)
	{
        EventBoosterActivated.SafeInvoke(index);

        // With isCooldown false, the stored time is now plus the duration, which marks when the
        // effect ends.
        RecordBoosterCooldownTime(booster, false);
	}

    //=========================================================================
    public void BoosterDecrease(int index)
    {
        EventBoosterDecrease.SafeInvoke(index);
    }

    public void BoosterAllowChange(int index, bool value, Booster booster)
    {
        EventBoosterAllowChange.SafeInvoke(index, value);
    }

    public void BoosterCooldownChange(int index, bool value, Booster booster, bool needEvent = true)
    {
        float lastRemaningCooldownTime = 0.0f;
        
        if (value)
        {
            // With a cooldown of 10 and 4 seconds remaining, the event reports 6. Recording still
            // happens when needEvent is false.
            RecordBoosterCooldownTime(booster);
            lastRemaningCooldownTime = booster.GetCooldown() - booster.GetCooldownRemainingTime();
        }

        if (needEvent)
        {
            EventBoosterCooldownChange.SafeInvoke(index, value, lastRemaningCooldownTime);
        }
    }
    //=========================================================================
    // record the duration time and cooldown time of boosters 
    // to prevent the resetting of boosters cooldown and duration when some of the same boosters are equipped and selected for use 
    // this prevents the abuse of the boosters which uses cooldown and durations
    private void RecordBoosterCooldownTime(Booster booster, bool isCooldown = true)
    {
        if (m_boosterTypeFinishDurationTime.ContainsKey(booster.BoostType))
        {
            // An existing record is overwritten only after its previous cooldown has fully
            // elapsed. With a stored 10 and a cooldown of 5, a second booster of the same type
            // acting at 12 leaves 10, so it cannot reset the window.
            if (m_boosterTypeFinishDurationTime[booster.BoostType] + booster.GetCooldown() <= Time.time)
            {
                m_boosterTypeFinishDurationTime[booster.BoostType] = Time.time + (isCooldown == true ? 0.0f : booster.GetDuration());
            }
        }
        else
        {
            m_boosterTypeFinishDurationTime.Add(booster.BoostType, Time.time + (isCooldown == true ? 0.0f : booster.GetDuration()));
        }
    }

    //=========================================================================
    public void SetTrap(TrapFoothold trap)
    {
        // The count is raised and the trap subscribed before the lookup; a trapper booster must be
        // in a slot, since its max count sizes the array.
        m_trapCount++;
        trap.EventTrapActivated += OnTrapActivated;

        // first we find booster
        TrapperBooster trapperBooster 
            = FindBooster<TrapperBooster>();

        int maxTraps = trapperBooster.GetMaxTraps();
        if (m_traps == null)
        {
            m_traps = new TrapFoothold[maxTraps];

            for (int i = 0; i < maxTraps; ++i)
            {
                m_traps[i] = null;
            }
        }

        // The trap goes into the first free slot.
        for (int i = 0; i < maxTraps; ++i)
        {
            if (m_traps[i] != null)
            {
                continue;
            }

            m_traps[i] = trap;
            break;
        }

        // Only exact equality disables placing. With a max of 3, the third trap turns it off, and
        // OnTrapActivated turns it back on.
        if (m_trapCount == maxTraps)
        {
            trapperBooster.SetTrapperAllow(false);
        }
    }

    //=========================================================================
    private void CheckBoosterPermission()
    {
        // first we find booster
        TrapperBooster trapperBooster
            = FindBooster<TrapperBooster>();

        // trap booster is exist
        if (trapperBooster != null)
        {
            // set booster allow is depended on true count of actually installed traps
            trapperBooster.SetTrapperAllow(m_trapCount < trapperBooster.GetMaxTraps());
        }
        else
        {
            // With no trapper equipped, any traps already placed are fired off.
            DestroyAllTraps();
        }
    }

    //=========================================================================
    public void DestroyAllTraps()
    {
        // The positive count guards the access, since m_traps stays null until the first SetTrap.
        // Entries are not cleared here; OnTrapActivated handles that.
        if (m_trapCount > 0)
        {
            for (int i = 0; i < m_traps.Length; ++i)
            {
                if (m_traps[i] == null)
                {
                    continue;
                }
                m_traps[i].FakeActivate();
            }
        }
    }

    //=========================================================================
    private T FindBooster<T>() where T : Booster
    {
        // Returns the first slot whose booster is a T, subclasses included, or null.
        for (int i = 0; i < m_maxBoosts; ++i)
        {
            if (m_boosts[i] == null)
            {
                continue;
            }
            T booster = m_boosts[i] as T;
            if (booster == null)
            {
                continue;
            }

            return booster;
        }

        return null;
    }

    //=========================================================================
    private void OnTrapActivated(TrapFoothold trap)
    {
        // Reverses SetTrap: decrements the count, unsubscribes, and clears the matching slot by
        // reference.
        m_trapCount--;
        trap.EventTrapActivated -= OnTrapActivated;

        for (int i = 0; i < m_traps.Length; ++i)
        {
            if (m_traps[i] == null)
            {
                continue;
            }
            if (m_traps[i] == trap)
            {
                m_traps[i] = null;
                break;
            }
        }

        TrapperBooster booster = FindBooster<TrapperBooster>();
        if (booster == null)
        {
            return;
        }

        // A place has just freed, so the trapper may place traps again, whatever the remaining
        // count.
        booster.SetTrapperAllow(true);
    }

    

    public void OnCharacterDisableBoosterTriggered(bool isTrigger)
    {
        // Only the first slot typed TrapperBooster is updated. When the disable ends while the
        // trap count is at or over the max, placing stays off.
        for (int i = 0; i < m_maxBoosts; ++i)
        {
            if (m_boosts[i] == null)
            {
                continue;
            }
            if (m_boosts[i].BoostType == Booster.BoosterType.TrapperBooster)
            {
                TrapperBooster trapperBooster = m_boosts[i] as TrapperBooster;
                trapperBooster.IsTriggeredDisable = isTrigger;
                if (isTrigger == false && m_trapCount >= trapperBooster.GetMaxTraps())
                {
                    trapperBooster.SetTrapperAllow(false);
                }
                return;
            }
        }
    }

    public Booster[] GetBoosters()
    {
        // The internal array is returned, so changes made by the caller affect the controller.
        return m_boosts;
    }
    
}
