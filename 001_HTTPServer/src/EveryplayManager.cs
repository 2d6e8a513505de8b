/*
 * Wraps the static Everyplay recording API behind a singleton. Init initializes Everyplay and
 * subscribes to its events, and DeInit unsubscribes in reverse order. Two handlers cache state for
 * later calls: ReadyForRecording sets the flag read by IsRecordingAvailable, and
 * ThumbnailReadyAtFilePath stores the path LoadThumbnail uses. The remaining methods pass straight
 * through to Everyplay.
 */
using System.Diagnostics;

using UnityEngine;

public class EveryplayManager : Singleton<EveryplayManager>
{
    /// <summary>
    /// Last readiness value reported by the ReadyForRecording event; false until that event fires.
    /// </summary>
    private bool m_isRecordingAvailable;

    /// <summary>
    /// Path from the last ThumbnailReadyAtFilePath event; null until one arrives.
    /// </summary>
    private string m_thumbnailFilePath;

    /// <summary>
    /// Set by StartRecording; Init is the only place that resets it to false.
    /// </summary>
    private bool m_isVideoPresent;
    /// <summary>
    /// Calls to this method are omitted unless the DEBUG_EVERYPLAY_MANAGER symbol is defined.
    /// </summary>
    [Conditional("DEBUG_EVERYPLAY_MANAGER")]
    [DebuggerStepThrough]
    private void Log(string message)
    {
    }

    public bool IsRecordingAvailable()
    {
        return this.m_isRecordingAvailable;
    }

    public bool IsRecordingSupported()
    {
        // Both the recording check and the general support check must pass.
        bool supported = Everyplay.IsRecordingSupported() && Everyplay.IsSupported();

        return supported;
    }

    public bool IsRecording()
    {
        return Everyplay.IsRecording();
    }

    public bool IsVideoPresent()
    {
        return this.m_isVideoPresent;
    }

    public void ShowEveryplay()
    {
        Everyplay.Show();
    }

    public void StartRecording()
    {
        Everyplay.StartRecording();
        // Records whether this recording can produce a video, from support and the readiness
        // cached at call time.
        m_isVideoPresent = IsRecordingSupported() && IsRecordingAvailable();
    }

    public void StopRecording()
    {
        Everyplay.StopRecording();
    }

    public void PauseRecording()
    {
        Everyplay.PauseRecording();
    }

    public void ResumeRecording()
    {
        Everyplay.ResumeRecording();
    }

    public void PlayLastRecording()
    {
        Everyplay.PlayLastRecording();
    }

    public void TakeThumbnail()
    {
        Everyplay.TakeThumbnail();
    }

    public void ShowSharingModal()
    {
        Everyplay.ShowSharingModal();
    }

    public void LoadThumbnail()
    {
        // Uses the path cached from the last ThumbnailReadyAtFilePath event and reports the result
        // to OnThumbnailSuccess or OnThumbnailError.
        Everyplay.LoadThumbnailFromFilePath(this.m_thumbnailFilePath, new Everyplay.ThumbnailLoadReadyDelegate(this.OnThumbnailSuccess), new Everyplay.ThumbnailLoadFailedDelegate(this.OnThumbnailError));
    }

    public void SetMaximumRecordingLength(int minutes)
    {
        Everyplay.SetMaxRecordingMinutesLength(minutes);
    }

    protected override void Init()
    {
        base.Init();

        // Cleared before subscribing, so a fresh instance reports no video.
        m_isVideoPresent = false;
        Everyplay.Initialize();
        Everyplay.ReadyForRecording += OnReadyForRecording;
        Everyplay.UploadDidStart += OnUploadDidStart;
        Everyplay.UploadDidProgress += OnUploadDidProgress;
        Everyplay.UploadDidComplete += OnUploadDidComplete;
        Everyplay.RecordingStarted += OnRecordingStarted;
        Everyplay.RecordingStopped += OnRecordingStopped;
        Everyplay.ThumbnailReadyAtFilePath += OnThumbnailReadyAtFilePath;
    }

    protected override void DeInit()
    {
        Everyplay.ThumbnailReadyAtFilePath -= OnThumbnailReadyAtFilePath;
        Everyplay.RecordingStopped -= OnRecordingStopped;
        Everyplay.RecordingStarted -= OnRecordingStarted;
        Everyplay.UploadDidComplete -= OnUploadDidComplete;
        Everyplay.UploadDidProgress -= OnUploadDidProgress;
        Everyplay.UploadDidStart -= OnUploadDidStart;
        Everyplay.ReadyForRecording -= OnReadyForRecording;
        base.DeInit();
    }

    private void OnReadyForRecording(bool isReady)
    {
        this.m_isRecordingAvailable = isReady;
    }

    private void OnUploadDidStart(int videoId)
    {
    }

    private void OnUploadDidProgress(int videoId, float progress)
    {
    }

    private void OnUploadDidComplete(int videoId)
    {
    }

    private void OnRecordingStarted()
    {
    }

    private void OnRecordingStopped()
    {
    }

    private void OnThumbnailReadyAtFilePath(string path)
    {
        this.m_thumbnailFilePath = path;
    }

    private void OnThumbnailSuccess(Texture2D texture)
    {
        if (texture != null)
        {
        }
    }

    private void OnThumbnailError(string error)
    {
    }
}
