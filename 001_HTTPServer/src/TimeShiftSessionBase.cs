/*
 * Shared base for the two time-shift session modes. OnGameBegin loads the opponent's recorded
 * timeline, starts the player's collector and begins tracking weapons that the WeaponManager
 * reports as dropped; OnGameEnd records the result in the profile, raises EventSessionEnded and
 * reverses those steps. While started, Tick counts down each dropped weapon and destroys it when
 * its time runs out, unless it was picked up in the meantime. Subclasses must set OpponentTimeLine
 * and PlayerTimeLine before OnGameBegin, since both are used without null checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class TimeShiftSessionBase
{
    public GameManager.LevelType LevelType{get; set;}
    public TimeShiftManager.GameMode GameMode{get; private set;}
    public Action<int> EventNewBestScore;
    public event Action<List<Trophy>> EventTrophiesLevelUp;
    public Action EventSessionEnded;
    public TimeShiftTimeLineController OpponentTimeLine{get; protected set;}
    public TimeShiftTimeLineCollector PlayerTimeLine{get; protected set;}
    public bool IsStarted{get{return m_isStarted;} set {m_isStarted = value;}}
    public StartWavesAction CurWaveAction {get; protected set;}

    [SerializeField]
    protected string[] m_scenes;
    bool m_isStarted = false;

    public abstract string GetCurSceneName();

    public TimeShiftSessionBase(TimeShiftManager.GameMode gameMode)
    {
        GameMode = gameMode;
    }    

    public virtual void Init()
    {        
    }

    public virtual void DeInit()
    {    
    }

    /// <summary>
    /// Subscribes to weapon drops on every call, so each begin must be followed by OnGameEnd or the
    /// handler is registered twice.
    /// </summary>
    public virtual void OnGameBegin(GameOptions options, TimeShiftOpponent opp)
    {
        OpponentTimeLine.Init(opp.TimeLine);
        PlayerTimeLine.Init();
        m_isStarted = true;        
        SingletonManual<WeaponManager>.Instance.EventWeaponDropped += OnWeaponDropped;
    }

    /// <summary>
    /// Records PlayerTimeLine.CurScore in the profile before the timelines are de-initialized.
    /// </summary>
    public virtual void OnGameEnd(GameEndOptions options)
    {
        SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().EndBattle(SingletonGameObject<TimeShiftManager>.Instance.Opponent, PlayerTimeLine.CurScore, GameMode);
        EventSessionEnded.SafeInvoke();
        SingletonManual<WeaponManager>.Instance.EventWeaponDropped -= OnWeaponDropped;
        PlayerTimeLine.DeInit();
        OpponentTimeLine.DeInit();
        m_isStarted = false;
    }
        

    public class WeaponTimer
    {
        public Weapon m_weapon;
        /// <summary>
        /// Default only; OnWeaponDropped overwrites it with the manager's configured timer.
        /// </summary>
        public float m_timeLeft = 5.0f;
    }

    List<WeaponTimer> m_droppedWeapons = new List<WeaponTimer>();

    /// <summary>
    /// After each removal inside the forward loop, i-- keeps the element that shifted into slot i
    /// from being skipped. Example: with a 5-second timer and ticks of 0.5, a weapon still unowned
    /// after 10 ticks reaches 0 and is handled below.
    /// </summary>
    public virtual void Tick(float delta)
    {
        for(int i = 0; i < m_droppedWeapons.Count; ++i)
        {
            WeaponTimer weaponTimer = m_droppedWeapons[i];
            weaponTimer.m_timeLeft -= delta;
            // A weapon that has been picked up again is only dropped from tracking and keeps
            // existing.
            if(weaponTimer.m_weapon.GetOwner() != null)
            {
                m_droppedWeapons.Remove(weaponTimer);
                i--;
            }
            else if(weaponTimer.m_timeLeft <= 0)
            {
                if(weaponTimer.m_weapon != null && weaponTimer.m_weapon.GetOwner() == null)
                {                    
                    // && binds tighter than ||, so the weapon is destroyed if the player is in
                    // neither take-up-arms state, or if it is not the weapon nearest the player; a
                    // weapon the player is picking up right now is spared.
                    if(SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().State(CharacterStateControllerHuman.Action.TakeUpArms) == 0 &&
                        SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().State(CharacterStateControllerHuman.Action.TakeUpDblArms) == 0 ||
                        weaponTimer.m_weapon != SingletonManual<WeaponManager>.Instance.GetNearestWeapon(SingletonManual<CharacterManager>.Instance.GetPlayer()) )
                        SingletonManual<WeaponManager>.Instance.DestroyWeapon(weaponTimer.m_weapon, true, false);
                }
                // Removed whether or not it was destroyed, so a spared weapon is not checked
                // again.
                m_droppedWeapons.Remove(weaponTimer);
                i--;
            }
        }
    }

    private void OnWeaponDropped(Weapon weapon)
    {
        WeaponTimer weaponTimer = new WeaponTimer();        
        weaponTimer.m_weapon = weapon;
        weaponTimer.m_timeLeft = SingletonGameObject<TimeShiftManager>.Instance.GetWeaponDestroingTimer();
        m_droppedWeapons.Add(weaponTimer); 
    }

    /// <summary>
    /// Callback for a hall-of-fame request: on success, any trophies that levelled up are
    /// announced, and the waiting indicator is switched off even when the request failed.
    /// </summary>
    protected void OnGetHallOfFameProgress(HTTPServer.Error error, HallOfFameParsingItem res)
    {
        if(error == HTTPServer.Error.None)
        {            
            List<Trophy> trophyList = SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().SetHallOfFameProgress(res, false);            
            if(trophyList != null && trophyList.Count > 0)
            {
                EventTrophiesLevelUp.SafeInvoke(trophyList);
            }
        }
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
    }
}
