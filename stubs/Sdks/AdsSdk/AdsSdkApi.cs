// Stand-in for the calls and events of the advertising network plugin (AdsSdk.sdk). The network
// has no advertisement to give: nothing is ever ready, and a fullscreen load answers "no ad"
// through Fullscreen_OnBannerNoAd, so the game falls back to its own advertisement. Records nothing.
using System;

public class AdsSdkApi
{
    public event Action Video_OnBannerLoaded;
    public event Action Video_OnBannerClose;
    public event Action Video_OnBannerLoadError;
    public event Action Video_OnBannerOpen;
    public event Action Video_OnVideoCompleted;
    public event Action Video_OnVideoStarted;

    public event Action Fullscreen_OnBannerLoaded;
    public event Action Fullscreen_OnBannerLoadError;
    public event Action Fullscreen_OnBannerNoAd;
    public event Action Fullscreen_OnBannerClick;
    public event Action Fullscreen_OnBannerClose;

    public event Action Top_OnBannerLoaded;
    public event Action Top_OnBannerLoadError;
    public event Action Top_OnBannerNoAd;
    public event Action Top_OnBannerClick;

    public event Action Bottom_OnBannerLoaded;
    public event Action Bottom_OnBannerLoadError;
    public event Action Bottom_OnBannerNoAd;
    public event Action Bottom_OnBannerClick;

    private bool m_initialized;

    public void Init(string serverUrl, bool testMode)
    {
        m_initialized = true;
    }

    public bool FullscreenIsReady()
    {
        return false;
    }

    public bool VideoIsReady()
    {
        return false;
    }

    public void LoadFullscreen()
    {
        Action handler = m_initialized ? Fullscreen_OnBannerNoAd : Fullscreen_OnBannerLoadError;
        if (handler != null)
        {
            handler();
        }
    }

    public void ShowFullscreen()
    {
        if (Fullscreen_OnBannerLoadError != null)
        {
            Fullscreen_OnBannerLoadError();
        }
    }
}
