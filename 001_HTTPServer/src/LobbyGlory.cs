/// <summary>
/// The lobby of the cooperative modes (glory and survival): the players and nothing more.
/// </summary>
public class LobbyGlory : LobbyBase
{
}
