/// <summary>
/// Callbacks for crowd outcomes: triumph levels with points, dropped awards, and negative-crowd
/// warnings.
/// </summary>
public interface ICrowdListener
{
    void OnTriumph(bool firstLevel, bool secondLevel, int points);
    void OnAwardDropped(Weapon dropedItem);
    void OnNegotiveCrowd();
    void OnNegotiveCrowdSecondLeft();
}
