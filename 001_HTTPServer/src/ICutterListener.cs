/// <summary>
/// Callback notified when a given cutter breaks.
/// </summary>
public interface ICutterListener
{
    void OnCutterBroken(Cutter cutter);
}
