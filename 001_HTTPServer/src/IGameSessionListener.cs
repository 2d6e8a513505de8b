/// <summary>
/// Callbacks for a session victory and for a lost chain of a given count.
/// </summary>
public interface IGameSessionListener
{
    void OnVictory(VictoryDesc victoryDesc);
    void OnLooseChain(int count);
}
