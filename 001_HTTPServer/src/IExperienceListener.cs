/// <summary>
/// Callback for reaching a new experience level, passing that level.
/// </summary>
public interface IExperienceListener
{
    void OnLevelUp(int level);
}
