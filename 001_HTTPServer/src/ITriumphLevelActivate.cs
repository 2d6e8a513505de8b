/// <summary>
/// Callbacks for activating the first or the second triumph level.
/// </summary>
public interface ITriumphLevelActivate
{
    void OnTriumphFirstLevelActivate();
    void OnTriumphSecondLevelActivate();
}
