using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads levels. It tells the old level it is going (EventLevelUnload), passes through the empty
/// scene (EventStartLoadingEmptyScene), loads the asked level and tells when it is there
/// (EventLevelLoad). Up to two numbers travel with a load for the next scene to read (GetParam),
/// e.g. the panel the main menu opens on. The splash shows while loading.
/// </summary>
public class LoadingScreen : SingletonGameObject<LoadingScreen>
{
    public const string EmptySceneName = "Empty";

    public event Action<string> EventLevelLoad;
    public event Action EventLevelUnload;
    public event Action EventStartLoadingEmptyScene;

    [SerializeField]
    private Texture2D m_splash;

    private bool m_isLoading = false;
    private bool m_showSplash = false;
    private string m_levelName;
    private readonly int[] m_params = new int[2];
    private readonly Queue<string> m_pendingLevels = new Queue<string>();
    private string m_loadedLevel;

    public bool IsLoading()
    {
        return m_isLoading;
    }

    public bool IsSplashShown()
    {
        return m_isLoading && m_showSplash;
    }

    public int GetParam(int index)
    {
        return index >= 0 && index < m_params.Length ? m_params[index] : 0;
    }

    public void Load(string levelName, bool showSplash = true, int param0 = 0, int param1 = 0)
    {
        if (m_isLoading)
        {
            Debug.LogWarning("LoadingScreen: " + levelName + " asked while " + m_levelName + " loads");
            return;
        }
        m_isLoading = true;
        m_showSplash = showSplash;
        m_levelName = levelName;
        m_params[0] = param0;
        m_params[1] = param1;

        EventLevelUnload.SafeInvoke();
        EventStartLoadingEmptyScene.SafeInvoke();
        m_pendingLevels.Clear();
        m_pendingLevels.Enqueue(EmptySceneName);
        m_pendingLevels.Enqueue(levelName);
        Application.LoadLevel(EmptySceneName);
    }

    /// <summary>
    /// The empty scene is in: the asked level loads next. The asked level is in: the load ends in
    /// the next frame, once the level's objects have started (MainManager hands over its managers
    /// in Start).
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        if (!m_isLoading || m_pendingLevels.Count == 0)
        {
            return;
        }
        string loaded = m_pendingLevels.Dequeue();
        if (m_pendingLevels.Count > 0)
        {
            Application.LoadLevel(m_pendingLevels.Peek());
            return;
        }
        m_loadedLevel = loaded;
    }

    public void Update()
    {
        if (m_loadedLevel == null)
        {
            return;
        }
        string loaded = m_loadedLevel;
        m_loadedLevel = null;
        m_isLoading = false;
        EventLevelLoad.SafeInvoke(loaded);
    }

    public void OnGUI()
    {
        if (IsSplashShown() && m_splash != null)
        {
            GUI.DrawTexture(Util.GetScreenRect(), m_splash);
        }
    }
}
