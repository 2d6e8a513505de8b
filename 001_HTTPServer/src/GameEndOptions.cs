/*
 * Describes how a game ends: an end type (victory, defeat, spare, restart or main menu) plus the
 * Incident event linked to it. EventCollector links its Victory and Defeat options to the
 * incidents of those names and passes the options to GameOverManager when the incident finishes.
 */
using System;
using UnityEngine;

[Serializable]
public class GameEndOptions
{

    public enum EndType
    {
        Victory,
        Defeat,
        Spare,
        Restart,
        MainMenu,
    }

    [SerializeField]
    private Incident m_incident;
    [SerializeField]
    private EndType m_type;

    public GameEndOptions(EndType type)
    {
        m_type = type;
    }

    public EndType GetEndType(){ return m_type;}
    public void SetEndType(EndType type){ m_type = type;}


    public Incident GetIncident(){ return m_incident;}
    public void SetIncident(Incident incident){ m_incident = incident;}


    public bool IsVictory()
    {
        return m_type == EndType.Victory;
    }

    public bool IsDefeat()
    {
        return m_type == EndType.Defeat;
    }

    public bool IsSpare()
    {
        return m_type == EndType.Spare;
    }

    public bool IsRestart()
    {
        return m_type == EndType.Restart;
    }

    public bool IsMainMenu()
    {
        return m_type == EndType.MainMenu;
    }
}
