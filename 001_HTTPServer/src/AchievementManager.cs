/*
 * Gathers the achievements of seven serialized groups into one list at Init and registers itself
 * as a listener on each one. When any achievement completes, Achieved bumps a running count,
 * writes it to the profile statistics, shows a message, posts the achievement, and reports it to
 * the profile and to Game Center. Non-ingame achievements start at Init, while ingame ones are
 * started by OnGameBegin and stopped by OnGameEnd. MergeWithGameCenter reconciles local flags with
 * Game Center data and rebuilds the count.
 */
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Random = UnityEngine.Random;

public class AchievementManager : SingletonGameObject<AchievementManager>, IAchievementListener
{
    #region Members

#pragma warning disable 0169, 0414
    /// <summary>
    /// Unity fills these seven groups from serialized data, which is why the unused-field warnings
    /// are silenced. Init reads all seven in the order they are declared here.
    /// </summary>
    [UnityEngine.SerializeField]
    private BossAchievements m_bossAchievements;
    [UnityEngine.SerializeField]
    private FightingAchievements m_fightingAchievements;
    [UnityEngine.SerializeField]
    private GameEndConditionAchievements m_gameEndAchievements;
    [UnityEngine.SerializeField]
    private KillingAchievements m_killingAchievements;
    [UnityEngine.SerializeField]
    private ProgressAchievements m_progressAchievements;
    [UnityEngine.SerializeField]
    private SpecialAchievements m_specialAchievements;
    [UnityEngine.SerializeField]
    private TrapAchievements m_trapAchievements;

#pragma warning restore 0169, 0414

    /// <summary>
    /// Filled once in Init from the seven groups, in their order; lookups by ID return the first
    /// match.
    /// </summary>
    List<Achievement> m_achivements = new List<Achievement>();
    /// <summary>
    /// Running number of achieved entries. Init and MergeWithGameCenter(IAchievement[]) reset and
    /// recount it, Achieved increments it, and ResetAchievements leaves it alone.
    /// </summary>
    int m_countAchievedAch;

    #endregion


    public BossAchievements BossAchievements
    {
        get
        {
            return m_bossAchievements;  
        } 
    }

    public FightingAchievements FightingAchievements 
    {
        get
        {
            return m_fightingAchievements;  
        } 
    }

    public GameEndConditionAchievements GameEndAchievements 
    {
        get
        {
            return m_gameEndAchievements;   
        } 
    }

    public KillingAchievements KillingAchievements 
    {
        get
        {
            return m_killingAchievements;   
        } 
    }

    public ProgressAchievements ProgressAchievements 
    {
        get
        {
            return m_progressAchievements;  
        } 
    }

    public SpecialAchievements SpecialAchievements 
    {
        get
        {
            return m_specialAchievements;   
        } 
    }

    public TrapAchievements TrapAchievements 
    {
        get
        {
            return m_trapAchievements;  
        } 
    }


    #region Methods

    /// <summary>
    /// Raised by any listed achievement when it completes. The incremented count goes straight into
    /// the general statistics; then the achievement is shown as a message, posted, recorded in
    /// profile progress and reported to Game Center.
    /// </summary>
    public void Achieved(Achievement achievement)
    {
        m_countAchievedAch++;
        Profile.Instance.GetStatistics().GetGeneral().SetCountAchived(m_countAchievedAch);

        MessageManager.Instance.AddMessage(achievement.GetName(), achievement.GetPicture());
        SNManager.Instance.PostMessage(achievement);

        Profile.Instance.GetAchievementsProgress().ReportAchieve(achievement);
        GameCenterManager.Instance.ReportAchievementProgress(achievement);
    }


    /// <summary>
    /// Builds the combined list, then walks it once. Achieved entries add to the count, unachieved
    /// non-ingame entries are started now, and unachieved ingame entries are left for OnGameBegin.
    /// Every entry, achieved or not, gets this manager as a listener.
    /// </summary>
    protected override void Init()
    {
        bool connected = false;
        GameCenterManager gcm = GameCenterManager.Instance;
        Profile profile = Profile.Instance;

        base.Init();

        // GetAchievement returns the first ID match, so this append order decides which entry wins
        // when IDs repeat.
        m_achivements.AddRange(m_bossAchievements.GetAchiements());
        m_achivements.AddRange(m_fightingAchievements.GetAchiements());
        m_achivements.AddRange(m_gameEndAchievements.GetAchiements());
        m_achivements.AddRange(m_killingAchievements.GetAchiements());
        m_achivements.AddRange(m_progressAchievements.GetAchiements());
        m_achivements.AddRange(m_specialAchievements.GetAchiements());
        m_achivements.AddRange(m_trapAchievements.GetAchiements());

        m_countAchievedAch = 0;

        // Runs after the list is complete and before the loop reads any IsAchieved flag.
        profile.GetAchievementsProgress().GetAchievementsProgress(m_achivements);

        foreach (Achievement i in m_achivements)
        {
            if (connected)
            {
                if (gcm.GetAchievementProgress(i.GetGameCenterId()) >= 100)
                {
                    if (!i.IsAchieved())
                    {
                        i.SetIsAchieved(true);
                    }
                }
                else
                {
                    if (i.IsAchieved())
                    {
                        gcm.ReportAchievementProgress(i);
                    }
                }
            }

            if (!i.IsAchieved())
            {
                if (!i.IsIngame())
                {
                    i.Init();
                }
            }
            else
            {
                m_countAchievedAch++;
            }

            i.GetListeners().AddListener(this);
        }
    }

    /// <summary>
    /// Clears only the achieved flags. The running count, profile progress and Game Center are not
    /// touched, and nothing is re-initialised.
    /// </summary>
    public void ResetAchievements()
    {
        m_achivements.ForEach(i => i.SetIsAchieved(false));
    }

