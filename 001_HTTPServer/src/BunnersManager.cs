using System;
using UnityEngine;

/// <summary>
/// Advertisements between screens through the ad network plugin. ShowAds with a callback shows a
/// fullscreen ad when one is ready and runs the callback once it is closed; when none is ready (or
/// the game is paused, or only a banner was asked for) the callback runs at once. A request that
/// finds no ad loads the next one.
/// </summary>
public class BunnersManager : Singleton<BunnersManager>
{
    private AdsSdk m_adsSdk;
    private Action m_onClosed;
    private bool m_isPaused = false;

    protected override void Init()
    {
        base.Init();
        GameObject obj = new GameObject(typeof(BunnersManager).Name);
        m_adsSdk = obj.AddComponent<AdsSdk>();
        UnityEngine.Object.DontDestroyOnLoad(obj);

        m_adsSdk.sdk.Fullscreen_OnBannerClose += OnFullscreenFinished;
        m_adsSdk.sdk.Fullscreen_OnBannerLoadError += OnFullscreenFinished;
        m_adsSdk.sdk.Fullscreen_OnBannerNoAd += OnFullscreenFinished;
        m_adsSdk.sdk.Init(string.Empty, false);
    }

    protected override void DeInit()
    {
        if (m_adsSdk != null)
        {
            UnityEngine.Object.Destroy(m_adsSdk.gameObject);
            m_adsSdk = null;
        }
        base.DeInit();
    }

    public void ShowAds(Action onClosed, bool bannerOnly)
    {
        if (bannerOnly || m_isPaused || !m_adsSdk.sdk.FullscreenIsReady())
        {
            if (!bannerOnly && !m_isPaused)
            {
                m_adsSdk.sdk.LoadFullscreen();
            }
            onClosed.SafeInvoke();
            return;
        }
        m_onClosed = onClosed;
        m_adsSdk.sdk.ShowFullscreen();
    }

    public void OnPause(bool pause)
    {
        m_isPaused = pause;
    }

    private void OnFullscreenFinished()
    {
        Action onClosed = m_onClosed;
        m_onClosed = null;
        onClosed.SafeInvoke();
    }
}
