/// <summary>
/// Callbacks for boss kills, lion kills, ordinary kills and gore, each carrying a descriptor struct
/// or a total.
/// </summary>
public interface IKillSessionListener
{
    void OnKillBoss(KillBossDesc killDesc);
    void OnKillLion(int killTotal);
    void OnKill(KillDesc killTotal);
    void OnGore(GoreDesc goreDesc);
}
