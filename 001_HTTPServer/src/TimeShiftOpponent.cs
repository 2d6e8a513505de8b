/*
 * Holds the data of the opponent a time-shift game is played against, copied from an
 * offline-database record, and tracks whether any opponent is currently loaded.
 */
using System;

public class TimeShiftOpponent 
{
    public bool IsValid{get; private set;}
    public string NickName{get; private set;}
    public bool IsFriend{get; private set;}
    public int TotalScore{get; private set;}
    public byte[] TimeLine{get; private set;}
    public int UserID {get; private set;}    

    public Action<TimeShiftOpponent> EventOpponentLoaded;

    public TimeShiftOpponent()
    {
        IsValid = false;
    }

    public void Init(TimeShiftOfflineDB.OpponentInfo opp)
    {        
        NickName = opp.m_nickName;
        TotalScore = opp.m_totalScore;	  		
        IsFriend = opp.m_isFriend;
        UserID = opp.m_id;
        TimeLine = opp.m_timeLine;
        IsValid = true;
        // Raised only after all fields and IsValid are set, so listeners can read the complete
        // opponent.
        EventOpponentLoaded.SafeInvoke(this);
    }

    public void DeInit()
    {
        IsValid = false;
    }
}
