/// <summary>
/// Counters of victories by condition and game mode, handed by value to victory listeners.
/// </summary>
public struct VictoryDesc
{
    public int m_withHandfight;
    public int m_withNoEnemiesHarmed;
    public int m_inStandartMode;
    public int m_inStandartTimeMode;
    public int m_inStoneCutterMode;
    public int m_inStoneCutterTimeMode;
    public int m_withNoBlockUsed;
    public int m_withNoSuperHit;
}
