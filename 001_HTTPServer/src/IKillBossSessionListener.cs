/// <summary>
/// Per-boss kill callbacks, each given a death count.
/// </summary>
public interface IKillBossSessionListener 
{
    void OnKillBossDruid(int countDeath);
    void OnKillBossBerserker(int countDeath);
    void OnKillBossKolhid(int countDeath);
    void OnKillBossSpicul(int countDeath);
}
