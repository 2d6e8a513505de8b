/*
 * Decides at startup whether the main expansion (OBB) file is already on the device, then either
 * loads the next scene or shows the start screen so a download can begin. Start registers and
 * initialises the HUD, subscribes to the Java listener's completion event and runs CheckObb. From
 * then on, Update checks the static completion flag every frame and ticks the HUD in every frame
 * where it does not start the transition. OnDownloadCompleted arms a confirm handler that sets
 * that flag. GetObbInfo asks the server for the size and URI, and OnGetOBBInfo stores them in
 * ObbDownloader and passes them on through the two static events to subscribers such as StartView.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

// Основной класс, отвечающий за загрузку OBB файла с сервера.
public class ObbDownloaderManager : MonoBehaviour
{
    [SerializeField]
    private DownloaderHUDManager m_downloadHUDManager;
    [SerializeField]
    private ChinaTelecomSplashSystemWhitTextures m_chinaTelecomSplashSystem = new ChinaTelecomSplashSystemWhitTextures();
    private DownloadObbSetup m_OBBSetup = new DownloadObbSetup();
    /// <summary>
    /// Static, like the other two flags below, so it keeps its value across scene loads within the
    /// same process. Update reads it every frame to decide when to leave this screen.
    /// </summary>
    private static bool m_isDownloadComplete = false;
    /// <summary>
    /// Guards Update so the restart or scene load starts only once, even though
    /// m_isDownloadComplete stays true afterwards.
    /// </summary>
    private bool m_isLoadingSceneStarted = false;
    private string m_loadSceneName = "BuildLoader";
    private static bool m_isObbServerInfoReceived = false;
    private static bool m_isDownloadStarted = false;

    public static Action<int, string> EventGetInfoObb = null;
    public static Action<string> EventGetInfoObbException = null;

    public static bool IsDownloadComplete
    {
        get { return m_isDownloadComplete; }
    }

    public static bool IsObbServerInfoReceived
    {
        get { return m_isObbServerInfoReceived; }
    }

    public static bool IsNeedRefreshDownloadState { get; set; }

    public static bool IsDownloadStarted
    {
        get { return m_isDownloadStarted; }
    }

    /// <summary>
    /// Conditional: calls to this method are removed from builds where UNITY_EDITOR is not defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void Log(string text)
    {
    }

    /// <summary>
    /// Runs when the Java listener reports completion. It unsubscribes itself so it fires once. It
    /// also assigns null to drop any earlier confirm handlers. Only the user's confirm click sets
    /// m_isDownloadComplete, which Update then acts on.
    /// </summary>
    private void OnDownloadCompleted()
    {
        m_downloadHUDManager.DownloaderView.HideAllElements();
        OBBDownloaderJavaListener.EventDownloadCompleted -= OnDownloadCompleted;

        FEMessageBox downloadViewMessageBox = m_downloadHUDManager.DownloaderView.GetMessageBox();
        downloadViewMessageBox.EventConfirmButtonClick = null;
        downloadViewMessageBox.EventConfirmButtonClick += () =>
        {
            downloadViewMessageBox.Hide();
            m_downloadHUDManager.HideChangedImages();
            m_downloadHUDManager.SetActiveView(2);
            m_isDownloadComplete = true;
        };
    }

    /// <summary>
    /// Order matters: the HUD must be registered and initialised before CheckObb, which hides and
    /// shows StartView elements.
    /// </summary>
    public void Start()
    {
        SingletonGameObject<CrashReporter>.InitInstance();

        SingletonManual<DownloaderHUDManager>.Instance = m_downloadHUDManager;
        m_downloadHUDManager.Init();

        m_loadSceneName = "BuildLoader";

        OBBDownloaderJavaListener.EventDownloadCompleted += OnDownloadCompleted;

        IsNeedRefreshDownloadState = false;
        CheckObb();        
    }

    /// <summary>
    /// If a main OBB path is found, the download counts as complete and Update goes on to load the
    /// scene. Otherwise the start view is shown and m_isDownloadStarted is set, which later makes
    /// Update restart the activity instead of loading in place.
    /// </summary>
    private void CheckObb()
    {
        ObbDownloader.GoogleplayPublecKey = m_OBBSetup.PublicKey;

        String expPath = ObbDownloader.GetExpansionFilePath();
        String mainPath = ObbDownloader.GetMainOBBPath(expPath);

        m_downloadHUDManager.StartView.HideAllElements();

        
        if (mainPath != null)
        {
            m_isDownloadComplete = true;
        }
        else
        {            
            m_downloadHUDManager.StartView.ShowAllElements();
            m_isDownloadStarted = true;
        }
    }

    public void OnGUI()
    {
        m_downloadHUDManager.Draw();
    }

    public void Update()
    {
        if (m_isDownloadComplete && !m_isLoadingSceneStarted)
        {
            m_isLoadingSceneStarted = true;

            m_downloadHUDManager.DownloaderView.HideAllElements();

            // A download made during this run ends in an activity restart. When the file was
            // already present, the scene is loaded in-process instead.
            if (m_isDownloadStarted)
            {
                m_isDownloadStarted = false;
                AndroidUtils.RestartActivity();
            }
            else
            {
                StartCoroutine(TryLoadLevelAsync());
            }
        }
        else
        {
            m_downloadHUDManager.Tick();            
        }
    }

    /// <summary>
    /// Waits two frames, then polls every 0.1 s until ObbDownloader reports a main OBB path, and
    /// only then starts loading m_loadSceneName asynchronously. If the path never appears, the
    /// coroutine keeps polling.
    /// </summary>
    protected IEnumerator TryLoadLevelAsync()
    {
        yield return 0;
        yield return 0;

        String expPath = ObbDownloader.GetExpansionFilePath();
        String mainPath;

        do
        {
            yield return new WaitForSeconds(0.1f);
            mainPath = ObbDownloader.GetMainOBBPath(expPath);
        }
        while (mainPath == null);

        AsyncOperation async = Application.LoadLevelAsync(m_loadSceneName);
        while (!async.isDone) yield return async;
    }

    /// <summary>
    /// The flag is cleared first, so a failed request also clears an earlier success. On success,
    /// size and URI are stored in ObbDownloader before the event fires, so subscribers can read
    /// them there as well.
    /// </summary>
    public void OnGetOBBInfo(HTTPServer.Error error, string downloadURI, int obbSize)
    {
        m_isObbServerInfoReceived = false;

        if (error == HTTPServer.Error.None)
        {
            m_isObbServerInfoReceived = true;
            ObbDownloader.OBBSize = obbSize;
            ObbDownloader.DownloadURI = downloadURI;

            if (EventGetInfoObb != null)
            {
                EventGetInfoObb(obbSize, downloadURI);
            }
        }
        else
        {
            if (EventGetInfoObbException != null)
            {
                EventGetInfoObbException("Error while connecting to server");
            }
        }
    }

    /// <summary>
    /// Only starts the request. The result arrives later through OnGetOBBInfo, which is passed as
    /// the last argument.
    /// </summary>
    public void GetObbInfo()
    {
        StartCoroutine(HTTPServer.Misc.GetOBBInfoAsync(StoreManager.GetStoreType(), SecurityManager.GetDeviceUniqueIdentifier(), ObbDownloader.VersionCode, InfoHelper.BundleVersion, ObbDownloader.ObbPackage, SMInfoHelperAndroid.AndroidID,
        SMInfoHelperAndroid.DeviceID, SMInfoHelperAndroid.DeviceSerialNumber, OnGetOBBInfo));
    }

    [Serializable]
    public class ChinaTelecomSplashSystemWhitTextures : ChinaTelecomSplashSystemBase
    {
        [SerializeField]
        private List<Texture2D> m_textures = new List<Texture2D>(); 

        /// <summary>
        /// Runs the base setup first, then converts each serialized texture and appends it to
        /// m_images in list order.
        /// </summary>
        public override void Init(Action onEndCallback = null)
        {
            base.Init(onEndCallback);
            m_textures.ForEach((Texture2D path) => m_images.Add(LoadImageByTexture(path)));
        }
    }

    public class DownloadObbSetup
    {
        public string PublicKey
        {
            get { return "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY"; }
        }
    }
}
