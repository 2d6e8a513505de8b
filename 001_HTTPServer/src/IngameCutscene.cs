/*
 * Plays a cutscene as a state machine that Tick steps after Play. A black screen fades in, and the
 * scene is prepared behind it: the player's gear is copied onto the animated character,
 * characters, weapons and listed objects are hidden, and clips are loaded. The screen then fades
 * out and the clips play in list order. A closing black screen covers the restore and fades away
 * before the Finished state. Clips are either all loaded behind the first black screen and
 * unloaded at the end, or loaded and unloaded one at a time around each clip. Hidden objects and
 * renderers are recorded so only those are restored.
 */
using System.Collections.Generic;

using UnityEngine;

public class IngameCutscene : ScriptableObject
{

    /// <summary>
    /// States run in order from BlackScreenIn to Playing to BlackScreenOut to Finished. Tick does
    /// nothing in Finished.
    /// </summary>
    enum State
    {
        BlackScreenIn,
        Playing,
        BlackScreenOut,
        Finished
    };

    /// <summary>
    /// One clip of the sequence. Load must run before Play, Stop or IsPlaying, since they look the
    /// clip up by the name of the loaded m_animClip.
    /// </summary>
    [System.Serializable]
    public class AnimItem
    {
        [SerializeField]
        private Animation m_animationComponent;
        [SerializeField]
        private string m_animationPath;

        private AnimationClip m_animClip;
        private bool m_started;

        public AnimItem()
        {
            m_animationComponent = null;
            m_animationPath = string.Empty;
        }

        public void Play()
        {
            // Setting m_started makes PlayingImplement start this clip only once per run. Reset
            // clears it.
            m_animationComponent.Play(m_animClip.name);
            m_started = true;
        }


        public void Stop()
        {
            m_animationComponent[m_animClip.name].normalizedTime = 1.0F;
            m_animationComponent.Stop(m_animClip.name);
        }


        public bool IsPlaying()
        {
            return m_animationComponent.IsPlaying(m_animClip.name);
        }

        public bool IsStarted()
        {
            return m_started;
        }

        public void Reset()
        {
            m_started = false;
        }

        public Animation GetAnimationComponent()
        {
            return m_animationComponent;
        }

        public void SetAnimationComponent(Animation component)
        {
            m_animationComponent = component;
        }

        public string GetAnimationPath()
        {
            return m_animationPath;
        }

        public void SetAnimationPath(string path)
        {
            m_animationPath = path;
        }

        public void Load()
        {
            // The loaded asset is added to the Animation component under the clip's own name,
            // which Play, Stop and IsPlaying use.
            m_animClip = ResourcesProvider.LoadSync(m_animationPath) as AnimationClip;
            m_animationComponent.AddClip(m_animClip, m_animClip.name);
        }

        public void Unload()
        {
            // The clip is removed from the component before the asset is released. Nulling
            // m_animClip makes IsLoaded false, which the cutscene's Stop checks.
            m_animationComponent.RemoveClip(m_animClip);
            ResourcesProvider.UnloadAsset(m_animClip);
            m_animClip = null;
        }

        public bool IsLoaded()
        {
            return m_animClip != null;
        }
    }

