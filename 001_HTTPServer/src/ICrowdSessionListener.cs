/// <summary>
/// Callback for glory, with a tear count and a second-level flag.
/// </summary>
public interface ICrowdSessionListener
{
    void OnGlory(int tearCount, bool isSecondLevel);
}
