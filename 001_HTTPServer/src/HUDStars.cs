/*
 * A row of stars that fills from the left, used as a per-player score display. UpdateStars pulses
 * newly earned stars. Filling the last slot starts a win sequence in which every star pulses, then
 * spins, then empties; after that EventWinAnimationEnded fires and any stars earned in the
 * meantime are re-applied. Separately, StartDecreaseStar drains one star per timer interval until
 * none are left and then spins the empty stars.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HUDStars
{
    public Action EventWinAnimationEnded;
    public HUDStars()
    { }

    /// <summary>
    /// Copies every star and the timer; the win flag and the accumulated count start at their
    /// defaults. Init must still be called on the copy.
    /// </summary>
    public HUDStars(HUDStars hudStars)
    {
        m_hudStarList = new List<HUDStar>();
        foreach(var item in hudStars.m_hudStarList)
        {
            m_hudStarList.Add(new HUDStar(item));
        }
        m_timer = new SurvivalTimer(hudStars.m_timer);
        m_isStartedDecreaseStars = hudStars.m_isStartedDecreaseStars;
        m_isVisible = hudStars.m_isVisible;
    }

    public void Init(Atlas atlas)
    {
        foreach(var item in m_hudStarList)
        {
            item.Init(atlas);
        }
        // The drain interval comes from the PvP settings, truncated to an int.
        m_timer.Interval = (int)MultiPlayerManager.Instance.PvPDesc.GetLostLeaderDecrementStarTime();
        m_timer.IsUseEditorEvents = false;
        m_timer.IsShowMinutes = false;
        m_timer.Init();
    }

    public void Tick()
    {
        if (!m_isVisible)
        {
            return;
        }
        if (m_isStartedDecreaseStars)
        {
            m_timer.Tick();
        }
        
        foreach(var item in m_hudStarList)
        {
            item.Tick();
        }
    }

    public void Draw()
    {
        if (!m_isVisible)
        {
            return;
        }
        if (m_isStartedDecreaseStars)
        {
            m_timer.Draw();
        }
        foreach (var item in m_hudStarList)
        {
            item.Draw();
        }
    }

    /// <summary>
    /// Returns the star just before the first Empty star, or the last star when none is Empty.
    /// Example: [Full, Full, Empty] returns index 1. The first star must not be Empty, or index -1
    /// would be read.
    /// </summary>
    private HUDStar FindLastFullStar()
    {
        HUDStar lastFullStar = m_hudStarList[m_hudStarList.Count - 1];
        for(int i = 0; i < m_hudStarList.Count; i++)
        {
            if (m_hudStarList[i].CurrentState == HUDStar.StarState.Empty)
            {
                lastFullStar = m_hudStarList[i - 1];
                break;
            }
        }
        return lastFullStar;
    }

    /// <summary>
    /// Empties the rightmost full star and re-arms the timer. Once the first star is empty,
    /// StartDecreaseStar switches to the disappearing animation instead.
    /// </summary>
    private void OnTimerEnded()
    {
        m_timer.EventTimeEnd -= OnTimerEnded;
        if (m_hudStarList[0].CurrentState != HUDStar.StarState.Empty)
        {
            HUDStar lastFullStar = FindLastFullStar();
            lastFullStar.CurrentState = HUDStar.StarState.Empty;
        }
        // start another decrement cycle 
        StartDecreaseStar();
    }

    /// <summary>
    /// With no stars left, it goes straight to spinning the empty stars.
    /// </summary>
    public void StartDecreaseStar()
    {
        if (m_hudStarList[0].CurrentState == HUDStar.StarState.Empty)
        {
            StartDisappearingStars();
            return;
        }
        m_timer.StartTimer();
        m_isStartedDecreaseStars = true;
        m_timer.EventTimeEnd += OnTimerEnded;
    }

    /// <summary>
    /// Does nothing unless a drain is running.
    /// </summary>
    public void StopDecreaseStars()
    {
        if (m_isStartedDecreaseStars)
        {
            m_timer.EventTimeEnd -= OnTimerEnded;
            m_timer.ResetTimer();
            m_isStartedDecreaseStars = false;
        }
    }

    public bool IsStartedDecreaseStars { get { return m_isStartedDecreaseStars; } }

    public void StartDisappearingStars()
    {
        foreach(var item in m_hudStarList)
        {
            item.EventRotationAnimationEnded += OnStarRotationAnimationEnded;
            item.StartAroundAnimation(false);
        }
    }

    /// <summary>
    /// Any finished spin ends the drain. During the win sequence each star is emptied when its spin
    /// ends, and the first star finishing is treated as the end of the whole sequence.
    /// </summary>
    private void OnStarRotationAnimationEnded(HUDStar star)
    {
        star.EventRotationAnimationEnded -= OnStarRotationAnimationEnded;
        if (m_isStartedDecreaseStars)
        {
            m_isStartedDecreaseStars = false;
        }
        if (m_isStartedWinAnimation)
        {
            star.CurrentState = HUDStar.StarState.Empty;
            if (m_hudStarList[0] == star)
            {
                m_isStartedWinAnimation = false;
                EventWinAnimationEnded.Invoke();
                AddAccumulatedStars();
            }
        }
    }

    /// <summary>
    /// Re-applies stars earned during the win, wrapped to the slot count. Example: 3 slots and 7
    /// accumulated give 7 - 2*3 = 1 star, while 2 accumulated give 2.
    /// </summary>
    private void AddAccumulatedStars()
    {
        if (m_accumulatedStars <= 0)
        {
            return;
        }
        int devideResult = m_accumulatedStars / m_hudStarList.Count;
        if(devideResult == 0)
        {
            UpdateStars(m_accumulatedStars);
        }
        else
        {
            UpdateStars(m_accumulatedStars - devideResult * m_hudStarList.Count);
        }
        m_accumulatedStars = 0;
    }

    /// <summary>
    /// Copies positions slot by slot from another row, which must have at least as many stars as
    /// this one.
    /// </summary>
    public void RefreshStarsRects(HUDStars hudStars)
    {
        m_timer.SetPercentPos(hudStars.m_timer.GetPos());
        for(int i = 0; i < m_hudStarList.Count; i++)
        {
            m_hudStarList[i].SetPos(hudStars.m_hudStarList[i].GetPos());
        }
    }

    public bool IsVisible 
    {
        get { return m_isVisible; }
        set
        {
            m_isVisible = value;
            foreach(var item in m_hudStarList)
            {
                item.IsVisible = value;
            }
        }
    }

    /// <summary>
    /// Counts the leading stars that are not Empty, so pulsing or spinning stars count as filled.
    /// Example: [Full, PulsAnimation, Empty] gives 2.
    /// </summary>
    public int QuantityFullStars 
    {
        get
        {
            int result = 0;
            for(; result < m_hudStarList.Count; result++)
            {
                if (m_hudStarList[result].CurrentState == HUDStar.StarState.Empty)
                {
                    break;
                }
            }
            return result;
        }
    }

    public int QuantityStars { get { return m_hudStarList.Count; } }

    public void ResetStars()
    {
        for(int i = 0; i < m_hudStarList.Count; i++)
        {
            m_hudStarList[i].CurrentState = HUDStar.StarState.Empty;
        }
    }

    /// <summary>
    /// A loss is applied at once, without animation; a gain pulses each new slot from the old count
    /// upward. Example: going from 1 to 3 stars with 3 slots pulses slots 1 and 2, and slot 2,
    /// being the last, starts the win sequence. While the win sequence runs, gains are added to the
    /// accumulated count and a loss overwrites it.
    /// </summary>
    public void UpdateStars(int newStarsCount)
    {
        int oldStarsCount = QuantityFullStars;
        if (newStarsCount == oldStarsCount)
        {
            return;
        }
        if (newStarsCount < oldStarsCount)
        {
            // game has ended - block HUDStars updcount
            if (m_isStartedWinAnimation)
            {
                m_accumulatedStars = newStarsCount;
                return;
            }
            ResetStars();
            for (int i = 0; i < newStarsCount; i++)
            {
                m_hudStarList[i].CurrentState = HUDStar.StarState.Full;
            }
        }
        else
        {
            if (newStarsCount > m_hudStarList.Count)
            {
                Assert.Throw(" Quantity of added stars more than quantity of hudstars elements");
                return;
            }
            for(int i = 0; i < (newStarsCount - oldStarsCount); i++)
            {
                if (m_isStartedWinAnimation)
                {
                    m_accumulatedStars++;
                }
                else
                {
                    int currentStarIndex = oldStarsCount + i; 
                    if(currentStarIndex == (m_hudStarList.Count - 1))
                    {
                        m_isStartedWinAnimation = true;
                        m_hudStarList[currentStarIndex].EventPulsAnimationEnded += OnLastStarPulsAnimationEnded;
                    }
                    m_hudStarList[currentStarIndex].StartPulsAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Starts the pulse of the whole row 0.1 seconds later through SceneHelper.
    /// </summary>
    private void OnLastStarPulsAnimationEnded(HUDStar star)
    {
        star.EventPulsAnimationEnded -= OnLastStarPulsAnimationEnded;
        SceneHelper.Instance.ScheduleAction(StartWinAnimation, 0.1f, SceneHelper.ActionType.Simple);  
    }

    private void StartWinAnimation()
    {
        m_isStartedWinAnimation = true;
        foreach (var item in m_hudStarList)
        {
            item.EventPulsAnimationEnded += OnEndPulsAnimationAfterWin;
            item.StartPulsAnimation();
        }
    }

    /// <summary>
    /// After its win pulse each star spins its full texture, and OnStarRotationAnimationEnded then
    /// empties it.
    /// </summary>
    private void OnEndPulsAnimationAfterWin(HUDStar star)
    {
        star.EventPulsAnimationEnded -= OnEndPulsAnimationAfterWin;
        star.EventRotationAnimationEnded += OnStarRotationAnimationEnded;
        star.StartAroundAnimation(true);
    }
   
    /// <summary>
    /// Stars received while the win sequence runs, applied later by AddAccumulatedStars.
    /// </summary>
    private int m_accumulatedStars;
    private bool m_isStartedWinAnimation;
    private bool m_isStartedDecreaseStars;

    [SerializeField]
    private List<HUDStar> m_hudStarList = new List<HUDStar>();

    [SerializeField]
    private SurvivalTimer m_timer = new SurvivalTimer();

    private bool m_isVisible = true;
}
