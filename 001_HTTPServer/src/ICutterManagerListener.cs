/// <summary>
/// Callbacks for a cutter being registered with, or removed from, a manager.
/// </summary>
public interface ICutterManagerListener
{
    void OnCutterRegistered(Cutter cutter);
    void OnCutterDeregistered(Cutter cutter);
}
