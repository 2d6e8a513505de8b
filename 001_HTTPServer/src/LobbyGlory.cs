/// <summary>
/// The lobby of the cooperative modes (glory and survival): a PvP lobby, as the game reads every
/// lobby (default names, statistics).
/// </summary>
public class LobbyGlory : LobbyPvP
{
}
