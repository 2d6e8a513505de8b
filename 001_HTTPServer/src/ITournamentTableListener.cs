/// <summary>
/// Callback for a level being chosen in the tournament table.
/// </summary>
public interface ITournamentTableListener
{
    void OnLevelChoosed(int level);
}
