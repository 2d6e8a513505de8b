/// <summary>
/// What a PvP lobby knows of one player: ids, name, platform, hall of fame standing and the
/// match's score and wins.
/// </summary>
public class PlayerStatisticPVP
{
    /// <summary>
    /// The player's id in the session.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// The player's account id on the game's server.
    /// </summary>
    public int MpuId { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// The platform name as Application.platform gives it.
    /// </summary>
    public string Platform { get; set; }

    public int FamePoints { get; set; }

    /// <summary>
    /// The hall of fame level; 0 shows no level.
    /// </summary>
    public int AOFLevel { get; set; }

    public int Score { get; set; }

    public int Wins { get; set; }

    public PlayerStatisticPVP()
    {
        Name = string.Empty;
        Platform = string.Empty;
    }

    public PlayerStatisticPVP(int id, int mpuId, string name, string platform, int famePoints, int aofLevel)
    {
        Id = id;
        MpuId = mpuId;
        Name = name ?? string.Empty;
        Platform = platform ?? string.Empty;
        FamePoints = famePoints;
        AOFLevel = aofLevel;
    }

    public override string ToString()
    {
        return Name + " (" + Id + "): score " + Score + ", wins " + Wins;
    }
}
