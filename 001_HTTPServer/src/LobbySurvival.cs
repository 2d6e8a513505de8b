/// <summary>
/// The survival host's lobby: the cooperative lobby, as the survival clients keep it too.
/// </summary>
public class LobbySurvival : LobbyGlory
{
}
