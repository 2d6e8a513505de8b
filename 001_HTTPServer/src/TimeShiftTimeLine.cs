/*
 * Base types for the two sides of a time-shift timeline. The collector records the player's run
 * and packs it into bytes, while the controller is given an opponent's packed timeline and is
 * advanced with Tick. Both expose a current score that notifies listeners on every assignment.
 */
using System;

public abstract class TimeShiftTimeLineCollector
{
    public Action<int> EventScoreChanged;

    public int CurScore
    {        
        get {return m_currentScore;}
        // EventScoreChanged fires before the field is stored, so a handler that reads CurScore
        // still sees the previous value.
        protected set
        {
            if(EventScoreChanged != null)
                EventScoreChanged(value);
            m_currentScore = value;
        }
    }

    int m_currentScore;

    public TimeShiftTimeLineCollector()
    {
        CurScore = 0;
    }

    public virtual void Init()
    {    
    }

    public virtual void DeInit()
    {    
    }

    public virtual void Tick(float delta)
    {            
    }

    public abstract byte[] PackTimeLine();        
}

public class TimeShiftTimeLineController
{
    public Action<int> EventScoreChanged;

    public int CurScore
    {        
        get {return m_currentScore;}
        protected set
        {
            if(EventScoreChanged != null)
                EventScoreChanged(value);
            m_currentScore = value;
        }
    }

    int m_currentScore;

    public TimeShiftTimeLineController()
    {
        CurScore = 0;
    }


    public virtual void Init(byte[] timeline)
    {            
    }

    public virtual void DeInit()
    {        
    }

    public virtual void Tick(float delta)
    {        
    }
}
