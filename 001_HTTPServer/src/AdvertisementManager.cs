/*
 * Shows an advertisement at a pause or result place and calls a stored callback when it closes.
 * ShowAdvertisement first asks IsSkipAdvertisement, which may wait for a server answer and then
 * call ShowAdvertisement again. If ads are not skipped, the ad source is chosen: a built-in
 * texture when offline, a one-time server check of plugin versus server ads, then the SDK
 * fullscreen banner or a server texture. The built-in and server paths show the ad through
 * ActionsScreen, and Draw must be called each frame to render them. Every path ends in
 * OnAdvertisementClosed, which clears IsAdvertisementShowing and calls the callback once. Load and
 * SDK failures fall back to the built-in ad.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Diagnostics;
using HTTPServer;

public class AdvertisementManager : SingletonGameObject<AdvertisementManager>
{
    /// <summary>
    /// Resources path of the texture used by the built-in advertisement.
    /// </summary>
    [SerializeField]
    [ResourcesPath(typeof(Texture2D))]
    private string m_adsBackgroundPath;

    /// <summary> Объект SDK </summary>
    private AdsSdk m_adsSdk;

    /// <summary> Получен ответ от сервера </summary>
    private bool m_isServerAnswer;

    /// <summary>
    /// Place passed to the last ShowAdvertisement call. Asynchronous callbacks read it later to
    /// build ids and to retry the show.
    /// </summary>
    private AdsPlace m_currentPlace = AdsPlace.PauseMenu;
    /// <summary>
    /// Source of the ad now on screen. Draw reads it to decide whether ActionsScreen must render
    /// it.
    /// </summary>
    private AdsType m_currentType = AdsType.Inner;

    /// <summary> Использовать плагин для рекламы (Иначе отображается реклама с сервера) </summary>
    private bool m_isPluginAdvertising;
    
    /// <summary> Callback при закрытии рекламы </summary>
    private Action m_callback;

    /// <summary> Показана ли реклама </summary>
    public bool IsAdvertisementShowing
    {
        get; private set;
    }

    public enum AdsPlace
    {
        PauseMenu,
        ResultScreen
    }

    private enum AdsType
    {
        Inner,
        ExternalServer,
        ExternalPlugin
    }
	
	[Conditional("DEBUG_ADVERTISEMENT_MANAGER")]
	private void Log(string message)
	{
		DebugUtils.Log(message);
	}
	
    /// <summary>
    /// Creates the SDK component on its own GameObject that survives scene loads, then sets its
    /// placement ids. Its event handlers are attached before the SDK's own Init call, which comes
    /// last.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        Type sdkType = typeof(AdsSdk);
        GameObject obj = new GameObject(sdkType.Name);
        m_adsSdk = obj.AddComponent(sdkType) as AdsSdk;
        DontDestroyOnLoad(obj);

        m_adsSdk.AndroidBottomPlaceId = "<ANDROID_BANNER_PLACE_ID>";
        m_adsSdk.AndroidFullscreenPlaceId = "<ANDROID_FULLSCREEN_PLACE_ID>";
        m_adsSdk.AndroidTopPlaceId = "<ANDROID_BANNER_PLACE_ID>";
        m_adsSdk.AndroidVideoPlaceId = "<ANDROID_VIDEO_PLACE_ID>";
        m_adsSdk.IOsBottomPlaceId = "<IOS_BANNER_PLACE_ID>";
        m_adsSdk.IOsFullscreenPlaceId = "<IOS_FULLSCREEN_PLACE_ID>";
        m_adsSdk.IOsTopPlaceId = "<IOS_BANNER_PLACE_ID>";
        m_adsSdk.IOsVideoPlaceId = "<IOS_VIDEO_PLACE_ID>";

        m_adsSdk.sdk.Video_OnBannerLoaded += OnVideoBannerLoaded;
        m_adsSdk.sdk.Video_OnBannerClose += OnVideoBannerClosed;
        m_adsSdk.sdk.Video_OnBannerLoadError += OnVideoBannerLoadError;
        m_adsSdk.sdk.Video_OnBannerOpen += OnVideoBannerOpen;
        m_adsSdk.sdk.Video_OnVideoCompleted += OnVideoCompleted;
        m_adsSdk.sdk.Video_OnVideoStarted += OnVideoStarted;

        m_adsSdk.sdk.Fullscreen_OnBannerLoaded += OnFullscreenBannerLoaded;
        m_adsSdk.sdk.Fullscreen_OnBannerLoadError += OnFullscreenBannerLoadError;
        m_adsSdk.sdk.Fullscreen_OnBannerNoAd += OnFullscreenBannerNoAd;
        m_adsSdk.sdk.Fullscreen_OnBannerClick += OnFullscreenBannerClick;
        m_adsSdk.sdk.Fullscreen_OnBannerClose += OnFullscreenBannerClosed;

        m_adsSdk.sdk.Top_OnBannerLoaded += OnTopBannerLoaded;
        m_adsSdk.sdk.Top_OnBannerLoadError += OnTopBannerLoadError;
        m_adsSdk.sdk.Top_OnBannerNoAd += OnTopBannerNoAd;
        m_adsSdk.sdk.Top_OnBannerClick += OnTopBannerClick;

        m_adsSdk.sdk.Bottom_OnBannerLoaded += OnBottomBannerLoaded;
        m_adsSdk.sdk.Bottom_OnBannerLoadError += OnBottomBannerLoadError;
        m_adsSdk.sdk.Bottom_OnBannerNoAd += OnBottomBannerNoAd;
        m_adsSdk.sdk.Bottom_OnBannerClick += OnBottomBannerClick;
        m_adsSdk.sdk.Init("https://api.moneytapp.com", false);
    }

    /// <summary>
    /// Destroys the SDK GameObject created in Init before the base teardown runs.
    /// </summary>
    protected override void DeInit()
    {
        Destroy(m_adsSdk.gameObject);
        m_adsSdk = null;
        base.DeInit();
    }

    public void Draw()
    {
        if (IsAdvertisementShowing)
        {
            // Only the built-in and server ads render through ActionsScreen. Plugin ads are shown
            // by the SDK itself.
            if (m_currentType == AdsType.Inner || m_currentType == AdsType.ExternalServer)
            {
                ActionsScreen.Instance.Draw();
            }
        }
    }

    /// <summary> Показать рекламу в указанном месте </summary>
    public void ShowAdvertisement(AdsPlace place)
    {
        m_currentPlace = place;

        // null means an asynchronous server query is still running, and its callback will call
        // this method again. true means ads are off, so the close path runs at once.
        bool? success = IsSkipAdvertisement();
        
        if (!success.HasValue)
        {
            return;
        }
        
        if (success.Value)
        {
            OnAdvertisementClosed();
            return;
        }

        // When offline, the built-in ad is shown. If the plugin-or-server choice has not been
        // fetched yet, it is fetched first. Otherwise the cached choice is used.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowInternalAdvertisement();
        }
        else if (!m_isServerAnswer)
        {
            CheckAdvertisementType();
        }
        else
        {
            ShowExternalAdvertisement();
        }
    }

    /// <summary> Показать рекламу в указанном месте с callback-ом </summary>
    public void ShowAdvertisement(AdsPlace place, bool skipAds, Action callback)
    {
        // With skipAds set, the callback runs immediately and no state is touched. Otherwise it is
        // stored and later called by OnAdvertisementClosed.
        if (skipAds)
        {
            callback.SafeInvoke();
        }
        else
        {
            m_callback = callback;
            ShowAdvertisement(place);
        }
    }

    /// <summary> Отобразить встроенную рекламу </summary>
    private void ShowInternalAdvertisement()
    {
        m_currentType = AdsType.Inner;

        ActionsScreen.Instance.ResetShowed();
        WaitingManager.Instance.SetActive(true);
        StartCoroutine(ShowInternalAdvertisementAsync());

        IsAdvertisementShowing = true;
        LogAdvertisementShow(m_currentPlace, AdsType.Inner);
    }

    /// <summary>
    /// Builds the built-in ad once the wait is over. The ad's id comes from the current place and
    /// the Inner type, and it ends one hour from now. The description is set as the profile's
    /// current advertisement only around the Show call and is cleared right after it.
    /// </summary>
    private IEnumerator ShowInternalAdvertisementAsync()
    {
        // Ждем 30 кадров пока подготовится сцена экрана (выравнивание кнопок и прочее)
        for (int i = 0; i < 30; ++i)
        {
            yield return 0;
        }

        WaitingManager.Instance.SetActive(false);
        AdvertisementDesc advDesc = new AdvertisementDesc(GetAdvertisementId(m_currentPlace, AdsType.Inner));
        advDesc.EndTime = DateTime.Now.AddHours(1);
        advDesc.AdvertisementTexture = Resources.Load<Texture2D>(m_adsBackgroundPath);
        advDesc.LocalizedTitle = string.Empty;
        advDesc.LocalizedDescription = string.Empty;
        advDesc.LinkToResource = string.Empty;

        Profile.Instance.SetCurrentAdvertisement(advDesc);
        // Subscribed on every show. OnActionScreensClosed removes it again so it does not fire
        // more than once.
        ActionsScreen.Instance.EventScreenClosed += OnActionScreensClosed;
        ActionsScreen.Instance.Show(OnActionScreensClicked);
        Profile.Instance.SetCurrentAdvertisement(null);
    }

    /// <summary> Отобразить внешнюю рекламу </summary>
    private void ShowExternalAdvertisement()
    {
        if (m_isPluginAdvertising)
        {
            ShowPluginAdvertisement();
        }
        else
        {
            ShowServerAdvertisement();
        }
    }

    /// <summary>
    /// Shows the fullscreen banner now if the SDK has one ready. Otherwise it starts a load, and
    /// OnFullscreenBannerLoaded, OnFullscreenBannerLoadError or OnFullscreenBannerNoAd continue
    /// from there.
    /// </summary>
    private void ShowPluginAdvertisement()
    {
        LogAdvertisementShow(m_currentPlace, AdsType.ExternalPlugin);

        if (m_adsSdk.sdk.FullscreenIsReady())
        {
            WaitingManager.Instance.SetActive(false);
            ShowPluginFullscreenAdvertisement();
        }
        else
        {
            WaitingManager.Instance.SetActive(true);
            m_adsSdk.sdk.LoadFullscreen();
        }
    }

    private void ShowPluginFullscreenAdvertisement()
    {
        m_currentType = AdsType.ExternalPlugin;
        IsAdvertisementShowing = true;
        m_adsSdk.sdk.ShowFullscreen();
    }

    /// <summary>
    /// Fetches a texture, link and ad id from the server. On error it falls back to the built-in
    /// ad. On success it shows the ad the same way as the built-in path, using the server texture
    /// and the server ad id in the id.
    /// </summary>
    private void ShowServerAdvertisement()
    {
        WaitingManager.Instance.SetActive(true);
        Misc.LoadServerAdvertisement((error, texture, url, adsId) =>
        {
            WaitingManager.Instance.SetActive(false);
            if (error != Error.None)
            {
                Assert.Throw("Cant get advertisement. Error " + error);
                ShowInternalAdvertisement();
            }
            else
            {
                m_currentType = AdsType.ExternalServer;
                int id = GetAdvertisementId(m_currentPlace, AdsType.ExternalServer, adsId);
                LogAdvertisementShow(m_currentPlace, AdsType.ExternalServer, adsId);
                AdvertisementDesc advDesc = new AdvertisementDesc(id);
                advDesc.EndTime = DateTime.Now.AddHours(1);
                advDesc.AdvertisementTexture = texture;
                advDesc.LocalizedTitle = string.Empty;
                advDesc.LocalizedDescription = string.Empty;
                advDesc.LinkToResource = "url: " + url;

                Profile.Instance.SetCurrentAdvertisement(advDesc);
                ActionsScreen.Instance.EventScreenClosed += OnActionScreensClosed;
                ActionsScreen.Instance.Show(OnActionScreensClicked);
                Profile.Instance.SetCurrentAdvertisement(null);
                
                IsAdvertisementShowing = true;
            }
        });
    }

    /// <summary> Проверить каким способом отображать рекламу. Плагином через инет или встроенной </summary>
    private void CheckAdvertisementType()
    {
        WaitingManager.Instance.SetActive(true);
        Misc.CheckAdvertisementUsage((error, usePlugin) =>
        {
            if (error != Error.None)
            {
                WaitingManager.Instance.SetActive(false);
                Assert.Throw("Cant check advertisement. Error " + error);
                ShowInternalAdvertisement();
            }
            else
            {
                m_isServerAnswer = true;
                m_isPluginAdvertising = usePlugin;
                ShowExternalAdvertisement();
            }
        });
    }

    /// <summary>
    /// Reports one show to the server under the id packed by GetAdvertisementId. The result of the
    /// report is ignored.
    /// </summary>
    private void LogAdvertisementShow(AdsPlace place, AdsType type, int adsId = 0)
    {
        int id = GetAdvertisementId(place, type, adsId);
        Misc.LogAdvertisementShow(id, (error) =>
        {
        });
    }

    /// <summary>
    /// Packs 255 in the low byte, then the place, the type and the low 8 bits of adsId in the next
    /// bytes. For example, ResultScreen (1), ExternalServer (1) and adsId 3 give 255 + 256 + 65536
    /// + 50331648 = 50397695.
    /// </summary>
    private int GetAdvertisementId(AdsPlace place, AdsType type, int adsId = 0)
    {
        return 255 + ((byte)place << 8) + ((byte)type << 16) + ((byte)adsId << 24);
    }

    /// <summary> Отключена ли реклама? </summary>
    private bool? IsSkipAdvertisement()
    {
        CurrentSettings curSettings = Profile.Instance.GetCurrentSettings();
        if (curSettings.NoAds2)
        {
            return true;
        }
        if (!curSettings.ServerNoAds.HasValue)
        {
            WaitingManager.Instance.SetActive(true);
            OnlineSettings settings = Profile.Instance.GetOnlineSetting();
            int id = settings.PlayerId;
            string email = settings.PlayerEmail;
            Authentication.GetSkipAdvertisement(id, email, (error, skipAds) =>
            {
                WaitingManager.Instance.SetActive(false);
                if (error != Error.None)
                {
                    Assert.Throw("Cant check skip ads. Error " + error);
                    // Если нет подключения к интернету. то считаем что реклама отображена
                    ShowInternalAdvertisement();
                }
                else
                {
                    // Stores and saves the server answer, so the retried ShowAdvertisement returns
                    // a value here without another query.
                    curSettings.ServerNoAds = skipAds;
                    Profile.Instance.SaveAll();

                    // Сервер ответил. Пробуем отобразить рекламу
                    ShowAdvertisement(m_currentPlace);
                }

            });
            return null;
        }
        return curSettings.ServerNoAds;
    }

    /// <summary>
    /// Single end point of every show path. The callback is cleared after it runs, so it fires once
    /// per stored callback.
    /// </summary>
    private void OnAdvertisementClosed()
    {
        IsAdvertisementShowing = false;
        m_callback.SafeInvoke();
        m_callback = null;
    }

    /// <summary> Закрытие экранов рекламы </summary>
    private void OnActionScreensClosed()
    {
        // Unsubscribes first because each show subscribes again.
        ActionsScreen.Instance.EventScreenClosed -= OnActionScreensClosed;
        StartCoroutine(AdvertisementBannerClosed());
    }

    /// <summary> Закрытие баннера рекламы </summary>
    private IEnumerator AdvertisementBannerClosed()
    {
        // Ждем 1 кадр пока реклама удалится со страницы
        yield return 0;
        ActionsScreen.Instance.ResetShowed();
        OnAdvertisementClosed();
    }

    private void OnActionScreensClicked()
    {
        return;  
    }

    #region External Advertisement

    private void OnVideoBannerLoaded()
    {
        if (m_adsSdk.sdk.VideoIsReady())
        {
        }
    }

    private void OnVideoBannerClosed()
    {
        
    }

    private void OnVideoBannerLoadError()
    {

    }

    private void OnVideoBannerOpen()
    {
        
    }

    private void OnVideoCompleted()
    {
        
    }

    private void OnVideoStarted()
    {
        
    }

    /// <summary>
    /// The loaded banner is shown only if the SDK reports it ready. Otherwise the built-in ad is
    /// shown in its place.
    /// </summary>
    private void OnFullscreenBannerLoaded()
    {
        WaitingManager.Instance.SetActive(false);
        if (m_adsSdk.sdk.FullscreenIsReady())
        {
            ShowPluginFullscreenAdvertisement();
        }
        else
        {
            ShowInternalAdvertisement();
        }
    }

    private void OnFullscreenBannerLoadError()
    {
        WaitingManager.Instance.SetActive(false);
        ShowInternalAdvertisement();
    }

    private void OnFullscreenBannerNoAd()
    {
        WaitingManager.Instance.SetActive(false);
        ShowInternalAdvertisement();
    }

    /// <summary>
    /// Logs the click under the plugin id and then runs the same close sequence as a closed banner.
    /// </summary>
    private void OnFullscreenBannerClick()
    {
        int id = GetAdvertisementId(m_currentPlace, AdsType.ExternalPlugin);
        Misc.LogAdvertisementClick(id, error =>
        {
        });
        StartCoroutine(AdvertisementBannerClosed());
    }

    private void OnFullscreenBannerClosed()
    {
        StartCoroutine(AdvertisementBannerClosed());
    }

    private void OnTopBannerLoaded()
    {
    }

    private void OnTopBannerLoadError()
    {

    }

    private void OnTopBannerNoAd()
    {

    }

    private void OnTopBannerClick()
    {

    }

    private void OnBottomBannerLoaded()
    {
    }

    private void OnBottomBannerLoadError()
    {

    }

    private void OnBottomBannerNoAd()
    {

    }

    private void OnBottomBannerClick()
    {

    }

    #endregion
}
