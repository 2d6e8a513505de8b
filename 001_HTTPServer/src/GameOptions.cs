/*
 * Serializable bundle of per-level settings: game type, area level, maximum opponent count,
 * whether bribing is allowed, and the sunshaft colour and caster transform. It only stores these
 * values behind getters and setters, and EventCollector keeps one as its game-begin options.
 */
using System;
using UnityEngine;

[Serializable]
public class GameOptions
{
    [Serializable]
    public enum GameType
    {
        Standart,
        StandartTime,
        StoneCutter,
        StoneCutterTime,
        MPTSSurvival,
        MPTSGlory,
        MPRTSurival,
        MPRTGlory,
		MPRTPvP,
    }

	[SerializeField]
    private Color		m_sunshaftColour;
	[SerializeField]
	private Transform	m_sunshaftCaster;
    [SerializeField]
    private GameType    m_gameType;
    [SerializeField]
    private int         m_areaLevel;
    /// <summary>
    /// 3 opponents and allowed bribing are only defaults for new instances; serialized scene data
    /// overrides them.
    /// </summary>
    [SerializeField]
    private int         m_maxOpps = 3;
    [SerializeField]
    private bool        m_allowBribe = true;
    
	public GameType GetGameType(){ return m_gameType;}
	public void SetGameType(GameType val){ m_gameType = val;}

    public int GetAreaLevel() { return m_areaLevel;}
    public void SetAreaLevel(int val) { m_areaLevel = val;}

    public int GetMaxOpponents() { return m_maxOpps;}
    public void SetMaxOpponents(int max) { m_maxOpps = max;}

    public bool GetAllowBribe() { return m_allowBribe;}
    public void SetAllowBribe(bool val) { m_allowBribe = val;}

	public Color GetSunshaftColour(){ return m_sunshaftColour;}
	public void SetSunshaftColour(Color val){ m_sunshaftColour = val;}
	
	public Transform GetSunshaftCaster(){ return m_sunshaftCaster;}
	public void SetSunshaftCaster(Transform val){ m_sunshaftCaster = val;}
}
