/*
 * Start screen of the downloader, with a start-download button, a Wi-Fi button that calls a static
 * method of a Java plugin class, a quit button and a notice label. The start button checks
 * connectivity and either shows a message box or calls StartDownload. StartDownload switches the
 * HUD to view 1 and asks ObbDownloader to fetch when no main OBB is present. The view also listens
 * to ObbDownloaderManager's static OBB info events: it puts the download size into the label and
 * re-enables the start button after a failed request.
 */
using System;
using UnityEngine;

[Serializable]
public class StartView : View
{
    [SerializeField]
    private string m_quitBoxText;
    [SerializeField]
    private string m_notInetBoxText;

    [SerializeField]
    private FEButton m_startDownloadButton;

    [SerializeField]
    private FEButton m_wifiButton;

    [SerializeField]
    private FEButton m_quitButton;

    [SerializeField]
    private FELabel m_attantionLabel;

    [SerializeField]
    private string m_connectionErrorMessage;

    [SerializeField]
    private string m_tryConnectMessage;

    private bool m_isStartDownloadButtonClick;

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void Log(string message)
    {
    }

    /// <summary>
    /// Names the elements and registers them in the base lists before base.ElementsSetup runs, then
    /// subscribes the handlers. The static events keep a reference to this view, and each call adds
    /// another subscription.
    /// </summary>
    protected override void ElementsSetup()
    {
        m_startDownloadButton.SetName("Start Download Button");
        m_wifiButton.SetName("WiFi button");
        m_quitButton.SetName("Quit button");

        m_attantionLabel.SetName("Attantion Label");

        m_buttonsList.Add(m_startDownloadButton);
        m_buttonsList.Add(m_wifiButton);
        m_buttonsList.Add(m_quitButton);
        m_labelsList.Add(m_attantionLabel);

        m_messageBox.SetName("Start view Message Box");
        
        base.ElementsSetup();

        m_startDownloadButton.OnClickEvent += OnStartDownloadButtonClick;
        m_wifiButton.OnClickEvent += OnWiFiButtonClick;
        m_quitButton.OnClickEvent += OnQuitButtonClick;

        ObbDownloaderManager.EventGetInfoObb += OnGetObbInfo;
        ObbDownloaderManager.EventGetInfoObbException += OnEventGetInfoObbException;
    }

    /// <summary>
    /// Re-enables the start button; the error text replaces the label only if
    /// m_isStartDownloadButtonClick is set.
    /// </summary>
    private void OnEventGetInfoObbException(string message)
    {
        m_startDownloadButton.SetActiveState(true);

        if(m_isStartDownloadButtonClick)
        {
            m_attantionLabel.SetText(m_connectionErrorMessage);
        }        
    }

    private void OnGetObbInfo(int obbSize, string downloadURI)
    {
        // Treats the label's current text as a format string and inserts the size in millions of
        // bytes, rounded with decimal's default to-even rule. For example, 1,250,000 gives 1.2 and
        // 52,345,678 gives 52.3. Afterwards the label holds the filled text, not the template.
        m_attantionLabel.SetText(string.Format(m_attantionLabel.GetText(), System.Math.Round((decimal)obbSize / 1000000, 1)));

        if(m_isStartDownloadButtonClick)
        {
            StartDownload();
        }
    }

    public override void Tick()
    {
        base.Tick(); 
    }

    /// <summary>
    /// Unsubscribes itself, so it runs once for each no-internet box that
    /// OnStartDownloadButtonClick shows.
    /// </summary>
    public void OnMessageBoxConfirmButtonClick()
    {
        SetButtonsActivationState(true);
        m_messageBox.EventConfirmButtonClick -= OnMessageBoxConfirmButtonClick;
        m_messageBox.Hide();
    }

    private void OnWiFiButtonClick(SimpleGUIElement button)
    {
        AndroidJavaClass downloaderClient = new AndroidJavaClass("com.unity3d.plugin.downloader.DownloadClient");
        downloaderClient.CallStatic("OnWiFiSettingButtonClick");
    }

    /// <summary>
    /// Detaches all three button handlers, so the buttons stay unresponsive from then on. Only the
    /// message box's confirm button remains live, and it quits the application.
    /// </summary>
    private void OnQuitButtonClick(SimpleGUIElement button)
    {
        SetButtonsActivationState(false);
        m_startDownloadButton.OnClickEvent -= OnStartDownloadButtonClick;
        m_wifiButton.OnClickEvent -= OnWiFiButtonClick;
        m_quitButton.OnClickEvent -= OnQuitButtonClick;

        m_messageBox.SetText(m_quitBoxText);
        m_messageBox.Mode = FEMessageBox.MessageBoxMode.OneButton;
        m_messageBox.Show();

        m_messageBox.ConfirmButton.OnClickEvent += (FEButton)=>
        {
            m_messageBox.Hide();
            Application.Quit();
        };
    }

    private void OnStartDownloadButtonClick(SimpleGUIElement button)
    {
        // With no network, the buttons are hidden and disabled until the message box is confirmed.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SetButtonsActivationState(false);
            m_messageBox.Mode = FEMessageBox.MessageBoxMode.OneButton;
            m_messageBox.SetText(m_notInetBoxText);
            m_messageBox.EventConfirmButtonClick += OnMessageBoxConfirmButtonClick;
            m_messageBox.Show();
        }
        else
        {            
            StartDownload();
        }        
    }

    public void StartDownload()
    {
        // Does nothing when not on Android, when the expansion path is null, or when the main OBB
        // is already present.
        if (!ObbDownloader.RunningOnAndroid()) return;

        String expPath = ObbDownloader.GetExpansionFilePath();

        if (expPath != null)
        {
            String mainPath = ObbDownloader.GetMainOBBPath(expPath);
            if (mainPath == null)
            {
                SingletonManual<DownloaderHUDManager>.Instance.SetActiveView(1);
                ObbDownloader.FetchOBB();
            }
        }
    }

    /// <summary>
    /// Sets visibility and activity together for every button in m_buttonsList.
    /// </summary>
    private void SetButtonsActivationState(bool state)
    {
        foreach (FEButton button in m_buttonsList)
        {
            button.SetVisibleState(state);
            button.SetActiveState(state);
        }
    }
}