    /// <summary>
    /// Listeners are removed first. Then, only if Game Center reports an authenticated user, all
    /// progress is pushed in one call before the base teardown.
    /// </summary>
    protected override void DeInit()
    {
        foreach (Achievement i in m_achivements)
        {
            i.GetListeners().RemoveListener(this);
        }

        bool isAuthenticated = false;

        if (GameCenterManager.Instance.IsAuthenticated())
        {
            isAuthenticated = true;
        }

        if (isAuthenticated)
        {
            GameCenterManager.Instance.ReportAllAchievementsProgress(m_achivements);
        }

        base.DeInit();
    }

    /// <summary>
    /// Recounts from the flags on every call, whereas GetCountAchievedAchievements returns the
    /// cached running count.
    /// </summary>
    public int CalcAchievedCount()
    {
        int count = 0;

        foreach (Achievement i in m_achivements)
        {
            if (i.IsAchieved())
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Linear search by achievement ID; null when nothing matches.
    /// </summary>
    public Achievement GetAchievement(string name)
    {
        foreach (Achievement i in m_achivements)
        {
            if (i.GetAchievementId() == name)
            {
                return i;
            }
        }

        return null;
    }

    /// <summary>
    /// Starts unachieved ingame achievements for a new game. OnGameEnd tears down the same set, but
    /// it skips any entry that became achieved during the game.
    /// </summary>
    public void OnGameBegin()
    {
        foreach (Achievement i in m_achivements)
        {
            if (!i.IsAchieved() && i.IsIngame())
            {
                i.Init();
            }
        }
    }

	public void OnBribe()
	{
        foreach (Achievement i in m_achivements)
        {
            if (!i.IsAchieved())
            {
                i.OnBribe();
            }
        }
    }

    public void MergeWithGameCenter()
    {
        GameCenterManager.Instance.ReportAllAchievementsProgress(m_achivements);
    }

    /// <summary>
    /// Matches each local entry to Game Center entries by Game Center ID and pushes it when it ends
    /// up achieved and no match showed it already complete locally. For example, local achieved
    /// with remote incomplete or missing is reported. Local unachieved with remote completed is
    /// flagged, counted and reported. When both are complete, nothing is sent.
    /// </summary>
    public void MergeWithGameCenter(IAchievement[] achievements)
    {
        m_countAchievedAch = 0;

        foreach (Achievement i in m_achivements)
        {
            bool isCacheOutdated = true;

            if (achievements.Length > 0)
            {
                foreach (IAchievement ia in achievements)
                {
                    if (ia.id == i.GetGameCenterId())
                    {
                        if (ia.completed)
                        {
                            if (i.IsAchieved())
                            {
                                isCacheOutdated = false;
                            }
                            else
                            {
                                i.SetIsAchieved(true);
                            }
                        }
                        else
                        {
                            if (i.IsAchieved())
                            {
                                // Moves on only to the next Game Center entry and leaves the push
                                // flag set, so the local completion is still reported.
                                continue;
                            }
                            else
                            {
                                isCacheOutdated = false;
                            }
                        }
                    }
                }
            }

            if (i.IsAchieved())
            {
                m_countAchievedAch++;
            }
            else
            {
                isCacheOutdated = false;
            }

            // Device has newest info - push it
            if (isCacheOutdated)
            {
                GameCenterManager.Instance.ReportAchievementProgress(i);
            }

            // For an achieved entry with a non-empty name, the name is reset. The entry is then
            // torn down when its ingame flag equals whether a single, real-time or time-shift game
            // is running and not yet ended.
            if (i.IsAchieved() && i.GetName() != string.Empty)
            {
                i.ResetName();

                // Disable achievement if needed
                bool _IngameConditions = GameManager.Instance.IsSingleMode() || GameManager.Instance.IsMPRealTimeMode() || GameManager.Instance.IsMPTimeShiftMode();
                     _IngameConditions&= !GameManager.Instance.IsGameEnded;

                if (_IngameConditions == i.IsIngame())
                {
                    i.DeInit();
                }
            }
        }
    }


    public void OnGameEnd()
    {
        foreach (Achievement i in m_achivements)
        {
            if (!i.IsAchieved() && i.IsIngame())
            {
                i.DeInit();
            }
        }
    }

    /// <summary>
    /// Unity calls this on quit, and only the live singleton instance releases itself.
    /// </summary>
    void OnApplicationQuit()
    {
        if (TryInstance == this)
        {
            FreeInstance();
        }
    }

    public int GetCountAchievedAchievements()
    {
        return m_countAchievedAch;
    }

    public int GetDaysForAchievement()
    {
        return m_specialAchievements.GetDaysForAchievement();
    }

    /// <summary>
    /// Editor-only Inspector menu command that resets the profile's achievement cache and saves it.
    /// The Conditional attribute removes direct calls to it outside UNITY_EDITOR builds.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [UnityEngine.ContextMenu("Reset All Achievements")]
    void ResetAllAchievements ()
    {
        m_achivements.AddRange(m_bossAchievements.GetAchiements());
        m_achivements.AddRange(m_fightingAchievements.GetAchiements());
        m_achivements.AddRange(m_gameEndAchievements.GetAchiements());
        m_achivements.AddRange(m_killingAchievements.GetAchiements());
        m_achivements.AddRange(m_progressAchievements.GetAchiements());
        m_achivements.AddRange(m_specialAchievements.GetAchiements());
        m_achivements.AddRange(m_trapAchievements.GetAchiements());
        
        // Reset achievements in profile cache
        Profile.Instance.GetAchievementsProgress().Reset();

        // Save profile cache 
        Profile.Instance.SaveAll();
        
        // Clear the internal list
        m_achivements.Clear();
    }

    #endregion
}
