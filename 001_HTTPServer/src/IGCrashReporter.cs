/*
 * Extends the base crash reporter with game-specific data. It adds a block of device and player
 * details to each report and uploads pending crash log files over HTTP, one at a time. Each file
 * is marked as sent only when the upload callback reports no error. The singleton accessor reuses
 * the base class instance, cast to this type. When LOG_CRASH_ACTIONS is defined, timestamped game
 * actions build up in a list that WriteCrashActions formats as a numbered section.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;

using HTTPServer;

public class IGCrashReporter : CrashReporter
{
  /// <summary>
  /// Timestamped action strings in call order, filled by OnGameAction and read by
  /// WriteCrashActions.
  /// </summary>
  List<string> m_playerActions = new List<string>();
  private static IGCrashReporter m_crinstance;

  public static IGCrashReporter Instance
  {
    get 
    {
      // Caches the base singleton only once it is non-null, so a null result is fetched again on
      // the next call; the cast throws if the base instance is of another type.
      if (m_crinstance == null) 
      {
        m_crinstance = (IGCrashReporter)CrashReporter.Instance;
      }
      return m_crinstance;
    }
  }

  /// <summary>
  /// Because of Conditional, calls to this method are removed at compile time wherever
  /// LOG_CRASH_ACTIONS is not defined, so the list stays empty in those builds.
  /// </summary>
  [Conditional("LOG_CRASH_ACTIONS")]
  public void OnGameAction(string action)
  {
    string stringToAdd = string.Format("{0} : {1}", CurrentTime, action);
    m_playerActions.Add(stringToAdd);
  }

  [Conditional("LOG_CRASH_ACTIONS")]
  public void OnGameAction(string format, params object[] args)
  {
    // Formats first, then passes the result to the single-string overload so it gets the same time
    // prefix.
    string stringToAdd = string.Format(format, args);
    OnGameAction(stringToAdd);
  }

  /// <summary>
  /// Adds the device and player block from GetFullPlayerInfo as one line group in the builder it is
  /// given.
  /// </summary>
  protected override void AppendExtraInformation(StringBuilder builder)
  {
    builder.AppendLine(GetFullPlayerInfo());
  }

  string GetFullPlayerInfo()
  {
    string fullPlayerInfoString = "DeviceInfo:\r\n";

    fullPlayerInfoString += "UTC Time: " + this.CurrentTime + "\r\n";
    fullPlayerInfoString += "GameName: " + InfoHelper.GameName + "\r\n";
    fullPlayerInfoString += "BuildVersion: " + InfoHelper.BundleVersion + "\r\n";
    fullPlayerInfoString += "Language: " + InfoHelper.SystemLanguage + "\r\n";
    fullPlayerInfoString += "OperationSystem: " + InfoHelper.OperationSystem + "\r\n";
    fullPlayerInfoString += "DeviceModel: " + InfoHelper.DeviceModel + "\r\n";
    fullPlayerInfoString += "CPU: " + InfoHelper.CPU + "\r\n";
    // GPU and player-id lookups sit in their own try blocks, so a failure there logs a warning and
    // the rest of the block is still built.
    try
    {
      fullPlayerInfoString += "GPU: " + UnityEngine.SystemInfo.graphicsDeviceName + "\r\n";
    }
    catch (Exception e)
    {
      UnityEngine.Debug.LogWarning("Exception! " + e.ToString());
      fullPlayerInfoString += "GPU: Exception!";
    }

    fullPlayerInfoString += "FreeInternalMemorySize: " + InfoHelper.FreeInternalMemory + "\r\n";
    fullPlayerInfoString += "FreeSystemMemorySize: " + InfoHelper.FreeSystemMemorySize + "\r\n";
    fullPlayerInfoString += "SystemMemory: " + InfoHelper.SystemMemory + "\r\n";
    fullPlayerInfoString += "DeviceID: " + SecurityManager.GetDeviceUniqueIdentifier() + "\r\n";
    fullPlayerInfoString += "StoreType: " + StoreManager.GetStoreType() + "\r\n";
    fullPlayerInfoString += "AdvertisingIdentifier: " + InfoHelper.AdvertisingIdentifier + "\r\n";
    try
    {
      fullPlayerInfoString += "PlayerID: " + Profile.Instance.GetOnlineSetting().PlayerId + "\r\n";
    }
    catch (Exception e)
    {
      UnityEngine.Debug.LogWarning("Exception! " + e.ToString());
      fullPlayerInfoString += "PlayerID: Exception!";
    }
    fullPlayerInfoString += "AndroidID: " + SMInfoHelperAndroid.AndroidID + "\r\n";
    return fullPlayerInfoString;
  }

  protected override void SendCrashLogs(List<string> logPathes)
  {
    // An empty list returns at once and no upload is attempted.
    if (logPathes.Count == 0)
      return;

    // An exception from any file ends the loop in SendByHTTP, so paths after the failing one are
    // not sent in this call.
    try
    {
      SendByHTTP(logPathes);
    }
    catch (Exception e)
    {
      UnityEngine.Debug.LogError("Error while trying to send crash log." + Environment.NewLine + e);
    }
  }

  private void SendByHTTP(List<string> logPathes)
  {
    foreach (string filePath in logPathes)
    {
      SendCrashLog(filePath);
    }
  }

  private void SendCrashLog(string path)
  {
    StringBuilder builder = new StringBuilder();
    builder.Length = 0;
    using (var stream = System.IO.File.OpenRead(path))
    {
      using (var reader = new System.IO.StreamReader(stream))
      {
        // AppendLine rewrites every line ending to Environment.NewLine, and the last line gets one
        // too.
        while (reader.EndOfStream == false)
          builder.AppendLine(reader.ReadLine());
      }
    }
    // -1 is sent as the player id when the profile lookup throws.
    int playerId = -1;
    try
    {
      playerId = Profile.Instance.GetOnlineSetting().PlayerId;
    }
    catch (Exception e)
    {
      UnityEngine.Debug.LogWarning("Exception in CrashReporter: " + e.ToString());
    }
    // The path is passed along so the callback knows which file the upload result belongs to.
    Misc.SendCrashLog(OnCrashLogSended, builder.ToString(), playerId, path);
  }

  private void OnCrashLogSended(Error error, string path)
  {
    // Any error leaves the file unmarked; only Error.None marks it as sent.
    if (error != Error.None)
      return;

    MarkCrashLogAsSended(path);
  }

  [Conditional("LOG_CRASH_ACTIONS")]
  private void WriteCrashActions(StringBuilder builder)
  {
    try
    {
      builder.AppendLine().AppendLine("Player actions:");
      // With an empty list the header is followed by "No actions detected", and the loop then adds
      // nothing.
      if (m_playerActions.Count == 0)
      {
        builder.AppendLine("No actions detected");
      }
      for (int actionIndex = 0; actionIndex < m_playerActions.Count; actionIndex++)
      {
        string action = m_playerActions[actionIndex];
        // Numbers start at 1, so two actions become "1) ..." and "2) ...".
        builder.AppendLine(string.Format("{0}) {1}", actionIndex + 1, action));
      }
    }
    catch (Exception e)
    {
      UnityEngine.Debug.LogError("Error occurred while logging game actions" + Environment.NewLine + e);
    }
  }
}