    [SerializeField]
    private string m_name = "";
    /// <summary>
    /// Fade duration passed to BlackScreen.Enable, at the start and again at the end when
    /// m_needBlasckScreenOnEnd is set.
    /// </summary>
    [SerializeField]
    private float m_blackScreenIn = 3.0F;
    /// <summary>
    /// Minimum time passed with the first Disable call. The clips start only when the screen is
    /// neither enabled nor waiting this time.
    /// </summary>
    [SerializeField]
    private float m_blackScreenFirstMinTime = 0.0F;
    /// <summary>
    /// Fade duration passed to BlackScreen.Disable after the setup and after the restore.
    /// </summary>
    [SerializeField]
    private float m_blackScreenOut = 3.0F;
    [SerializeField]
    private float m_blackScreenLastMinTime = 0.0F;
    /// <summary>
    /// When false, the cutscene finishes as soon as the restore is done, with no Disable call on
    /// the black screen.
    /// </summary>
    [SerializeField]
    private bool m_needScreenOut = true;
    /// <summary>
    /// When false, no closing black screen is shown, and the restore runs in the last block of
    /// BlackScreenOutImplemet.
    /// </summary>
    [SerializeField]
    private bool m_needBlasckScreenOnEnd = true;
    [SerializeField]
    private List<GameObject> m_gameobjectsToHide = new List<GameObject>();
    /// <summary>
    /// Names are resolved with GameObject.Find at setup time. A name that matches no active object
    /// is skipped.
    /// </summary>
    [SerializeField]
    private List<string> m_gameobjectNamesToHide = new List<string>();
    /// <summary>
    /// Filled at setup with every object actually hidden and cleared at the end, so the restore
    /// touches only those.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_gameobjectsToUnhide = new List<GameObject>();
    [SerializeField]
    private bool m_needUnhideOnEnd = true;
    /// <summary>
    /// Takes effect only when the quality setting also allows it; see Init.
    /// </summary>
    [SerializeField]
    private bool m_loadAnimsOneByOne = false;
    [SerializeField]
    private List<AnimItem> m_animations = new List<AnimItem>();
    [SerializeField]
    private GameObject m_animatedPers = null;
    [SerializeField]
    private bool m_needSkipButton = true;

    /// <summary>
    /// True from Play until the Finished state. Tick returns at once while it is false.
    /// </summary>
    private bool m_started = false;
    /// <summary>
    /// Index of the clip being played. Reaching m_animations.Count means all clips are done, which
    /// Stop forces.
    /// </summary>
    private int m_currentAnim = 0;
    private State m_currentState;

    private GameObject m_meshSolid = null;
    private GameObject m_meshHelmet = null;

    /// <summary>
    /// Renderers this cutscene turned off. ShowAllCharcters turns back on only these, not ones that
    /// were already off.
    /// </summary>
    List<Renderer> m_disabledRenderers = new List<Renderer>();
    /// <summary>
    /// Objects whose renderers get hidden, rebuilt on each HideAllCharacter.
    /// </summary>
    List<GameObject> m_gos = new List<GameObject>();

    public void Init()
    {
        m_started = false;
        // Bitwise AND, so one-by-one loading stays on only if both the asset field and the quality
        // setting are true. For example, true &= false leaves false.
        m_loadAnimsOneByOne &= SingletonGameObject<QualityManager>.Instance.GetQuality().m_loadCSAnimsByOneIfNeed;
    }

    public void Tick()
    {
        if (!IsStarted())
        { return; }

        switch (m_currentState)
        {
            case State.BlackScreenIn:
                BlackScreenInImplemet();
                break;
            case State.Playing:
                PlayingImplement();
                break;
            case State.BlackScreenOut:
                BlackScreenOutImplemet();
                break;
            default:
                break;
        }
    }

    public void DeInit()
    {

    }

    public void Play()
    { 
        // Restarts from the first clip and starts fading the black screen in. Resetting each item
        // lets PlayingImplement start every clip again.
        m_currentAnim = 0;
        m_started = true;
        m_currentState = State.BlackScreenIn;
        SingletonManual<HudManager>.Instance.GetBlackScreen().Enable(m_blackScreenIn);
        foreach (var animIt in m_animations)
        {
            animIt.Reset();
        }
    }

    public void Stop()
    {
        // Only a loaded clip in range is stopped. In one-by-one mode it is unloaded here, because
        // the index jump below skips the unload in PlayingImplement.
        if (m_currentAnim < m_animations.Count && m_animations[m_currentAnim].IsLoaded())
        {
            AnimItem currentAnimItem = m_animations[m_currentAnim];
            currentAnimItem.Stop();
            if (m_loadAnimsOneByOne)
            { m_animations[m_currentAnim].Unload(); }
        }
        // With the index past the end, the next Playing tick moves to BlackScreenOut, so the usual
        // closing steps still run.
        m_currentAnim = m_animations.Count;
    }

    public string GetName()
    {
        return m_name;
    }

    public void SetName(string name)
    {
        m_name = name;
    }

    public List<AnimItem> GetAnimations()
    {
        return m_animations;
    }

    public float GetBlackScreenIn()
    {
        return m_blackScreenIn;
    }

