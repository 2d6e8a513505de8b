// Stand-in for the Samsung Chord SDK's native callback object: a hidden component that hands the
// queued channel events to the game once a frame, as the SDK does on the main loop.
using UnityEngine;

public class ChordDispatcher : MonoBehaviour
{
    private static ChordDispatcher sm_instance;

    internal static void Ensure()
    {
        if (sm_instance != null)
        {
            return;
        }

        var go = new GameObject("ChordManager");
        Object.DontDestroyOnLoad(go);
        sm_instance = go.AddComponent<ChordDispatcher>();
    }

    private void Update()
    {
        ChordChannel.DeliverPending();
    }
}
