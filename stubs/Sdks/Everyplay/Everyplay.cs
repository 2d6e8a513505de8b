// Stand-in for Everyplay (the Everyplay gameplay video recording and sharing plugin). Recording is
// not supported on this machine: nothing is recorded, shown or uploaded, and no event is raised
// except the failure of a thumbnail load.
using System;
using UnityEngine;

public static class Everyplay
{
    public delegate void ThumbnailLoadReadyDelegate(Texture2D texture);
    public delegate void ThumbnailLoadFailedDelegate(string error);

    public static event Action<bool> ReadyForRecording;
    public static event Action<int> UploadDidStart;
    public static event Action<int, float> UploadDidProgress;
    public static event Action<int> UploadDidComplete;
    public static event Action RecordingStarted;
    public static event Action RecordingStopped;
    public static event Action<string> ThumbnailReadyAtFilePath;

    public static void Initialize()
    {
    }

    public static bool IsSupported()
    {
        return false;
    }

    public static bool IsRecordingSupported()
    {
        return false;
    }

    public static bool IsRecording()
    {
        return false;
    }

    public static void Show()
    {
    }

    public static void ShowSharingModal()
    {
    }

    public static void StartRecording()
    {
    }

    public static void StopRecording()
    {
    }

    public static void PauseRecording()
    {
    }

    public static void ResumeRecording()
    {
    }

    public static void PlayLastRecording()
    {
    }

    public static void TakeThumbnail()
    {
    }

    public static void SetMaxRecordingMinutesLength(int minutes)
    {
    }

    public static void LoadThumbnailFromFilePath(string filePath, ThumbnailLoadReadyDelegate onReady, ThumbnailLoadFailedDelegate onFailed)
    {
        if (onFailed != null)
        {
            onFailed("No recording exists (Everyplay stand-in).");
        }
    }
}
