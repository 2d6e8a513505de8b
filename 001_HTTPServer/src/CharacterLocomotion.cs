/*
 * Drives a character's animation-driven movement. Init finds the mesh, capsule and nav agent,
 * builds runtime tasks from a shared locomotion description, creates the task dispatcher and
 * starts the asset bundle load; the mode controllers exist only after that load. Each frame Tick
 * lets the active mode controller pick a mode and advance, ticks the dispatcher and releases
 * finished auto-release animation states. LateTick turns the current clip's arrow curves into a
 * displacement. The dispatcher reports task start and end through OnTaskStarted and OnTaskEnd,
 * which re-point the tracked animation state and queue states for release.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

public abstract class CharacterLocomotion : MonoBehaviour
{
    [SerializeField]
    private bool                    m_applyStrelaToCapsule = false;
    [SerializeField]
    protected List<string>          m_penetratedAttacksName = new List<string>();
    [SerializeField]
    protected string                m_penetrateEffectName = null;
    [SerializeField]
    protected Vector3               m_offset = new Vector3(0, 2, 0);
    protected CharacterTask[]       m_tasks = null;
    protected CharacterTaskTransit[]m_transitTasks = null;
    protected List<int>             m_penetratedTasksIDs = new List<int>();
    protected CharacterTaskDispatcher m_dispather = null;
    protected CharacterModeController[] m_modeControllers = null;
    private float                   m_speed = 1;
    private int                     m_activeMode = 0;
    /// <summary>
    /// Arrow position sampled on the previous frame. Each frame's displacement is the new sample
    /// minus this one.
    /// </summary>
    private Vector3                 m_lastArrowPos = Vector3.zero;
    private Quaternion              m_lastArrowRot = new Quaternion();
    /// <summary>
    /// Current state time from the previous frame. float.MaxValue makes the next CalculateMovement
    /// see time as having gone back, so it skips one displacement while it resyncs.
    /// </summary>
    private float                   m_lastStateTime = float.MaxValue;
    private AnimationState          m_curAnimationState = null;
    private CharacterArrow          m_arrow = null;
    /// <summary>
    /// One StreamAnimState per clip. GetAnimState fills it lazily and UnloadAnimStates sweeps it.
    /// </summary>
    private Dictionary<StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>, StreamAnimState> m_animStates = new Dictionary<StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>, StreamAnimState>();
    /// <summary>
    /// States of ended ManualAutoRelease tasks. Tick releases each one after its AnimationState is
    /// disabled.
    /// </summary>
    private List<CharacterTask.StreamAnimStateFlag>   m_animStatesForUnload = new List<CharacterTask.StreamAnimStateFlag>();
    private Transform               m_root = null;
    private Transform               m_rootMesh = null;
    private Transform               m_rootMeshHips = null;
    private Animation               m_meshBlendTree = null;
    private int                     m_curAnimationsSet = 0;
    private NavMeshAgent            m_navMeshAgent = null;
    private CharacterController     m_characterController = null;
    private float                   m_characterRadius = 0.0f;
    private CharacterLocomotionDesc m_desc = null;

    /// <summary>
    /// Extra displacement added once by the next CalculateMovement, which then clears it.
    /// </summary>
    public Vector3                  MovementCorrection{get;set;}
    protected abstract void         CreateModeControllers();
    protected abstract Character    GetCharacterInside();

    [Conditional("DEBUG_LOCOMOTION")]
    private void                    Log(string msg)
    {
        if(GetCharacter().IsPlayer()==false)
            return;
    }
    /// <summary>
    /// Samples the current clip's arrow X/Z curves at the state time and converts the change since
    /// last frame into world movement. It first handles wrap-around or clip end, then adds the
    /// downward step and MovementCorrection. The arrow state is updated even when the capsule is
    /// disabled or time is paused, so motion resumes without a jump.
    /// </summary>
    private void                    CalculateMovement()
    {
        if(m_curAnimationState == null)
            return;

        if(m_curAnimationState.enabled == false)
            return;

        bool                        increaseMovement = true;

        if(m_curAnimationState.normalizedTime > 1.0f)
        {
            // Only the cases listed below are handled. Any other wrap mode leaves normalizedTime
            // above 1.
            switch(m_curAnimationState.wrapMode)
            {
                case WrapMode.Loop:
                    {
                        // Shifts the reference back by the curve's last key so the delta continues
                        // across the loop. Example: last key x = 1.5 and last sample 1.4 give a
                        // reference of -0.1. If the new sample is 0.2, the delta is 0.3.
                        m_lastArrowPos.x -=  m_arrow.m_positionX.keys[m_arrow.m_positionX.length - 1].value;
                        m_lastArrowPos.z -=  m_arrow.m_positionZ.keys[m_arrow.m_positionZ.length - 1].value;
                        // Keeps only the fractional part, e.g. 2.3 becomes 0.3.
                        m_curAnimationState.normalizedTime -= (int)m_curAnimationState.normalizedTime;
                    }
                    break;

                case WrapMode.ClampForever:
                case WrapMode.Once:
                case WrapMode.Default:
                    {
                        // Pins the state to its end and finishes the dispatcher's current task.
                        m_curAnimationState.normalizedTime = 1.0f;
                        m_dispather.GetCurrentTask().Finish();
                    }
                    break;
            }
        }
        else
        {
            // Without a wrap, a time that went backwards, such as a restart or the MaxValue reset,
            // would give a large reverse delta, so that frame's displacement is dropped.
            if(m_curAnimationState.time < m_lastStateTime)
                increaseMovement = false;
        }
        m_lastStateTime =  m_curAnimationState.time;

        Quaternion                  rotation = Quaternion.identity;

        Vector3                     movement = Vector3.zero;
        // Fixed downward component, scaled by the smaller of fixedDeltaTime and deltaTime.
        movement.y = -9.8f * (Time.fixedDeltaTime < Time.deltaTime ? Time.fixedDeltaTime : Time.deltaTime);

        Vector3                     arrowPos;
        arrowPos.x = m_arrow.m_positionX.Evaluate(m_curAnimationState.time);
        arrowPos.y = 0;
        arrowPos.z = m_arrow.m_positionZ.Evaluate(m_curAnimationState.time);

        if(increaseMovement)
            movement += (transform.rotation * rotation) * (arrowPos - m_lastArrowPos)*transform.localScale.x;

        movement += MovementCorrection;
        // The correction is consumed even when the checks below return before moving.
        MovementCorrection = Vector3.zero;

        m_lastArrowPos = arrowPos;

        if(GetCharacterController().enabled == false || Helper.activeInHierarchy(GetCharacterController().gameObject)==false)
            return;

        if(Time.timeScale <= 0.0f)
            return;

        if(m_applyStrelaToCapsule)
            GetCharacter().Move(movement);
    }
    /// <summary>
    /// Returns the cached state for this clip, or creates and caches a new one. Repeated calls with
    /// the same key always give the same instance.
    /// </summary>
    public StreamAnimState      GetAnimState(StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow> animClip)
    {
        StreamAnimState             state;
        
        if(m_animStates.TryGetValue(animClip, out state))
            return state;

        state = new StreamAnimState(animClip);
        m_animStates[animClip] = state;

        return state;
    }
    public int                  GetActiveMode()
    {
        return m_activeMode;
    }
    public CharacterModeController GetActiveModeController()
    {
        return m_modeControllers[m_activeMode];
    }
    public Animation            GetBlendTree()
    {
        return m_meshBlendTree;
    }
    public Character            GetCharacter()
    {
        return GetCharacterInside();
    }
    public CharacterController  GetCharacterController()
    {
        return m_characterController;
    }
    public float                GetCharacterRadius()
    {
        return m_characterRadius;
    }
    public int                  GetCurAnimationSet()
    {
        return m_curAnimationsSet;
    }
    public CharacterLocomotionDesc  GetDesc()
    {
        return m_desc;
    }
    public Transform            GetMesh()
    {
        return m_rootMesh;
    }
    public NavMeshAgent         GetNavMeshAgent()
    {
        return m_navMeshAgent;
    }
    public float                GetSpeed()
    {
        return m_speed;
    }
    public Transform            GetRoot()
    {
        return m_root;
    }
    public Transform            GetRootBone()
    {
        return m_rootMeshHips;
    }
    public CharacterTaskDispatcher  GetTaskDispather()
    {
        return m_dispather;
    }
    public int                  GetTaskIDByName(string name)
    {
        return GetDesc().GetTaskIDByName(name);
    }
    public CharacterTask[]      GetTasks()
    {
        return m_tasks;
    }
    public CharacterTaskTransit[]  GetTransitTasks()
    {
        return m_transitTasks;
    }
    public string               GetPenetrateEffectName()
    {
        return m_penetrateEffectName;
    }
    public Vector3              GetPenetrateOffset()
    {
        return m_offset;
    }
    /// <summary>
    /// Lets every task drop its animation states, then unloads, without force, whatever the cache
    /// still holds loaded.
    /// </summary>
    public void                 FreeAnimStatesFromTasks()
    {
        foreach (CharacterTask task in m_tasks)
        {
            task.FreeAnimStates();
        }
        UnloadAnimStates(false, false);
    }

    /// <summary>
    /// Tears down in roughly the reverse order of Init: unsubscribes from the bundle, clears
    /// pending releases, de-inits controllers and tasks, force-unloads every cached state and
    /// releases the bundle reference taken in OnAssetBundleLoad. The null check covers a DeInit
    /// that runs before the bundle ever loaded.
    /// </summary>
    public virtual void         DeInit()
    {
        this.GetAssetBundle().EventLoad -= OnAssetBundleLoad;
        m_animStatesForUnload.Clear();
        if(m_modeControllers != null)
            foreach(CharacterModeController controller in m_modeControllers)
                controller.DeInit();
        foreach (var task in m_tasks)
            task.DeInit();
        foreach(var task in m_transitTasks)
            task.DeInit();
        UnloadAnimStates(true, true);
        m_dispather.DeInit();
        if(this.GetAssetBundle().IsLoaded())
            this.GetAssetBundle().DecRefCount();
    }

    public virtual void         Init()
    {
        m_root = transform;
        m_rootMesh = m_root.Find("Mesh");
        m_rootMeshHips = m_rootMesh.Find("Hips");
        // Falls back to a second bone name when "Hips" is absent.
        if(m_rootMeshHips == null)
            m_rootMeshHips = m_rootMesh.Find("Dummy01");
        m_characterController = GetComponent<CharacterController>();
        // The radius is scaled by the root's X scale, matching how CalculateMovement scales
        // motion.
        m_characterRadius = m_characterController.radius * m_root.localScale.x;
        m_meshBlendTree = m_rootMesh.GetComponent<Animation>();
        m_navMeshAgent = m_root.GetComponent<NavMeshAgent>();
        if(m_navMeshAgent == null)
            m_navMeshAgent = m_rootMesh.GetComponent<NavMeshAgent>();
        m_lastArrowPos = Vector3.zero;
        m_lastStateTime = float.MaxValue;

        // Tasks must exist before the dispatcher is built, and the description must be set before
        // penetration names resolve to IDs.
        InitTasks();

        m_dispather = new CharacterTaskDispatcher(this);
        m_dispather.Init();

        foreach (string name in m_penetratedAttacksName)
            m_penetratedTasksIDs.Add(GetTaskIDByName(name));
        
        // Counted as streaming until OnAssetBundleLoad decrements the count. If the bundle is
        // already loaded, this happens synchronously in the lines below.
        SingletonManual<CharacterManager>.Instance.IncStreamedCharacters();
        this.GetAssetBundle().EventLoad += OnAssetBundleLoad;
        if(this.GetAssetBundle().IsLoaded())
            OnAssetBundleLoad(this.GetAssetBundle());
        else if(this.GetAssetBundle().IsLoading() == false)
            this.GetAssetBundle().LoadAsync();
    }

    /// <summary>
    /// Checks the dispatcher's current task; this needs a current task to exist.
    /// </summary>
    public bool                 IsPenetrateTask()
    {
        return m_penetratedTasksIDs.Contains(m_dispather.GetCurrentTask().GetDesc().GetID());
    }

    public bool                 IsPenetrateTask(int task)
    {
        return m_penetratedTasksIDs.Contains(task);
    }

    public virtual void         LateTick()
    {
        CalculateMovement();
    }

    [ContextMenu("Load Immediate All Tasks")]
    public void                 LoadImmediateAllTasks()
    {
        foreach(var task in m_tasks)
            task.LoadImmediateAllAnims();
        foreach(var task in m_transitTasks)
            task.LoadImmediateAllAnims();
    }
    /// <summary>
    /// Fetches the shared description for this character type and builds one runtime task per task
    /// desc and per transit desc, in the same index order, initializing each one.
    /// </summary>
    private bool                InitTasks()
    {
        m_desc = Singleton<CharacterLocomotionManager>.Instance.GetLocomotionDesc(GetCharacter().GetCharacterType());

        m_tasks = new CharacterTask[GetDesc().GetTasks().Length];
        for(int i = 0; i < GetDesc().GetTasks().Length; i++)
        {
            m_tasks[i] = new CharacterTask(this, GetDesc().GetTasks()[i]);
            m_tasks[i].Init();
        }

        m_transitTasks = new CharacterTaskTransit[GetDesc().GetTransitTasks().Length];
        for(int i = 0; i < GetDesc().GetTransitTasks().Length; i++)
        {
            m_transitTasks[i] = new CharacterTaskTransit(this, GetDesc().GetTransitTasks()[i]);
            m_transitTasks[i].Init();
        }

        return true;
    }
    /// <summary>
    /// Runs once per load: it unsubscribes itself, takes a bundle reference, creates the mode
    /// controllers and starts at mode 0, then fires the character's load event. Tick relies on the
    /// controllers created here.
    /// </summary>
    private void                OnAssetBundleLoad(StreamAssetBundle assetBundle)
    {
        this.GetAssetBundle().EventLoad -= OnAssetBundleLoad;
        if(this.GetAssetBundle().IsLoaded())
            this.GetAssetBundle().IncRefCount();

        CreateModeControllers();
        m_activeMode = 0;

        SingletonManual<CharacterManager>.Instance.DecStreamedCharacters();
        GetCharacter().EventLoad.SafeInvoke(GetCharacter());
    }

    public virtual void         OnTaskEnd(CharacterTask current)
    {
        // Only ManualAutoRelease tasks are queued; the states of other tasks are left to their own
        // policy.
        if(CharacterTaskHelper.GetLoadingPolicy(current) == CharacterTaskDesc.LoadingPolicy.ManualAutoRelease)
            m_animStatesForUnload.Add(current.GetCurAnimationStateFlag());
    }

    public virtual void         OnTaskStarted(CharacterTask current)
    {
        // Re-points the tracked state and arrow to the new task's clip and samples the arrow at
        // the current time. This way the first delta starts from where the clip begins, not from
        // the previous clip's position.
        m_curAnimationState = current.GetCurAnimationStateFlag().m_state.GetData();
        m_arrow = current.GetCurAnimationStateFlag().m_state.GetAnimClip().GetDataMinor();
        m_lastStateTime = m_curAnimationState.time;
        m_lastArrowPos.x = m_arrow.m_positionX.Evaluate(m_curAnimationState.time);
        m_lastArrowPos.y = 0;
        m_lastArrowPos.z = m_arrow.m_positionZ.Evaluate(m_curAnimationState.time);
    }

    public virtual void         OnTaskQueued(CharacterTask next)
    {
    }

    /// <summary>
    /// Each controller refreshes its task IDs after the dispatcher's state changes.
    /// </summary>
    public void                 OnDispatherStateChanged()
    {
        foreach(var modeController in m_modeControllers)
            modeController.UpdateTaskIDs();
    }

    [ContextMenu("Print Animation Component Status")]
    public void                 PrintAnimationComponentStatus()
    {
        if(m_rootMesh == null)
            return;

        foreach (AnimationState a in m_rootMesh.animation)
        {
            if(a.enabled == false && a.weight != 0)
            {
            }
        }
    }

    public void                 SetSpeed(float value)
    {
        m_speed = value;
    }

    /// <summary>
    /// Moves every task and transit task from the current animation set to set index, telling each
    /// whether it is the running task, then unloads states that are no longer needed. If the
    /// running task's state changed, tracking moves to it and the next movement frame is skipped.
    /// </summary>
    public void                 SwitchAnimationsInSwitchTask(int index)
    {
        // Switching to the set already in use does nothing.
        if(index == m_curAnimationsSet)
            return;
        foreach (CharacterTask task in m_tasks)
        {
            task.SwitchAnimation(m_curAnimationsSet, index, m_dispather.GetCurrentTask() == task);
        }
        foreach(CharacterTaskTransit task in m_transitTasks)
        {
            task.SwitchAnimation(m_curAnimationsSet, index, m_dispather.GetCurrentTask() == task);
        }
        m_curAnimationsSet = index;

        UnloadAnimStates(false, false);

        if (m_dispather.GetCurrentTask() != null)
        {
            StreamAnimState state = m_dispather.GetCurrentTask().GetCurAnimationStateFlag().m_state;
            if(state.GetData() != m_curAnimationState)
            {
                m_curAnimationState = state.GetData();
                m_arrow = state.GetAnimClip().GetDataMinor();
                // Forces CalculateMovement to skip one displacement, since the old arrow position
                // belongs to a different clip.
                m_lastStateTime = float.MaxValue;
            }
        }
    }

    /// <summary>
    /// Needs the mode controllers from OnAssetBundleLoad. If DetermineCurrentMode returns a
    /// different index, the old controller is deactivated before the new one activates, and only
    /// the resulting controller ticks this frame.
    /// </summary>
    public void                 Tick()
    {
        int oldActiveMode = m_modeControllers[m_activeMode].DetermineCurrentMode();
        if(oldActiveMode != m_activeMode)
        {
            m_modeControllers[m_activeMode].OnDeactivate();
            m_activeMode = oldActiveMode;
            m_modeControllers[m_activeMode].OnActivate();
        }
        m_modeControllers[m_activeMode].Tick();

        m_dispather.Tick();
        
        // i moves forward only when an entry stays. Each removal shifts the next entry into slot
        // i.
        for (int i = 0; i < m_animStatesForUnload.Count; )
        {
            CharacterTask.StreamAnimStateFlag unloader = m_animStatesForUnload[i];
            if(unloader.m_used)
            {
                // The state is released only after the animation has stopped playing. Entries
                // already marked unused are dropped without a release.
                if(unloader.m_state.GetData().enabled == false)
                {
                    unloader.m_used = false;
                    unloader.m_state.DecRefCount();
                    unloader.m_state.TryUnload(false, m_meshBlendTree, false);
                    m_animStatesForUnload.RemoveAt(i);
                }
                else i++;
            }
            else m_animStatesForUnload.RemoveAt(i);
        }
    }

    /// <summary>
    /// Tries to unload every loaded cached state and returns how many TryUnload calls reported
    /// success. The entries stay in the dictionary.
    /// </summary>
    private int                 UnloadAnimStates(bool force, bool deInit)
    {
        int             count = 0;

        foreach(KeyValuePair<StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>, StreamAnimState> animState in m_animStates)
        {
            if(animState.Value.IsLoaded()
            && animState.Value.TryUnload(force, m_meshBlendTree, deInit))
                count++;
        }
        return count;
    }

    public void                 SetApplyStrelaToCapsule(bool value) { m_applyStrelaToCapsule = value; }
}
