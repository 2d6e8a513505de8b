/*
 * Scene-level MonoBehaviour that holds the inspector-assigned game managers, registers each as its
 * SingletonManual instance in Start and drives their life cycle. Init runs every manager's Init in
 * a fixed order, adds a child "Drawer" object for a second GUI pass, and only then sets m_inited.
 * Update, LateUpdate and OnGUI forward to the managers only while m_inited is set and streaming
 * has not paused the game. DeInit can be reached from OnDestroy, OnApplicationQuit or the loading
 * screen's level-unload event. Because it is guarded by m_inited it runs once, calling DeInit on
 * each manager, roughly in reverse order, then freeing the instances.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class MainManager : MonoBehaviour
{
    public LODManager m_lodManager;
    public CharacterManager			m_characterManager;
	public LockManager			    m_lockManager;
	public CameraManager			m_cameraManager;
	public WeaponManager			m_weaponManager;
    public PotionManager            m_potionManager;
    public MoneyPackManager	        m_moneyPackManager;
	public Distributor				m_targetDistributor;
    [SerializeField]
    public TrapManager              m_trapManader;
    public PauseManager             m_pauseManager;
	public ScenarioManager			m_scenarioManager;
    public CrowdManager             m_crowdManager;
    public HudManager               m_hudManager;
    public SlowmotionManager        m_slowmoManager;
    public CutterManager            m_cutterManager;
    public SoundManager             m_soundManager;
    public ButtonManager            m_buttonManager;
	public MaterialAnimatedManager  m_materialAnimatedManager;
    public GameOverManager          m_gameOverManager;
    public QualityController        m_qualityController;
    public FakeShadowManager        m_fakeShadowManager;
    public OutlineManager           m_outlineManager;
    public BoosterManager           m_boosterManager;
    public StreamingCircle          m_streamingLogo;

    /// <summary>
    /// Last pause state sent to PauseManager. It changes only when StreamingManager's answer
    /// changes.
    /// </summary>
    private bool                    m_streamingRequiresPause = false;
    /// <summary>
    /// Set at the end of Init and cleared in DeInit. It gates every per-frame callback and every
    /// DeInit entry point.
    /// </summary>
    private bool                    m_inited = false;
    private GameObject              m_drawer = null;
    /// <summary>
    /// Depth for OnGUI. In Unity GUI a lower depth draws on top, so this pass covers OnGUI2 at 110.
    /// </summary>
    private int                     m_depthOnGUI1 = 100;
    private int                     m_depthOnGUI2 = 110;

    #region LogicsOptions
    
	/// <summary>
	/// The Conditional attribute removes calls unless DEBUG_MAINMANAGER is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_MAINMANAGER")]
	void Log(string msg)
	{
    }

    private void Awake() 
	{		
        // The sound manager is woken in Awake, before Start registers any singleton.
        m_soundManager.OnAwake();

	}

    /// <summary>
    /// Registration comes before Init because the managers reach each other through
    /// SingletonManual&lt;T&gt;.Instance during their own Init.
    /// </summary>
    private void Start()
    {
        SingletonManual<LODManager>.Instance = m_lodManager;
        SingletonManual<CharacterManager>.Instance = m_characterManager;
        SingletonManual<LockManager>.Instance = m_lockManager;
        SingletonManual<WeaponManager>.Instance = m_weaponManager;
        SingletonManual<PotionManager>.Instance = m_potionManager;
        SingletonManual<MoneyPackManager>.Instance = m_moneyPackManager;
        SingletonManual<Distributor>.Instance = m_targetDistributor;
        SingletonManual<ScenarioManager>.Instance = m_scenarioManager;
        SingletonManual<CameraManager>.Instance = m_cameraManager;
        SingletonManual<ButtonManager>.Instance = m_buttonManager;
        SingletonManual<TrapManager>.Instance = m_trapManader;
        SingletonManual<PauseManager>.Instance = m_pauseManager;
        SingletonManual<CrowdManager>.Instance = m_crowdManager;
        SingletonManual<HudManager>.Instance = m_hudManager;
        SingletonManual<SlowmotionManager>.Instance = m_slowmoManager;
        SingletonManual<CutterManager>.Instance = m_cutterManager;
        SingletonManual<SoundManager>.Instance = m_soundManager;
        SingletonManual<MaterialAnimatedManager>.Instance = m_materialAnimatedManager;
        SingletonManual<QualityController>.Instance = m_qualityController;
        SingletonManual<FakeShadowManager>.Instance = m_fakeShadowManager;
        SingletonManual<OutlineManager>.Instance = m_outlineManager;
        SingletonManual<GameOverManager>.Instance = m_gameOverManager;
        SingletonManual<BoosterManager>.Instance = m_boosterManager;
        Init();
    }

	private void Init()
	{
        SingletonGameObject<GameManager>.Instance.CheckingEntryState();

        // Lets a level unload tear the scene down. DeInit removes this handler.
        SingletonGameObject<LoadingScreen>.Instance.EventLevelUnload += OnLevelUnload;

        ResourcesProvider.UnloadUnusedAssets();

        m_streamingLogo.Init();

        // Quality settings are applied before the managers initialise and again through
        // ApplyToGameScene after them.
        SingletonGameObject<QualityManager>.Instance.ApplyToGameSceneBeforeRespawns();

        SingletonManual<LODManager>.Instance.Init();
        SingletonManual<CharacterManager>.Instance.Init();
        SingletonManual<Distributor>.Instance.Init();
		SingletonManual<WeaponManager>.Instance.Init();
        SingletonManual<PotionManager>.Instance.Init();
        SingletonManual<MoneyPackManager>.Instance.Init();
        SingletonManual<CutterManager>.Instance.Init();
        SingletonManual<ButtonManager>.Instance.Init();
        SingletonManual<BoosterManager>.Instance.Init();
		SingletonManual<ScenarioManager>.Instance.Init();
		// LockManager initialises after the Distributor and before the CameraManager it calls from
		// Lock and Unlock.
		SingletonManual<LockManager>.Instance.Init();
        SingletonManual<CameraManager>.Instance.Init();
        SingletonManual<TrapManager>.Instance.Init();
        SingletonManual<PauseManager>.Instance.Init();
        SingletonManual<CrowdManager>.Instance.Init();
        SingletonManual<SlowmotionManager>.Instance.Init();
        SingletonManual<SoundManager>.Instance.Init();
        SingletonManual<HudManager>.Instance.Init();
        SingletonManual<QualityController>.Instance.Init();
        SingletonManual<FakeShadowManager>.Instance.Init();
        SingletonManual<OutlineManager>.Instance.Init();
        SingletonManual<GameOverManager>.Instance.Init();

        // The child Drawer carries a GameObjectDrawer that calls OnGUI2, giving a second GUI pass
        // at its own depth.
        m_drawer = new GameObject("Drawer");
        m_drawer.transform.parent = transform;
        GameObjectDrawer drawer = m_drawer.AddComponent(typeof(GameObjectDrawer)) as GameObjectDrawer;
        drawer.Init(OnGUI2);

        SingletonGameObject<QualityManager>.Instance.ApplyToGameScene();
        // MaterialAnimatedManager initialises last, after quality settings reach the scene, and
        // scans the scene for components.
        SingletonManual<MaterialAnimatedManager>.Instance.Init();
        m_inited = true;
	}

	/// <summary>
	/// Releases every registered SingletonManual instance. It is called from DeInit only after each
	/// manager's DeInit has run.
	/// </summary>
	private void FreeInstances()
	{
        SingletonManual<GameOverManager>.FreeInstance();
        SingletonManual<OutlineManager>.FreeInstance();
        SingletonManual<FakeShadowManager>.FreeInstance();
        SingletonManual<QualityController>.FreeInstance();
        SingletonManual<MaterialAnimatedManager>.FreeInstance();
        SingletonManual<SoundManager>.FreeInstance();
        SingletonManual<CutterManager>.FreeInstance();
        SingletonManual<SlowmotionManager>.FreeInstance();
        SingletonManual<HudManager>.FreeInstance();
        SingletonManual<CrowdManager>.FreeInstance();
        SingletonManual<PauseManager>.FreeInstance();
        SingletonManual<TrapManager>.FreeInstance();
        SingletonManual<ButtonManager>.FreeInstance();
        SingletonManual<CameraManager>.FreeInstance();
		SingletonManual<Distributor>.FreeInstance();
		SingletonManual<WeaponManager>.FreeInstance();
        SingletonManual<PotionManager>.FreeInstance();
        SingletonManual<MoneyPackManager>.FreeInstance();
		SingletonManual<LockManager>.FreeInstance();
		SingletonManual<ScenarioManager>.FreeInstance();
        SingletonManual<BoosterManager>.FreeInstance();
        SingletonManual<CharacterManager>.FreeInstance();
        SingletonManual<LODManager>.FreeInstance();
    }

    private void OnDestroy() 
	{
        // The guard prevents a second DeInit when a level unload or application quit has already
        // run it.
        if (m_inited)
            DeInit();
    }

	private void DeInit()
	{
        // Destroy is deferred by Unity, but OnGUI2 also checks m_inited, so the second GUI pass
        // stops at once.
        Destroy(m_drawer);
        SingletonGameObject<LoadingScreen>.Instance.EventLevelUnload -= OnLevelUnload;

        // TutorialManager is freed here. OnGUI draws it only while TryInstance is true.
        SingletonGameObject<TutorialManager>.FreeInstance();

        m_streamingLogo.DeInit();
        SingletonManual<BoosterManager>.Instance.DeInit();
        SingletonManual<GameOverManager>.Instance.DeInit();
        SingletonManual<OutlineManager>.Instance.DeInit();
        SingletonManual<FakeShadowManager>.Instance.DeInit();
        SingletonManual<QualityController>.Instance.DeInit();
        SingletonManual<MaterialAnimatedManager>.Instance.DeInit();
        SingletonManual<SoundManager>.Instance.DeInit();
        SingletonManual<CutterManager>.Instance.DeInit();
        SingletonManual<SlowmotionManager>.Instance.DeInit();
        SingletonManual<HudManager>.Instance.DeInit();
        SingletonManual<CrowdManager>.Instance.DeInit();
        SingletonManual<PauseManager>.Instance.DeInit();
        SingletonManual<TrapManager>.Instance.DeInit();
        SingletonManual<ButtonManager>.Instance.DeInit();
        SingletonManual<CameraManager>.Instance.DeInit();
        SingletonManual<ScenarioManager>.Instance.DeInit();
        SingletonManual<WeaponManager>.Instance.DeInit();
        SingletonManual<PotionManager>.Instance.DeInit();
        SingletonManual<MoneyPackManager>.Instance.DeInit();
        SingletonManual<Distributor>.Instance.DeInit();
        SingletonManual<LockManager>.Instance.DeInit();
        SingletonManual<CharacterManager>.Instance.DeInit();
        SingletonManual<LODManager>.Instance.DeInit();

        // m_inited is cleared after freeing, so any later OnDestroy or quit callback skips DeInit.
        FreeInstances();
        m_inited = false;

        // Once the managers are gone, prediction locks on assets are released and all streamed
        // assets are unloaded.
        SingletonGameObject<PredictionManager>.Instance.UnlockAssets();
        SingletonGameObject<StreamingManager>.Instance.UnloadAllAssets(true);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void DebugDraw()
    {
    }

    /// <summary>
    /// Managers tick in a fixed order: LockManager after CharacterManager and before the
    /// Distributor, whose reroll requests it may have made this frame.
    /// </summary>
    private void Update() 
	{
        if (!m_inited)
            return;

        // While streaming needs a pause, no manager is ticked at all.
        if (StreamingRequiresPause())
            return;

        SingletonManual<LODManager>.Instance.Tick();
        SingletonManual<CharacterManager>.Instance.Tick();
		SingletonManual<LockManager>.Instance.Tick();
		SingletonManual<Distributor>.Instance.Tick();
        SingletonManual<WeaponManager>.Instance.Tick();
        SingletonManual<CameraManager>.Instance.Tick();
        SingletonManual<ButtonManager>.Instance.Tick();
        SingletonManual<TrapManager>.Instance.Tick();
        SingletonManual<PauseManager>.Instance.Tick();
        SingletonManual<CrowdManager>.Instance.Tick();
        SingletonManual<HudManager>.Instance.Tick();
        SingletonManual<SlowmotionManager>.Instance.Tick();
        SingletonManual<CutterManager>.Instance.Tick();
        SingletonManual<SoundManager>.Instance.Tick();
        SingletonManual<ScenarioManager>.Instance.Tick();
		SingletonManual<MaterialAnimatedManager>.Instance.Tick();
        SingletonManual<QualityController>.Instance.Tick();
        // MessageManager is a SingletonGameObject, but it is ticked in the same pass.
        SingletonGameObject<MessageManager>.Instance.Tick();
        SingletonManual<FakeShadowManager>.Instance.Tick();
        SingletonManual<OutlineManager>.Instance.Tick();
        SingletonManual<BoosterManager>.Instance.Tick();
        SingletonManual<GameOverManager>.Instance.Tick();
    }

    /// <summary>
    /// Only the character, camera and trap managers receive a late tick, under the same init and
    /// streaming gates as Update.
    /// </summary>
    private void LateUpdate() 
	{
        if (!m_inited)
            return;

        if (StreamingRequiresPause())
            return;

        SingletonManual<CharacterManager>.Instance.LateTick();
        SingletonManual<CameraManager>.Instance.LateTick();
        SingletonManual<TrapManager>.Instance.LateTick();
    }

    private void OnGUI()
    {
        // Depth is set before the event check, and drawing happens only on Repaint events.
        GUI.depth = m_depthOnGUI1;

        if (Event.current.type != EventType.Repaint)
            return;

        if (!m_inited)
            return;

        // The streaming logo shows while streaming pauses the game, except while the loading
        // screen is loading. HUD and messages are still drawn after it.
        if (StreamingRequiresPause() && !SingletonGameObject<LoadingScreen>.Instance.IsLoading())
            m_streamingLogo.Draw();

        SingletonManual<HudManager>.Instance.Draw();
        SingletonGameObject<MessageManager>.Instance.Draw();
        if (SingletonGameObject<TutorialManager>.TryInstance)
            SingletonGameObject<TutorialManager>.Instance.Draw();
    }

    /// <summary>
    /// Called by the GameObjectDrawer created in Init. It draws the second HUD layer at depth 110.
    /// </summary>
    public void OnGUI2()
    {
        GUI.depth = m_depthOnGUI2;
        if (Event.current.type != EventType.Repaint)
            return;

        if (!m_inited)
            return;

        SingletonManual<HudManager>.Instance.Draw2();
    }

    private void OnDisable() 
	{
    }

    private void OnLevelWasLoaded(int level) 
	{
    }

    private void OnApplicationPause(bool pause)
    {
        if (!m_inited)
            return;
        // Application pause is forwarded only after Init has finished.
        SingletonGameObject<GameManager>.Instance.PauseIngameApplication(pause);
    }

    private void OnApplicationFocus(bool focus)
	{
    }

    private void OnApplicationQuit()
    {
        if (m_inited)
            DeInit();
    }

    /// <summary>
    /// DeInit runs only if still inited, but Wave actions in SceneHelper are cancelled in every
    /// case.
    /// </summary>
    public void OnLevelUnload()
    {
        if (m_inited)
            DeInit();
        SingletonGameObject<SceneHelper>.Instance.CancelActionsByType(SceneHelper.ActionType.Wave);
        SingletonGameObject<SceneHelper>.Instance.CancelNotRepeatedActionsByType(SceneHelper.ActionType.Wave);
    }

    /// <summary>
    /// Polls StreamingManager on each call. On a change it flips the cached flag and calls SetPause
    /// once, so Update, LateUpdate and OnGUI share one transition. Example: streaming starts, the
    /// flag goes from false to true and SetPause(true) is sent, and later calls that frame just
    /// return true.
    /// </summary>
    private bool StreamingRequiresPause()
    {
        if (m_streamingRequiresPause != SingletonGameObject<StreamingManager>.Instance.StreamingRequirePause())
        {
            m_streamingRequiresPause = !m_streamingRequiresPause;
            SingletonManual<PauseManager>.Instance.SetPause(m_streamingRequiresPause);
        }
        return m_streamingRequiresPause;
    }

    #region ContextMenu

    #region Utility

    /// <summary>
    /// Editor-only via the Conditional attribute. It has an empty body.
    /// </summary>
    [ContextMenu("PrintWeaponInfo")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void PrintWeaponInfo()
    {
    }
    #endregion

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [ContextMenu("Fill Ordered Traps")]
    public void EditorFillOrderedTraps()
    {
    }

    #endregion

    #endregion
}
