/*
 * Keeps achievement completion as 0 or 100 integers under each achievement id in a storage
 * backend, reading the same scale back with 100 or more meaning achieved. A reset clears local
 * state first, then waits for the platform reset callback before rebuilding the achievement
 * manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Achievements : IStorable
{
#region IStorable implementation
	
	public List<Achievement> m_achievements = new List<Achievement>();

	public void Save (IStorage storage)
	{
		foreach( Achievement a in m_achievements ) {
			// The 0/100 scale matches the >= 100 test used when progress is read back.
			storage.SetInt( a.GetAchievementId(), a.IsAchieved()?100:0 );
		}
	}

    public void GetAchievementsProgress(List<Achievement> allAchievements)
    {
        m_achievements.Clear();
        m_achievements.AddRange(allAchievements);
        
        foreach (Achievement a in allAchievements)
        {
            // A missing key defaults to 0, so an id never stored reads as not achieved.
            a.SetIsAchieved(BinaryStorage.Instance.GetInt(a.GetAchievementId(), 0) >= 100);
        }
    }

    public void ReportAchieve(Achievement achievement)
    {
        BinaryStorage.Instance.SetInt(achievement.GetAchievementId(), achievement.IsAchieved() ? 100 : 0);
    }

	public void Load (IStorage storage)
	{
	}
#endregion

    public void Reset()
    {
        foreach( Achievement a in m_achievements ) {
            a.SetIsAchieved( false );
        }
        
        // Subscribing before ResetAllAchievements is called means the completion event cannot be
        // missed; the handler removes itself so each reset runs it once.
        GameCenterManager.Instance.EventAchievementsReseted += OnAchievementsReseted;
        
        m_achievements.Clear();
        AchievementManager.Instance.ResetAchievements();
        AchievementManager.FreeInstance();
        GameCenterManager.Instance.ResetAllAchievements();
    }

    private void OnAchievementsReseted( bool isReseted )
    {
        // Unsubscribing first stops a later reset from reinitialising the manager twice.
        GameCenterManager.Instance.EventAchievementsReseted -= OnAchievementsReseted;
        m_achievements.Clear();
        
        AchievementManager.InitInstance();
    }
    
	/// <summary>
	/// The Conditional attribute removes calls to this method from builds that do not define
	/// UNITY_EDITOR.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void SetAchives(List<Achievement> achievements)
	{
		m_achievements = achievements;
	}
}
