/// <summary>
/// Loads the "MainMenu" scene additively on start and later clears the current scene away. SetExit
/// turns off every camera found in the scene and stores the chosen exit animation type in the
/// profile settings. It then moves "fe_" objects that carry an EffectTimeLimiter to the root,
/// activates them, notifies FrontendManager and raises the exit flag. From then on, Update calls
/// ExitScene once the stored time is reached. ExitScene destroys root objects except "fe_" ones and
/// a fixed set of named manager objects.
/// </summary>
public class FrontendAsyncLoad : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Time.time at which Update starts destroying objects. Only SetExit with the Default type
    /// moves it forward; otherwise it keeps its earlier value (0 at first), and the exit runs on
    /// the next Update.
    /// </summary>
    private float m_timeStartExit;
    private bool m_exit;
    [UnityEngine.SerializeField]
    private float m_timeToDelete = 2f;

    private void Start()
    {
        UnityEngine.Application.LoadLevelAdditive("MainMenu");
        SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetLoadType(FrontendManager.AnimationType.Default);
    }

    public void Update()
    {
        if(m_exit && UnityEngine.Time.time >= m_timeStartExit)
        {
            ExitScene();
        }
    }

    private void ExitScene()
    {
        UnityEngine.GameObject[] objects = (UnityEngine.GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject));
        foreach (UnityEngine.GameObject obj in objects)
        {
            // Only root objects are tested, because destroying a root also destroys its children;
            // detached "fe_" effects and the listed names are left alone.
            if (obj.transform.parent == null && !obj.name.StartsWith("fe_") && 
                obj.name != "GOSingletons_DontDestroyOnLoad" && obj.name != "GOSingletons_DestroyOnLoad" &&
                obj.name != "iCloudManager" && obj.name != "FacebookManager" && obj.name != "FlurryManager" && 
                
                obj.name != "StoreKitManager" && obj.name != "SMStoreKitManager" && obj.name != "EtceteraManager" &&
                obj.name != "EtceteraAndroidManager" && obj.name != "AmazonIAPManager"  && obj.name != "Soomla" &&
                obj.name != "SamsungInAppManager" && obj.name != "GooglePlayLicenseChecker" && obj.name != "ThumzapAndroidObject" &&
                obj.name != "Listeners" && obj.name != "Prime31" && obj.name != "prime[31]" &&
                obj.name != "ChordManager" && obj.name != "TapjoyPlugin" && obj.name != "GameCircleManager" &&

                obj.name != "SMSamsungGroupPlay" &&  obj.name != "SNManager"  && obj.name != "Everyplay" &&
                obj.name != "SMTango" && obj.name != "TwitterManager" && obj.name != "TapjoyManager" &&
                obj.name != "SteamManager" && obj.name != "CursorController" && obj.name != "AdsSdk")
            {
                UnityEngine.Object.Destroy(obj);
            }
        }
    }

    public void SetExit(FrontendManager.AnimationType exitType)
    {
        if (exitType == FrontendManager.AnimationType.Default)
        {
            m_timeStartExit = UnityEngine.Time.time + m_timeToDelete;
        }

        var cameras = Utils.GetAllComponentsInScene<UnityEngine.Camera>();
        for (int i = 0; i < cameras.Count; i++)
        {
            cameras[i].gameObject.SetActive(false);
        }

        SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetLoadType(exitType);

        UnityEngine.GameObject[] objects = (UnityEngine.GameObject[])ResourcesProvider.FindObjectsOfTypeAll(typeof(UnityEngine.GameObject));
        foreach (UnityEngine.GameObject obj in objects)
        {
            // Detaching these objects makes them roots whose names start with "fe_", so ExitScene
            // skips them when it destroys their former parent.
            if (obj.name.StartsWith("fe_") && 
                    obj.transform.parent != null && 
                    obj.GetComponent<EffectTimeLimiter>() != null)
            {
                obj.transform.parent = null;
                if (!Helper.activeInHierarchy(obj.transform.gameObject))
				    obj.gameObject.SetActive(true);
            }
        }

        FrontendManager.Instance().ActiveFromCutscene();

        m_exit = true;
    }
}