    public void SetBlackScreenIn(float blackScreenIn)
    {
        m_blackScreenIn = blackScreenIn;
        // Negative values are clamped, so -1 becomes 0. The min-time setters do no clamping.
        if (m_blackScreenIn < 0.0F) { m_blackScreenIn = 0.0F; }
    }

    public float GetBlackScreenFirstMinTime()
    { return m_blackScreenFirstMinTime; }

    public void SetBlackScreenFirstMinTime(float val)
    { m_blackScreenFirstMinTime = val; }

    public float GetBlackScreenLastMinTime()
    { return m_blackScreenLastMinTime; }

    public void SetBlackScreenLastMinTime(float val)
    { m_blackScreenLastMinTime = val; }

    public float GetBlackScreenOut()
    {
        return m_blackScreenOut;
    }

    public void SetBlackScreenOut(float blackScreenOut)
    {
        m_blackScreenOut = blackScreenOut;
        if (m_blackScreenOut < 0.0F) { m_blackScreenOut = 0.0F; }
    }

    public List<GameObject> GetGameobjectsToHide()
    {
        return m_gameobjectsToHide;
    }

    public void SetGameobjectsToHide(List<GameObject> gameobjectsToHide)
    {
        m_gameobjectsToHide = gameobjectsToHide;
    }

    public List<string> GetGameobjectNamesToHide()
    { return m_gameobjectNamesToHide; }

    public void SetGameobjectNamesToHide(List<string> val)
    { m_gameobjectNamesToHide = val; }

    public bool GetNeedScreenOut()
    { return m_needScreenOut; }

    public void SetNeedScreenOut(bool val)
    { m_needScreenOut = val; }

    public bool GetNeedBlasckScreenOnEnd()
    { return m_needBlasckScreenOnEnd; }

    public void SetNeedBlasckScreenOnEnd(bool val)
    { m_needBlasckScreenOnEnd = val; }

    public bool GetNeedUnhideOnEnd()
    { return m_needUnhideOnEnd; }

    public void SetNeedUnhideOnEnd(bool val)
    { m_needUnhideOnEnd = val; }

    public bool GetLoadAnimsOneByOne()
    { return m_loadAnimsOneByOne; }

    public void SetLoadAnimsOneByOne(bool val)
    { m_loadAnimsOneByOne = val; }

    public bool GetNeedSkipButton()
    { return m_needSkipButton; }

    public void SetNeedSkipButton(bool val)
    { m_needSkipButton = val; }

    public bool IsFinished()
    {
        // Only the Finished state counts. A cutscene never played starts in BlackScreenIn, the
        // enum's default, and reports false.
        return m_currentState == State.Finished;
    }

    public bool IsStarted()
    {
        return m_started;
    }

    public GameObject GetAnimatedPers()
    {
        return m_animatedPers;
    }

    public void SetAnimatedPers(GameObject animatedPers)
    {
        m_animatedPers = animatedPers;
    }

    void BlackScreenInImplemet()
    {
        BlackScreen blackScreen = SingletonManual<HudManager>.Instance.GetBlackScreen();
        // Setup runs only while the screen is enabled and fully filled, so it happens behind full
        // black.
        if (blackScreen.IsEnabled() && blackScreen.IsFullFilled())
        {
            if (m_animatedPers)
            {
                // Child names carry the animated object's own name as a prefix. An object "Hero"
                // needs children "Hero:mesh_solid" and "Hero:Helmet", and EquipHelmet uses the
                // helmet child found here.
                m_meshSolid = Utils.FindChildRecursive(m_animatedPers, m_animatedPers.name + ":mesh_solid");
                m_meshHelmet = Utils.FindChildRecursive(m_animatedPers, m_animatedPers.name + ":Helmet");

                EquipHelmet();
                EquipArmor();
            }

            HideAllCharacter();
            // Capacity is preset for the objects the two loops below may hide.
            m_gameobjectsToUnhide.Capacity = m_gameobjectsToHide.Count + m_gameobjectNamesToHide.Count;
            foreach (var go in m_gameobjectsToHide)
            {
                go.SetActive(false);
                m_gameobjectsToUnhide.Add(go);
            }
            foreach (var goName in m_gameobjectNamesToHide)
            {
                var go = GameObject.Find(goName);
                if (go)
                {
                    go.SetActive(false);
                    m_gameobjectsToUnhide.Add(go);
                }
            }
            // Starts the fade-out, with m_blackScreenFirstMinTime as the minimum time before the
            // clips may begin.
            blackScreen.Disable(m_blackScreenOut, m_blackScreenFirstMinTime);
            if (m_needSkipButton)
            {
                SingletonManual<HudManager>.Instance.SkipCutsceneEnabled(true);
            }
            if (m_loadAnimsOneByOne == false)
            {
                // In this mode every clip is loaded here, behind the black screen, and all are
                // unloaded together at the end.
                for (int i = 0; i < m_animations.Count; ++i)
                { m_animations[i].Load(); }
            }
        }
        // Plays the current clip if one remains; otherwise the Playing state moves on to the fade-out.
        if (blackScreen.IsEnabled() == false &&
            blackScreen.IsWaitingMinTime() == false)
        {
            if (m_currentAnim < m_animations.Count)
            {
                if (m_loadAnimsOneByOne)
                { m_animations[m_currentAnim].Load(); }
                m_animations[m_currentAnim].Play();
            }
            m_currentState = State.Playing;
        }
    }

