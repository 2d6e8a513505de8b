/*
 * Records one beta-test report per scenario. Init stamps the start time, reads the level name and
 * the player's starting skills, and subscribes to crowd, multi-event, buy, money, pause and
 * game-end events. The handlers then bump counters, collect bought items and add up paused time.
 * When the game ends, OnGameEnded stamps the end time and end type and calls Save. Save writes a
 * text block from these fields, the session Statistics, FPS readings and crowd data, and appends
 * it to a file. DeInit unsubscribes and zeroes the counters, so Init must run again before the
 * next scenario.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A single listener object gathers gameplay events for the whole scenario, so each interface's
/// callbacks land in the shared counter fields below.
/// </summary>
public class BetaTestStatistics : Singleton<BetaTestStatistics>,
                                  ICrowdListener,
                                  IMultipleEventListener,
                                  IBuyManagerListener,
                                  ITriumphLevelActivate,
                                  IMoneyListener
{
    /// <summary>
    /// The begin time is set in Init and the end time in OnGameEnded, and Save subtracts one from
    /// the other. Calling Save before the game-end event uses a default end time.
    /// </summary>
    DateTime m_dateTimeScenarioBegin,
             m_dateTimeScenarioEnd;
    GameEndOptions.EndType m_gameEndType;
    string m_levelName;
    /// <summary>
    /// Holds the total time spent paused, summed by OnPause/OnResume. Save resets it to zero.
    /// DeInit does not.
    /// </summary>
    TimeSpan m_pauseTime = new TimeSpan(0, 0, 0);
    /// <summary>
    /// Holds the moment of the latest pause. OnResume measures the elapsed pause from it.
    /// </summary>
    DateTime m_startPauseTime;
    List<ShopItem> m_boughtItems = new List<ShopItem>();
    /// <summary>
    /// These are per-scenario tallies and starting snapshots. DeInit zeroes all of them, while Init
    /// refills only the snapshot values.
    /// </summary>
    int
        m_countSingleKill,
        m_countDoubleKill,
        m_countTripleKill,
        m_countSingleGore,
        m_countDoubleGore,
        m_countTripleGore,
        m_countSingleStun,
        m_countDoubleStun,
        m_countTripleStun,
        m_levelOnStartLevel,
        m_attackOnStartLevel,
        m_staminaOnStartLevel,
        m_deffenceOnStartLevel,
        m_healthOnStartLevel,
        m_totalGold,
        m_totalDenarius,
        m_countTriumphFirstLevelActivate,
        m_countTriumphSecondLevelActivate,
        m_countTriumphFirstLevelUse,
        m_countTriumphSecondLevelUse;
    bool m_isTournament;
    CharacterHuman m_player;



    protected override void Init()
    {
        m_dateTimeScenarioBegin = DateTime.Now;

        // The current level number is used as an index into the scene list to get the level's name
        // for the report.
        m_levelName = SingletonGameObject<GameManager>.Instance.GetScenes()[SingletonGameObject<GameManager>.Instance.GetCurrentLevel()];

        m_player = SingletonManual<CharacterManager>.Instance.GetPlayer();

        Singleton<BuyManager>.Instance.AddListener(this);

        // Registers on the player object fetched just above, so a player must already exist when
        // Init runs.
        m_player.GetCrowdListeners().AddListener(this);
        m_player.GetMultipleEventController().AddListener(this);
        SingletonGameObject<Profile>.Instance.GetMoney().GetListeners().AddListener(this);

        // Takes a snapshot of the skills at scenario start. Later changes during play are not
        // reflected in the report.
        m_healthOnStartLevel = SingletonGameObject<Profile>.Instance.GetSkills().GetHealth();
        m_deffenceOnStartLevel = SingletonGameObject<Profile>.Instance.GetSkills().GetDefence();
        m_staminaOnStartLevel = SingletonGameObject<Profile>.Instance.GetSkills().GetStamina();
        m_attackOnStartLevel = SingletonGameObject<Profile>.Instance.GetSkills().GetAttack();
        m_levelOnStartLevel = SingletonGameObject<Profile>.Instance.GetExperience().GetLevel();
        m_isTournament = SingletonGameObject<GameManager>.Instance.IsTournament();

        
        // Pause and resume events drive the paused-time total, and the game-end event triggers
        // Save.
        SingletonManual<PauseManager>.Instance.EventResume += OnResume;
        SingletonManual<PauseManager>.Instance.EventPause += OnPause;
        SingletonGameObject<GameManager>.Instance.EventGameEnded += OnGameEnded;
        
    }

    protected override void DeInit()
    {
        

        SingletonGameObject<GameManager>.Instance.EventGameEnded -= OnGameEnded;
        SingletonManual<PauseManager>.Instance.EventResume -= OnResume;
        SingletonManual<PauseManager>.Instance.EventPause -= OnPause;

        Singleton<BuyManager>.Instance.RemoveListener(this);

        // Reads the player again from CharacterManager before removing listeners, instead of
        // reusing the reference stored in Init.
        m_player = SingletonManual<CharacterManager>.Instance.GetPlayer();

        m_player.GetCrowdListeners().RemoveListener(this);
        m_player.GetMultipleEventController().RemoveListener(this);
        SingletonGameObject<Profile>.Instance.GetMoney().GetListeners().RemoveListener(this);

        // Zeroes every counter and snapshot so the next Init starts clean. The pause total, end
        // type, level name and tournament flag are left as they are.
        m_countSingleKill = m_countDoubleKill = m_countTripleKill = m_countSingleGore = m_countDoubleGore = m_countTripleGore = m_countSingleStun = m_countDoubleStun = m_countTripleStun = m_totalGold = m_totalDenarius = m_countTriumphFirstLevelActivate = m_countTriumphSecondLevelActivate = m_countTriumphFirstLevelUse = m_countTriumphSecondLevelUse = m_healthOnStartLevel = m_deffenceOnStartLevel = m_staminaOnStartLevel = m_attackOnStartLevel = m_levelOnStartLevel = 0;

        m_boughtItems.Clear();
        
    }

    
   
    /// <summary>
    /// The end time and end type must be stored before Save, because Save reads both of them.
    /// </summary>
    void OnGameEnded(GameEndOptions e)
    {
        m_gameEndType = e.GetEndType();

        m_dateTimeScenarioEnd = DateTime.Now;

        Save();
    }

    public void OnTriumphFirstLevelActivate() { ++m_countTriumphFirstLevelActivate; }
    public void OnTriumphSecondLevelActivate() { ++m_countTriumphSecondLevelActivate; }

    /// <summary>
    /// The rent flag is ignored, so rented and bought items both go into the report's list.
    /// </summary>
    public void BuyMaclerItem(ShopItem item, bool isRent) { m_boughtItems.Add(item); }

    string GetMobileDocumentsPath()
    {
        string docsPath = Application.persistentDataPath;
        // Cuts the path at its last '/', giving the parent of the persistent data folder. For
        // example, "/root/app/Documents" becomes "/root/app".
        return docsPath.Substring(0, docsPath.LastIndexOf('/'));
    }

    enum EndSceneType
    {
        Victory,
        Defeat,
        Restart,
        MainMenu
    }
    

    /// <summary>
    /// Builds the whole report as one string in a fixed order: header, FPS, play time, starting
    /// stats, experience and money, purchases, actions, other stats and an end line. It then
    /// appends the string to the log file.
    /// </summary>
    public void Save() 
    {
        string dump = "Start";
        
        dump += " on level \"" + m_levelName + "\". " + (SingletonGameObject<GameManager>.Instance.IsHandfight() ? "In " : "Not") + " handfight mode. " + DateTime.Now + "\r\n";

        // Uses the first ShowFPS component found in the scene for the min, max and average values.
        ShowFPS ShowFPSComponent = Utils.GetAllComponentsInScene<ShowFPS>()[0];

        dump += "minFPS = " + ShowFPSComponent.GetMinFPS() + "\t\tmaxFPS = " + ShowFPSComponent.GetMaxFPS()+ "\t\tavgFPS = " + ShowFPSComponent.GetAvgFPS() + "\r\n";


        // Play time is the wall-clock span minus the paused time. For example, a begin of
        // 10:00:00, an end of 10:12:30 and 2:00 paused give 0:10:30.
        TimeSpan playTime = m_dateTimeScenarioEnd.Subtract(m_dateTimeScenarioBegin).Subtract(m_pauseTime);
        // Clears the pause total so the next scenario's time does not include this one's pauses.
        m_pauseTime = new TimeSpan(0, 0, 0);
        // The parts are printed without zero padding, so 5 minutes 7 seconds appears as "0:5:7".
        // Whole days are not printed.
        dump += "Play time = " + playTime.Hours + ":" + playTime.Minutes + ":" + playTime.Seconds + "\r\n";


        dump += "Player level on start scene = " + m_levelOnStartLevel + "\r\n";
        dump += "RPG params: \r\n";
        dump += "\t\tHealth = " + m_healthOnStartLevel + "\r\n";
        dump += "\t\tStamina = " + m_staminaOnStartLevel + "\r\n";
        dump += "\t\tAttack = " + m_attackOnStartLevel + "\r\n";
        dump += "\t\tDefence = " + m_deffenceOnStartLevel + "\r\n";
    
        dump += "Total exp for scene = " + SingletonGameObject<GameManager>.Instance.GetExperienceCollector().GetExperience() + "\r\n";


        // The field is overwritten with the experience collector's money. Nothing written during
        // play is kept in it.
        m_totalDenarius = SingletonGameObject<GameManager>.Instance.GetExperienceCollector().GetMoney();
        dump += "Total Denarius for scene = " + m_totalDenarius + "\r\n";

        // Prints either one tab-indented line per bought item or a single "did not buy" line.
        if (m_boughtItems.Count != 0)
        {
            dump += "Bought items in scene:\r\n";
            foreach (var item in m_boughtItems)
            {
                dump += "\t\t" + item.m_name + "\r\n";
            }
        }
        else
        {
            dump += "Player did not buy any items in scene\r\n";
        }

        dump += "Action for which charged experience:\r\n";
        // Activation counts come from the ITriumphLevelActivate callbacks, while use counts come
        // from OnTriumph.
        dump += "\tFirst level triumph activated(" + m_countTriumphFirstLevelActivate + ") and used(" + m_countTriumphFirstLevelUse + ")\r\n";
        dump += "\tSecond level triumph activated(" + m_countTriumphSecondLevelActivate + ") and used(" + m_countTriumphSecondLevelUse + ")\r\n";

        // Per-kind kill, trap, evasion and calorie figures are read from the current session's
        // Statistics by key. Only the combo counts come from this class.
        Statistics stat = SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics();
        dump += "\tLion killed " + stat[StGoodFighting.Key.st_kill_lion] + "\r\n";
        dump += "\tcountSingleKill = " + m_countSingleKill + "\r\n";
        dump += "\tcountDoubleKill = " + m_countDoubleKill + "\r\n";
        dump += "\tcountTripleKill = " + m_countTripleKill + "\r\n";
        dump += "\tcountSingleGore = " + m_countSingleGore + "\r\n";
        dump += "\tcountDoubleGore = " + m_countDoubleGore + "\r\n";
        dump += "\tcountTripleGore = " + m_countTripleGore + "\r\n";
        dump += "\tcountSingleStun = " + m_countSingleStun + "\r\n";
        dump += "\tcountDoubleStun = " + m_countDoubleStun + "\r\n";
        dump += "\tcountTripleStun = " + m_countTripleStun + "\r\n";
        dump += "\tBjark kill = " + stat[StGoodFighting.Key.st_kill_byark] + "\r\n";
        dump += "\tKolhid kill = " + stat[StGoodFighting.Key.st_kill_Kolhid] + "\r\n";
        dump += "\tSpikul kill = " + stat[StGoodFighting.Key.st_kill_Spikula] + "\r\n";
        dump += "\tDruid kill = " + stat[StGoodFighting.Key.st_kill_kaysan] + "\r\n";
        dump += "\tTotal killed with traps = " + stat[StTraps.Key.st_kill_trap_all] + " of them:\r\n";
        dump += "\t\twith fire traps " + stat[StTraps.Key.st_kill_trap_fire_flame] + "\r\n";
        dump += "\t\twith foothold traps " + stat[StTraps.Key.st_kill_trap_foothold] + "\r\n";
        dump += "\t\twith hands of fate traps " + stat[StTraps.Key.st_kill_trap_hands_of_fate] + "\r\n";
        dump += "\t\twith stake of vengence traps " + stat[StTraps.Key.st_kill_trap_stake_of_vengence] + "\r\n";
        dump += "\t\twith vortex traps " + stat[StTraps.Key.st_kill_trap_vortex] +  "\r\n";
        dump += "\tNegotive seconds of crowd " + SingletonManual<CrowdManager>.Instance.GetNegotiveTime() + "\r\n";
        dump += "\tSuccessful evasions " + stat[StGoodFighting.Key.st_evasion] + "\r\n";
        dump += "\tCutters destroyed " + stat[StGoodFighting.Key.st_kill_statue] + "\r\n";
        
        


        dump += "Other Stats:\r\n";
        dump += "\tCalories burned = " + stat[StGeneral.Key.st_calories] + "\r\n";

        // Prints the end type's enum name followed by the level name and the mode.
        dump += m_gameEndType + " on level \"" + m_levelName + "\" in " + (m_isTournament ? "Tournament" : "Story") + " mode";
        
        // A separator line sets this scenario's block apart from the ones before it in the same
        // file.
        dump += "\r\n_________________________________________\r\n";

        SaveDump(dump, "BetaTestStatisticScenes.txt");
    }

    /// <summary>
    /// FileMode.Append creates the file if it is missing and otherwise adds to its end, so one file
    /// collects every scenario's report.
    /// </summary>
    void SaveDump(string dump, string fileName)
    {
        string docsPath = GetMobileDocumentsPath();
        string path = docsPath + "/" + fileName;

        byte[] bytes = new UTF8Encoding().GetBytes(dump);

        FileStream fileStream = new FileStream(path, FileMode.Append);
        fileStream.Write(bytes, 0, bytes.Length);
        fileStream.Close();
    }

    public void OnPause() { m_startPauseTime = DateTime.Now; }
    /// <summary>
    /// Adds the time since the last OnPause to the total. For example, pausing at 10:05:00 and
    /// resuming at 10:07:00 adds two minutes.
    /// </summary>
    public void OnResume() { m_pauseTime = m_pauseTime.Add(DateTime.Now.Subtract(m_startPauseTime)); }

    #region ICrowdListener implementation
    public void OnAddGold(int value) { m_totalGold += value; }
    public void OnSingleKill(Character current, List<Character> targets) { ++m_countSingleKill; }
	public void OnDoubleKill(Character current, List<Character> targets) { ++m_countDoubleKill; }
    public void OnTripleKill(Character current, List<Character> targets) { ++m_countTripleKill; }
    /// <summary>
    /// If both flags are set, only the first-level use is counted, because the else-if skips the
    /// second.
    /// </summary>
    public void OnTriumph(bool firstLevel, bool secondLevel, int points) 
    { 
        if (firstLevel) ++m_countTriumphFirstLevelUse;
        else if (secondLevel) ++m_countTriumphSecondLevelUse;
    }
	public void OnSingleGore(Character current, List<Character> targets) { ++m_countSingleGore; }
	public void OnDoubleGore(Character current, List<Character> targets) { ++m_countDoubleGore; }
	public void OnTripleGore(Character current, List<Character> targets) { ++m_countTripleGore; }
	public void OnSingleStun(Character current, List<Character> targets) { ++m_countSingleStun; }
	public void OnDoubleStun(Character current, List<Character> targets) { ++m_countDoubleStun; }
	public void OnTripleStun(Character current, List<Character> targets) { ++m_countTripleStun; }

    /// <summary>
    /// These empty handlers only satisfy the listener interfaces. Their events are not part of the
    /// report.
    /// </summary>
    public void OnAwardDropped(Weapon dropedItem) { }
	public void OnNegotiveCrowd() { }
	public void OnNegotiveCrowdSecondLeft() { }
	#endregion

    #region IBuyListener implementation
	public void BuyAllHelmetsAndArmors() { }
	#endregion

    #region IMoneyListener implementation
    public void OnRemoveGold(int value)  { }
    public void OnAddDenarius(int value)  { }
    public void OnRemoveDenarius(int value)  { }
	#endregion

    #region IBuyManagerListener implementation
    public void SellMaclerItem(ShopItem item) { }
    public void RepairMaclerItem(ShopItem item) { }
	#endregion

    #region IIGBuy implementation
	public void BuyGold(int sum) { }
	public void BuyDenarius(int sum) { }
	#endregion
	
}
