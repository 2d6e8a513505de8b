/*
 * Measures the frame rate in real time and reports it once per one-second interval. Each report
 * gives the interval FPS, a running average, and maximum and minimum values. Results go to the
 * console and, optionally, to an on-screen GUIText that also shows the version, device id, heap
 * sizes and mode-specific data. Mode data is either timeline strings, multiplayer ping and
 * traffic, or level and currency. A memory test loads the listed resources one at a time on a
 * timer and adds up their runtime memory size. After 20 seconds the average baseline restarts
 * once, and getters expose the latest statistics.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ShowFPS : MonoBehaviour
{
  /// <summary>
  /// When true, Update restarts the average baseline once, 20 real seconds after Start, and then
  /// clears this flag, so the average covers only frames after that point.
  /// </summary>
  public bool m_reset = true;
  /// <summary>
  /// Writes one console line with the four timing values at the end of each interval.
  /// </summary>
  public bool m_usePrintf = true;
  /// <summary>
  /// Controls on-screen output; the GUIText object is created on the first interval end that finds
  /// this set and no display present.
  /// </summary>
  public bool m_useGui;
  public bool m_useGuiShowId;
  /// <summary>
  /// Shows the running average instead of the last interval's rate on screen.
  /// </summary>
  public bool m_useGuiAvarage;
  /// <summary>
  /// Resource paths loaded in order by the memory test; its length sets the size of m_objects in
  /// Start, so later changes to this array do not resize that buffer.
  /// </summary>
  [SerializeField]
  public string[] m_memTest = new string[] {
    "Textures/Characters/Broker/Broker_A_Call_H",
    "Textures/Characters/Broker/Broker_A_Call_L",
    "Textures/Characters/Broker/Broker_A_Sell_H",
    "Textures/Characters/Broker/Broker_A_Sell_L",
    "Textures/Characters/Broker/Broker_N_idle_H",
    "Textures/Characters/Broker/Broker_N_idle_L",
    "Textures/Characters/Broker/Broker_N_welcome_H",
    "Textures/Characters/Broker/Broker_N_welcome_L",
    "Textures/Cutscenes/cs01/3SC_spec_01",
    "Textures/Cutscenes/cs01/3SC_spec_02",
    "Textures/Cutscenes/cs01/3SC_spec_03",
    "Textures/Cutscenes/cs01/Arena",
    "Textures/Cutscenes/cs01/arena_clouds",
    "Textures/Cutscenes/cs01/background_arena",
    "Textures/Cutscenes/cs01/background_clouds",
    "Textures/Cutscenes/cs01/background_sky",
    "Textures/Cutscenes/cs01/BFG",
    "Textures/Cutscenes/cs01/black_screen",
    "Textures/Cutscenes/cs01/blood_screen",
    "Textures/Cutscenes/cs01/blue_sky",
    "Textures/Cutscenes/cs01/city",
    "Textures/Cutscenes/cs01/corpse",
    "Textures/Cutscenes/cs01/corpse_near_plane",
    "Textures/Cutscenes/cs01/diadem",
    "Textures/Cutscenes/cs01/dust",
    "Textures/Cutscenes/cs01/eagle",
    "Textures/Cutscenes/cs01/eagle_eye",
    "Textures/Cutscenes/cs01/eagle_fly",
    "Textures/Cutscenes/cs01/fight_01",
    "Textures/Cutscenes/cs01/fight_02",
    "Textures/Cutscenes/cs01/fight_03",
    "Textures/Cutscenes/cs01/hand",
    "Textures/Cutscenes/cs01/Helmet",
    "Textures/Cutscenes/cs01/helmet_blood",
    "Textures/Cutscenes/cs01/lightning",
    "Textures/Cutscenes/cs01/lightning_2",
    "Textures/Cutscenes/cs01/litrs_b",
    "Textures/Cutscenes/cs01/litrs_f",
    "Textures/Cutscenes/cs01/litrs_g",
    "Textures/Cutscenes/cs01/Player",
    "Textures/Cutscenes/cs01/senator",
    "Textures/Cutscenes/cs01/sky_1",
    "Textures/Cutscenes/cs01/sky_2",
    "Textures/Cutscenes/cs01/sky_title",
    "Textures/Cutscenes/cs01/SM_logo_eye",
    "Textures/Cutscenes/cs01/SM_logo_present",
    "Textures/Cutscenes/cs01/SM_logo_sm",
    "Textures/Cutscenes/cs01/spec_01",
    "Textures/Cutscenes/cs01/spec_back",
    "Textures/Cutscenes/cs01/spec_far",
    "Textures/Cutscenes/cs01/spec_girl",
    "Textures/Cutscenes/cs01/Sun",
    "Textures/Cutscenes/cs01/sword",
    "Textures/Cutscenes/cs01/title",
    "Textures/Cutscenes/cs01/veko_down",
    "Textures/Cutscenes/cs01/veko_up",
    "Textures/Cutscenes/cs01/warrior01",
    "Textures/Cutscenes/cs01/warrior01_hand",
    "Textures/Cutscenes/cs01/warrior01_trident",
    "Textures/Cutscenes/cs01/warrior02",
    "Textures/Cutscenes/cs01/warrior02_helmet",
    "Textures/Cutscenes/cs01/warrior02_shield",
    "Textures/Cutscenes/cs01/white",
    "Textures/Cutscenes/cs01/zeus",
    "Textures/Cutscenes/cs01/zeus_back",
    "Textures/Cutscenes/cs02/6.1_Body_2048",
    "Textures/Cutscenes/cs02/6.1_Eyes",
    "Textures/Cutscenes/cs02/6.1_Fon_1024",
    "Textures/Cutscenes/cs02/6.1_Fon_Blur_1024",
    "Textures/Cutscenes/cs02/6.1_Head_2048",
    "Textures/Cutscenes/cs02/6.1_Mouth_Dn",
    "Textures/Cutscenes/cs02/6.1_Mouth_Up",
    "Textures/Cutscenes/cs02/6.1_Shadow_of_senator",
    "Textures/Cutscenes/cs02/6.1_Shadow_of_senator_hand",
    "Textures/Cutscenes/cs02/6.3_Body_2048",
    "Textures/Cutscenes/cs02/6.3_Eyes",
    "Textures/Cutscenes/cs02/6.3_Eyes_2",
    "Textures/Cutscenes/cs02/6.3_Head_2_2048",
    "Textures/Cutscenes/cs02/6.3_Head_2048",
    "Textures/Cutscenes/cs02/6.3_Main_pers",
    "Textures/Cutscenes/cs02/6.3_Teeth_Dn",
    "Textures/Cutscenes/cs02/6.3_Teeth_Up",
    "Textures/Cutscenes/cs02/6.5_Senator_Ghest",
    "Textures/Cutscenes/cs02/6.5_Senator_Ghest_Angry_Blur",
    "Textures/Cutscenes/cs02/6.5_Senator_Ghest_Angry_Sharp",
    "Textures/Cutscenes/cs02/6.5_Senator_Ghest_Blur",
    "Textures/Cutscenes/cs02/6.5_Senator_Ghest_Fon",
    "Textures/Cutscenes/cs02/6.5_Senator_Ghest_Sharp",
    "Textures/Cutscenes/cs02/8.8_Spectators_2048",
    "Textures/Cutscenes/cs02/8.8_Spikul_eyes_2048",
    "Textures/Cutscenes/cs02/8.8_Spikul_face_2048",
    "Textures/Cutscenes/cs03/Senator_Black_Body",
    "Textures/Cutscenes/cs03/Senator_Black_Fon",
    "Textures/Cutscenes/cs03/Senator_Black_Head",
    "Textures/Cutscenes/cs03/Senator_Black_L_Arm",
    "Textures/Cutscenes/cs03/Senator_Black_L_Hand",
    "Textures/Cutscenes/cs03/Senator_Black_R_Arm",
    "Textures/Cutscenes/cs03/Senator_Black_R_Fingers",
    "Textures/Cutscenes/cs03/Senator_Black_R_Fingers_2",
    "Textures/Cutscenes/cs03/Senator_Black_R_Hand",
    "Textures/Cutscenes/cs03/Senator_Black_Tron",
    "Textures/Cutscenes/cs03/Spikul_2048",
    "Textures/Cutscenes/cs03/Spikul_eyes_2048",
    "Textures/Cutscenes/cs03/Spikul_face_2048",
    "Textures/Cutscenes/cs03/Spikul_knife_dn_2048",
    "Textures/Cutscenes/cs03/Spikul_knife_leg_2048",
    "Textures/Cutscenes/cs03/Spikul_knife_up_2048",
    "Textures/Cutscenes/cs04/4_01_Aid_Head",
    "Textures/Cutscenes/cs04/4_01_Aid_L_Arm",
    "Textures/Cutscenes/cs04/4_01_Aid_L_Fingers",
    "Textures/Cutscenes/cs04/4_01_Aid_L_Hand",
    "Textures/Cutscenes/cs04/4_01_Aid_R_Arm",
    "Textures/Cutscenes/cs04/4_01_Aid_R_Fingers",
    "Textures/Cutscenes/cs04/4_01_Aid_R_Hand",
    "Textures/Cutscenes/cs04/4_01_Bodys",
    "Textures/Cutscenes/cs04/4_01_Fon",
    "Textures/Cutscenes/cs04/4_01_Mebel",
    "Textures/Cutscenes/cs04/4_01_Merc_Head",
    "Textures/Cutscenes/cs04/4_01_Merc_L_Arm",
    "Textures/Cutscenes/cs04/4_01_Merc_L_Fingers",
    "Textures/Cutscenes/cs04/4_01_Merc_L_Hand",
    "Textures/Cutscenes/cs04/4_01_Serber",
    "Textures/Cutscenes/cs04/4_01_Serber_Black",
    "Textures/Cutscenes/cs04/4_01_Serber_Eyes_1",
    "Textures/Cutscenes/cs04/4_01_Serber_Eyes_1_Blu",
    "Textures/Cutscenes/cs04/4_01_Serber_Eyes_2",
    "Textures/Cutscenes/cs04/4_01_Serber_Eyes_2_Blu",
    "Textures/Cutscenes/cs04/4_01_Serber_Head",
    "Textures/Cutscenes/cs04/4_02_Boat_Bodys",
    "Textures/Cutscenes/cs04/4_02_Charon_Head",
    "Textures/Cutscenes/cs04/4_02_Charon_L_Arm",
    "Textures/Cutscenes/cs04/4_02_Charon_L_Hand",
    "Textures/Cutscenes/cs04/4_02_Charon_R_Arm",
    "Textures/Cutscenes/cs04/4_02_Charon_R_Hand",
    "Textures/Cutscenes/cs04/4_02_Charon_Veslo",
    "Textures/Cutscenes/cs04/4_02_Fon_L",
    "Textures/Cutscenes/cs04/4_02_Fon_R",
    "Textures/Cutscenes/cs04/4_02_Light_1",
    "Textures/Cutscenes/cs04/4_02_Light_2",
    "Textures/Cutscenes/cs04/4_02_Light_3",
    "Textures/Cutscenes/cs04/4_02_Merc_Arm",
    "Textures/Cutscenes/cs04/4_02_Merc_Body",
    "Textures/Cutscenes/cs04/4_02_Merc_Fingers",
    "Textures/Cutscenes/cs04/4_02_Merc_Hand",
    "Textures/Cutscenes/cs04/4_02_Merc_Head",
    "Textures/Cutscenes/cs04/4_02_Merc_Head_Rev",
    "Textures/Cutscenes/cs04/4_02_Rufus_Head",
    "Textures/Cutscenes/cs04/4_02_Waves",
    "Textures/Cutscenes/cs04/4_03_Aid_Body",
    "Textures/Cutscenes/cs04/4_03_Aid_Eyes",
    "Textures/Cutscenes/cs04/4_03_Aid_Finger",
    "Textures/Cutscenes/cs04/4_03_Aid_Head",
    "Textures/Cutscenes/cs04/4_03_Aid_Mouth",
    "Textures/Cutscenes/cs04/4_03_Aid_R_Hand",
    "Textures/Cutscenes/cs04/4_03_Aid_R_Hand_Money",
    "Textures/Cutscenes/cs04/4_03_Fon",
    "Textures/Cutscenes/cs04/4_03_Merc_Body",
    "Textures/Cutscenes/cs04/4_03_Merc_Eyes",
    "Textures/Cutscenes/cs04/4_03_Merc_Head",
    "Textures/Cutscenes/cs04/4_03_Merc_L_Arm",
    "Textures/Cutscenes/cs04/4_03_Merc_L_Hand",
    "Textures/Cutscenes/cs04/4_03_Merc_R_Hand",
    "Textures/Cutscenes/cs04/4_03_Table",
    "Textures/Cutscenes/cs04/4_04_5_Merc_Hand_L",
    "Textures/Cutscenes/cs04/4_04_5_Merc_Hand_R",
    "Textures/Cutscenes/cs04/4_04_5_Merc_Smile",
    "Textures/Cutscenes/cs04/4_04_5_Money_Move",
    "Textures/Cutscenes/cs04/4_04_5_Money_Static",
    "Textures/Cutscenes/cs04/4_04_5_Money_Towers",
    "Textures/Cutscenes/cs04/4_04_5_Table",
    "Textures/Cutscenes/cs04/4_04_Aid_Finger_1",
    "Textures/Cutscenes/cs04/4_04_Aid_Finger_2",
    "Textures/Cutscenes/cs04/4_04_Aid_Hand",
    "Textures/Cutscenes/cs04/4_04_Cube",
    "Textures/Cutscenes/cs04/4_04_Fon",
    "Textures/Cutscenes/cs04/4_04_Fon_Black",
    "Textures/Cutscenes/cs04/4_04_Lamp",
    "Textures/Cutscenes/cs04/4_04_Merc_Finger",
    "Textures/Cutscenes/cs04/4_04_Merc_Hand",
    "Textures/Cutscenes/cs04/4_04_Money",
    "Textures/Cutscenes/cs04/4_04_Table",
    "Textures/Cutscenes/cs04/4_05_Merc_Body",
    "Textures/Cutscenes/cs04/4_05_Merc_Eyes",
    "Textures/Cutscenes/cs04/4_05_Merc_Head",
    "Textures/Cutscenes/cs04/4_05_Merc_Mouth",
    "Textures/Cutscenes/cs04/4_05_Merc_Tooth",
    "Textures/Cutscenes/cs04/4_06_Arm_L",
    "Textures/Cutscenes/cs04/4_06_Arm_R",
    "Textures/Cutscenes/cs04/4_06_Body",
    "Textures/Cutscenes/cs04/4_06_Eyes",
    "Textures/Cutscenes/cs04/4_06_Fingers_L",
    "Textures/Cutscenes/cs04/4_06_Fingers_R",
    "Textures/Cutscenes/cs04/4_06_Fon",
    "Textures/Cutscenes/cs04/4_06_Hand_L",
    "Textures/Cutscenes/cs04/4_06_Hand_R",
    "Textures/Cutscenes/cs04/4_06_Head",
    "Textures/Cutscenes/cs04/4_06_Mouth_Dn",
    "Textures/Cutscenes/cs04/4_06_Mouth_Up",
    "Textures/Cutscenes/cs04/4_06_Table",
    "Textures/Cutscenes/cs04/4_08_Cubes",
    "Textures/Cutscenes/cs04/4_08_Table",
    "Textures/Cutscenes/cs04/4_09_Aid_Body",
    "Textures/Cutscenes/cs04/4_09_Aid_Head",
    "Textures/Cutscenes/cs04/4_09_Aid_R_Arm",
    "Textures/Cutscenes/cs04/4_09_Aid_R_Hand",
    "Textures/Cutscenes/cs04/4_09_Gold",
    "Textures/Cutscenes/cs04/4_09_Gold_Coin",
    "Textures/Cutscenes/cs04/4_09_Merc_Arm_2",
    "Textures/Cutscenes/cs04/4_09_Merc_Fingers_2",
    "Textures/Cutscenes/cs05/5_02_Merc_Hand",
    "Textures/Cutscenes/cs05/5_02_Rufus",
    "Textures/Cutscenes/cs05/5_03_Coin_Basic",
    "Textures/Cutscenes/cs05/5_03_Coin_Hand",
    "Textures/Cutscenes/cs05/5_03_Merc_Arm_R",
    "Textures/Cutscenes/cs05/5_03_Merc_Body",
    "Textures/Cutscenes/cs05/5_03_Merc_Eyes",
    "Textures/Cutscenes/cs05/5_03_Merc_Finger_R",
    "Textures/Cutscenes/cs05/5_03_Merc_Fingers_R",
    "Textures/Cutscenes/cs05/5_03_Merc_Hand_L",
    "Textures/Cutscenes/cs05/5_03_Merc_Hand_R",
    "Textures/Cutscenes/cs05/5_03_Merc_Head",
    "Textures/Cutscenes/cs05/5_03_Merc_Mouth_Dn",
    "Textures/Cutscenes/cs05/5_03_Merc_Mouth_Up",
    "Textures/Cutscenes/cs05/5_04_Fas_Merc_Arm",
    "Textures/Cutscenes/cs05/5_04_Fas_Merc_Body",
    "Textures/Cutscenes/cs05/5_04_Fas_Merc_Hand",
    "Textures/Cutscenes/cs05/5_04_Rufus_Eyes",
    "Textures/Cutscenes/cs05/5_04_Rufus_Fas",
    "Textures/Cutscenes/cs05/5_05_Charon_Body",
    "Textures/Cutscenes/cs05/5_05_Charon_Hand",
    "Textures/Cutscenes/cs05/5_05_Charon_Mask",
    "Textures/Cutscenes/cs05/5_05_Charon_Mask_Black",
    "Textures/Cutscenes/cs05/5_05_Charon_Mouth",
    "Textures/Cutscenes/cs05/5_05_Fon",
    "Textures/Cutscenes/cs05/5_06_Clouds",
    "Textures/Cutscenes/cs05/5_06_House",
    "Textures/Cutscenes/cs05/5_06_L_Guard",
    "Textures/Cutscenes/cs05/5_06_R_Guard",
    "Textures/Cutscenes/cs05/5_06_Rufus",
    "Textures/Cutscenes/cs05/5_07_Tr_All",
    "Textures/Cutscenes/cs05/5_07_Tr_Arm",
    "Textures/Cutscenes/cs05/5_07_Tr_Body",
    "Textures/Cutscenes/cs05/5_07_Tr_Buttle",
    "Textures/Cutscenes/cs05/5_07_Tr_Buttle_Cap",
    "Textures/Cutscenes/cs05/5_07_Tr_Eyes",
    "Textures/Cutscenes/cs05/5_07_Tr_Hand_L",
    "Textures/Cutscenes/cs05/5_07_Tr_Hand_R",
    "Textures/Cutscenes/cs05/5_07_Tr_Mouth_Dn",
    "Textures/Cutscenes/cs05/5_07_Tr_Mouth_Up",
    "Textures/Cutscenes/cs05/5_08_Fon",
    "Textures/Cutscenes/cs05/5_08_Rufus",
    "Textures/Cutscenes/cs05/5_08_Rufus_Eyes_Mouth",
    "Textures/Cutscenes/cs05/5_09_Light",
    "Textures/Cutscenes/cs05/5_09_Shadow",
    "Textures/Cutscenes/cs05/5_09_Vorota",
    "Textures/Cutscenes/cs05/5_09_White",
    "Textures/SFX/character/DruidSkullGlow",
    "Textures/SFX/FireAndSmoke/fire_09",
    "Textures/SFX/FireAndSmoke/fire_09_hi",
    "Textures/SFX/lightning_circle",
    "Textures/SFX/lightning_ones",
    "Textures/SFX/sky_airplane",
    "Textures/SFX/sky_plane"
    };
  /// <summary>
  /// Seconds between memory-test loads, counted with Time.deltaTime, so it follows scaled game
  /// time, unlike the FPS timing.
  /// </summary>
  public float m_memTestTimeSpawn = 1.0f;
  [SerializeField]
  public bool m_memTestRun = false;
  /// <summary>
  /// Index of the next resource to load, which also equals the number already loaded.
  /// </summary>
  private int m_memTestInd = 0;
  /// <summary>
  /// Running sum of the profiler's runtime memory sizes for every loaded object.
  /// </summary>
  private int m_memTestSize = 0;
  private float m_memTestTime = 0.0f;
  /// <summary>
  /// Keeps a reference to each loaded resource.
  /// </summary>
  Object[] m_objects;
  public Font m_font;
  /// <summary>
  /// Frames counted since the current interval began; cleared at each interval end.
  /// </summary>
  private int m_frames;
  /// <summary>
  /// Real time at which the current interval began.
  /// </summary>
  private float m_lastInterval;
  /// <summary>
  /// Real time from which the running average is measured; moved once by the 20-second reset.
  /// </summary>
  private float m_startTime;
  /// <summary>
  /// Frames since m_startTime, the numerator of the running average.
  /// </summary>
  private long m_framesFromStart;
  private GUIText m_gui;
  private string m_version;
  /// <summary>
  /// Length of one measuring interval in real seconds.
  /// </summary>
  private float m_updateInterval = 1.0f;
  private string m_additionsInfo = string.Empty;
  /// <summary>
  /// Starts at the lowest float so the first sample always replaces it.
  /// </summary>
  private float m_maxFPS = float.MinValue;
  /// <summary>
  /// Starts at the highest float and stays there until a sample is taken after 500 frames.
  /// </summary>
  private float m_minFPS = float.MaxValue;
  /// <summary>
  /// Last computed running average, updated only at interval ends.
  /// </summary>
  private float m_avgFPS;

  private void Start()
  {
    // realtimeSinceStartup ignores time scale, so both the interval and average baselines start
    // from the same unscaled moment.
    this.m_lastInterval = Time.realtimeSinceStartup;
    this.m_frames = 0;
    this.m_startTime = this.m_lastInterval;
    this.m_framesFromStart = 0L;
    this.m_version = InfoHelper.BundleVersion;
    // Built once here and appended to every on-screen report.
    m_additionsInfo = string.Format("\nDEVICE ID: {0}", SecurityManager.GetDeviceUniqueIdentifier());
    m_objects = new Object[m_memTest.Length];
  }

  private void OnDisable()
  {
    // The bool test on a Unity object is false when it is null or already destroyed; destroying
    // the host object makes m_gui compare equal to null, so Update creates a new display after
    // re-enable.
    if ((bool) this.m_gui)
      Object.DestroyImmediate(this.m_gui.gameObject);
  }

  private void Update()
  {
    float realtimeSinceStartup = Time.realtimeSinceStartup;
    ++this.m_frames;
    ++this.m_framesFromStart;
    // Set when the GUI text is rewritten this frame, so the memory-test line is appended only
    // then.
    var showFPS = false;
    // An interval ends on the first frame whose time is strictly past its start plus
    // m_updateInterval.
    if ((double) realtimeSinceStartup > (double) this.m_lastInterval + this.m_updateInterval)
    {
      if (this.m_useGui && this.m_gui == null)
      {
        GameObject gameObject = new GameObject("FPS Display");
        // HideAndDontSave keeps the display out of the hierarchy and out of saved scenes; the
        // position is in viewport units, near the lower right, and the pixel offset raises it 130
        // pixels.
        gameObject.AddComponent("GUIText");
        gameObject.hideFlags = HideFlags.HideAndDontSave;
        gameObject.transform.position = new Vector3(0.7f, 0.1f, 0.0f);
        this.m_gui = gameObject.guiText;
        m_gui.pixelOffset = new Vector2(0, 130);
        this.m_gui.font = this.m_font;
      }
      // Example: 62 frames over 1.03 seconds gives about 60.19 FPS.
      float fps = this.m_frames / (realtimeSinceStartup - this.m_lastInterval);
      if (fps > m_maxFPS)
        m_maxFPS = fps;
      // The minimum is skipped until 500 frames have been counted since the average baseline;
      // because the 20-second reset sets that count back to zero, the gate applies again after it.
      if (fps < m_minFPS && m_framesFromStart > 500)
        m_minFPS = fps;
      // Mathf.Max guards against division by zero; 50 FPS gives 20 ms.
      float frameTime = 1000f / Mathf.Max(fps, 0.00001f);
      // Example: 1200 frames over 40 seconds since the baseline gives 30 FPS, or about 33.3 ms per
      // frame.
      float avgFps = this.m_framesFromStart / (realtimeSinceStartup - this.m_startTime);
      m_avgFPS = avgFps;
      float avgFrameTime = 1000f / Mathf.Max(avgFps, 0.00001f);
      if (this.m_useGui)
      {
        var profile = Profile.Instance;
        var nl = Environment.NewLine;
        var strData = string.Empty;
        // Exactly one mode branch fills strData; a multiplayer mode with no connection leaves it
        // empty.
        if (GameManager.Instance.IsGlory())
        {
          // The cast throws if the session timeline is of another type, and at least three debug
          // strings are needed for the format below.
          var playerTimelineGlory = (TimeShiftTimeLineCollectorGlory) TimeShiftManager.Instance.GetSessionGlory().PlayerTimeLine;
          var infoStrings = playerTimelineGlory.GetDebugStrings();
          // The format gives three lines, each starting with "Glory:", holding the first three
          // debug strings.
          strData = string.Format("Glory:{0}{1}Glory:{2}{1}Glory:{3}", infoStrings[0], nl, infoStrings[1], infoStrings[2]);
        }
        else if (GameManager.Instance.IsMPRealTimeMode())
        {
          if (MultiPlayerManager.Instance.Connection != null)
          {
            // A client shows the connection's ping; a host shows a fixed 0.
            if (MultiPlayerManager.Instance.IsClient())
            {
              strData = string.Format("Ping: {0}", MultiPlayerManager.Instance.Connection.Ping);
            }
            else
            {
              strData = "Ping: 0 (curently host)";
            }
            // Each step appends one more line, giving four traffic lines in the order of the sent,
            // received, bandwidth-in and bandwidth-out getters.
            strData = string.Format("{0}{1}SI: {2}", strData, nl, MultiPlayerManager.Instance.Connection.NetworkTraffic.GetSendedInfo());
            strData = string.Format("{0}{1}RI: {2}", strData, nl, MultiPlayerManager.Instance.Connection.NetworkTraffic.GetRecievedInfo());
            strData = string.Format("{0}{1}DL: {2}", strData, nl, MultiPlayerManager.Instance.Connection.NetworkTraffic.GetBandwidthInInfo());
            strData = string.Format("{0}{1}UL: {2}", strData, nl, MultiPlayerManager.Instance.Connection.NetworkTraffic.GetBandwidthOutInfo());
          }
        }
        else
        {
          // Outside the two special modes, shows level, gold and denarius, then experience on a
          // third line.
          strData = string.Format(
            "Level: {0}{1}Gold/Dinarius: {2}/{3}{1}{4}",
            profile.GetExperience().GetLevel(),
            nl,
            profile.GetMoney().GetGold(),
            profile.GetMoney().GetDenarius(),
            profile.GetExperience().GetExperience());
        }

        // Both branches set showFPS, so it is true whenever m_useGui is on at an interval end.
        if (m_useGuiAvarage)
        {
          this.m_gui.text = "FPS AVG: " + avgFps.ToString("f2") + " (" + avgFrameTime.ToString("f1") + "ms)" + nl + "Version "
            + m_version + m_additionsInfo + nl + strData;
          showFPS = true;
        }
        else
        {
          this.m_gui.text = "FPS: " + fps.ToString("f2") + " (" + frameTime.ToString("f1") + "ms)" + nl + "Version "
            + m_version + m_additionsInfo + nl + strData;
          showFPS = true;
        }
        // The heap lines are added in front of the text already built, so the order on screen is
        // heap size, used size, FPS line, version and device id, then mode data.
        this.m_gui.text = "MonoHeapSize: " + HUDSurvivalMode.GetFormattedPoints((int)Profiler.GetMonoHeapSize()) +
          "\nMonoUsedSize: " + HUDSurvivalMode.GetFormattedPoints((int)Profiler.GetMonoUsedSize()) + "\n" + m_gui.text;
      }
      // Shows the interval and average values together, whatever the on-screen mode.
      if (this.m_usePrintf)
        System.Console.WriteLine("fps {0:f} time {1:f} AVG fps {2:f} time {3:f}", fps, frameTime, avgFps, 
                          avgFrameTime);
      // Resets the per-interval counter and start time only after a refresh, so fps always covers
      // exactly one interval.
      this.m_frames = 0;
      this.m_lastInterval = realtimeSinceStartup;
    }
    // Loads at most one resource per frame once the accumulated time exceeds the spawn time, and
    // stops when the index reaches m_objects.Length; at 1.0 seconds and 60 FPS that is about one
    // load every 61 frames.
    if (m_memTestRun)
    {
      m_memTestTime += Time.deltaTime;
      if (m_memTestTime > m_memTestTimeSpawn && m_memTestInd < m_objects.Length)
      {
        // The load is synchronous, so the frame that performs it also pays its cost.
        m_objects[m_memTestInd] = ResourcesProvider.LoadSync(m_memTest[m_memTestInd]);
        m_memTestSize += Profiler.GetRuntimeMemorySize(m_objects[m_memTestInd]);
        m_memTestTime = 0;
        ++m_memTestInd;
      }
      // The text is reassigned only at interval ends, so the line is appended only on those frames
      // to avoid adding it again every frame; it is still shown after all loads finish.
      if (m_useGui && showFPS)
        m_gui.text += Environment.NewLine + "Memory test " + m_memTestInd + " M " + string.Format("({0:N0})\n", m_memTestSize);
    }
    // Runs only once, because m_reset is cleared here; with m_reset false from the start, the
    // average spans the whole run.
    if (this.m_reset && (double) realtimeSinceStartup > (double) this.m_startTime + 20)
    {
      this.m_startTime = realtimeSinceStartup;
      this.m_framesFromStart = 0L;
      this.m_reset = false;
    }
  }

  /// <summary>
  /// Returns float.MinValue until the first interval ends.
  /// </summary>
  public float GetMaxFPS()
  {
    return m_maxFPS;
  }

  /// <summary>
  /// Returns float.MaxValue until an interval ends after the 500-frame gate.
  /// </summary>
  public float GetMinFPS()
  {
    return m_minFPS;
  }

  /// <summary>
  /// Returns 0 until the first interval ends; afterwards it holds the value from the most recent
  /// interval end.
  /// </summary>
  public float GetAvgFPS()
  {
    return m_avgFPS;
  }
}