    void PlayingImplement()
    {
        // Past the last clip, the closing phase begins, fading the screen in with the same
        // duration as the opening fade.
        if (m_currentAnim >= m_animations.Count)
        {
            m_currentState = State.BlackScreenOut;
            if (m_needBlasckScreenOnEnd)
            {
                SingletonManual<HudManager>.Instance.GetBlackScreen().Enable(m_blackScreenIn);
            }
            return;
        }
        AnimItem animItem = m_animations[m_currentAnim];

        // The first clip was already started in BlackScreenInImplemet, so this starts only the
        // later ones, each once.
        if (!animItem.IsStarted())
        {
            if (m_loadAnimsOneByOne)
            { animItem.Load(); }
            animItem.Play();
        }

        // A clip that is no longer playing, whether it ended or was stopped, advances the index on
        // this tick. The next clip starts on the following tick.
        if (animItem.IsPlaying() == false)
        {
            if (m_loadAnimsOneByOne)
            { animItem.Unload(); }

            ++m_currentAnim;
        }
    }

    void BlackScreenOutImplemet()
    {
        BlackScreen blackScreen = SingletonManual<HudManager>.Instance.GetBlackScreen();
        // Runs while the closing black screen is full: hidden objects and renderers are restored,
        // then the screen fades out or the cutscene finishes at once.
        if (blackScreen.IsEnabled() && blackScreen.IsFullFilled())
        {
            if (m_needUnhideOnEnd)
            {
                foreach (var go in m_gameobjectsToUnhide)
                {
                    go.SetActive(true);
                }
            }
            // Cleared even when objects are not unhidden, so a replay starts from an empty list.
            m_gameobjectsToUnhide.Clear();

            ShowAllCharcters();
            if (m_needScreenOut)
            {
                blackScreen.Disable(m_blackScreenOut, m_blackScreenLastMinTime);
            }
            else
            {
                // Without a fade-out the cutscene ends here, since no Disable call follows.
                m_started = false;
                m_currentState = State.Finished;
            }
            if (m_needSkipButton)
            {
                SingletonManual<HudManager>.Instance.SkipCutsceneEnabled(false);
            }
            if (m_loadAnimsOneByOne == false)
            {
                for (int i = 0; i < m_animations.Count; ++i)
                { m_animations[i].Unload(); }
            }
        }
        // Ends the cutscene once the black screen is off and its minimum time has passed. This
        // covers both the end of the closing fade-out and the case where no closing screen was
        // shown.
        if (blackScreen.IsEnabled() == false &&
            blackScreen.IsWaitingMinTime() == false)
        {
            m_started = false;
            m_currentState = State.Finished;

            // The restore and unload are repeated here only when the closing black screen was
            // skipped, since the black-screen block above did not run in that case.
            if (m_needBlasckScreenOnEnd == false)
            {
                if (m_needUnhideOnEnd)
                {
                    foreach (var go in m_gameobjectsToUnhide)
                    { go.SetActive(true); }
                }
                m_gameobjectsToUnhide.Clear();
                ShowAllCharcters();
                if (m_needSkipButton)
                { SingletonManual<HudManager>.Instance.SkipCutsceneEnabled(false); }
                if (m_loadAnimsOneByOne == false)
                {
                    for (int i = 0; i < m_animations.Count; ++i)
                    { m_animations[i].Unload(); }
                }
            }
        }
    }

