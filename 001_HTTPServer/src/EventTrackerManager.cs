using UnityEngine;

/// <summary>
/// Tracks game events for analytics; BuildLoader starts it once at boot.
/// </summary>
public class EventTrackerManager : Singleton<EventTrackerManager>
{
    protected override void Init()
    {
        base.Init();
        Debug.Log("EventTrackerManager: started");
    }
}