    void EquipHelmet()
    {
        // Copies materials and mesh from the player's first helmet renderer onto the animated
        // character's helmet child, so the cutscene shows the player's current helmet.
        var helmetMR = SingletonManual<CharacterManager>.Instance.GetPlayer().GetMeshController().GetHelmetMeshRenderers()[0];
        var animHelmetMR = m_meshHelmet.GetComponent<MeshRenderer>();
        var animHelmetMF = m_meshHelmet.GetComponent<MeshFilter>();
        animHelmetMR.sharedMaterials = helmetMR.MeshRenderer.sharedMaterials;
        animHelmetMF.sharedMesh = helmetMR.MeshFilter.sharedMesh;
    }

    void EquipArmor()
    {
        var solidMR = SingletonManual<CharacterManager>.Instance.GetPlayer().GetMeshController().GetSolidMeshRenderers()[0];
        MeshUtils.SkinnedMesh sm = new MeshUtils.SkinnedMesh();
        // Skinned mesh data is taken from the player's first solid renderer.
        MeshUtils.CopyFromSkinnedMeshRenderer(solidMR.SkinnedMeshRenderer.transform, sm);
        for (int i = 0; i < sm.m_bonesOrder.Length; ++i)
        {
            // Bone names get the animated rig's prefix so they match its bones. For example,
            // "Spine" on an object "Hero" becomes "Hero:Spine".
            sm.m_bonesOrder[i] = m_animatedPers.name + ":" + sm.m_bonesOrder[i];
        }
        // The result is written to the child named with the same prefix, using the player's
        // material.
        MeshUtils.CopyToSkinnedMeshRenderer(m_animatedPers.transform, sm, solidMR.SkinnedMeshRenderer.sharedMaterial, m_animatedPers.name + ":mesh_solid", true);
    }

    void HideAllCharacter()
    {
        m_gos.Clear();
        foreach (var ch in SingletonManual<CharacterManager>.Instance.GetCharacters())
        {
            // Living characters are disabled and their stamina is refilled to its maximum.
            ch.Disable();
            ch.GetStamina().SetCurrentStamina(ch.GetStamina().GetMaxStamina());
            m_gos.Add(ch.gameObject);
        }
        foreach (var ch in SingletonManual<CharacterManager>.Instance.GetDeadCharacter())
        {
            ch.Disable();
            m_gos.Add(ch.gameObject);
        }
        foreach (var w in SingletonManual<WeaponManager>.Instance.GetWeapons())
        {
            m_gos.Add(w.gameObject);
        }
        foreach (var brokenW in SingletonManual<WeaponManager>.Instance.GetBrokenWeapons())
        {
            m_gos.Add(brokenW.m_brokenWeapon.gameObject);
        }
        m_gos.Add(SingletonManual<CharacterManager>.Instance.GetCharacterPartsHolder().gameObject);

        foreach (var go in m_gos)
        {
            // The true argument includes inactive children. Only renderers enabled now are turned
            // off and recorded, so ones already hidden stay hidden after ShowAllCharcters.
            foreach (var r in go.GetComponentsInChildren<Renderer>(true))
            {
                if (!r.enabled)
                    continue;
                r.enabled = false;
                m_disabledRenderers.Add(r);
            }
        }
    }

    void ShowAllCharcters()
    {
        // Only characters from GetCharacters are enabled again. The dead characters disabled in
        // HideAllCharacter are not passed to Enable here.
        foreach (var ch in SingletonManual<CharacterManager>.Instance.GetCharacters())
        {
            ch.Enable();
        }
        foreach (var r in m_disabledRenderers)
        {
            // Skips renderers destroyed during the cutscene, which Unity's null check reports as
            // null.
            if (r == null)
                continue;
            r.enabled = true;
        }
        m_disabledRenderers.Clear();
    }
}
