using UnityEngine;


// abstract class
// root of any Controllers
public abstract class CharacterModeController
{
    // id of current controller
    protected int m_type = -1;
    // states
    protected int m_prevID = -1;
    /// <summary>
    /// These are refreshed only by UpdateTaskIDs, so they are stale until it runs for the current
    /// frame.
    /// </summary>
    protected CharacterTask m_prevTask;
    protected int m_curID = -1;
    protected CharacterTask m_curTask;
    protected int m_nextID = -1;
    protected CharacterTask m_nextTask;
    protected CharacterTaskTransit m_transitTask;
    // for transiting [m_from .. m_to]
    protected int m_fromID = -1;
    protected int m_toID = -1;

    protected CharacterTask[] m_tasks;

    private CharacterTaskDispatcher m_dispatcher;

    //
    // constructor only holds activator info
    //
    public CharacterModeController(int type)
    {
        m_type = type;
    }

    public Character GetCharacter() 
    {
        return GetCharacterInside();
    }
    protected int GetTaskID(string name)
    {
        return GetCharacter().GetLocomotion().GetTaskIDByName(name);
    }

    // You have to initialize here task indices using m_type
    // !!! calls GameObject.StartCoroutine => fails during ctor !!!
    public virtual void Init(CharacterLocomotion locomotion) 
    {
        // Both come from the locomotion, so Init must run before IsActive, QueueTask or
        // UpdateTaskIDs, which use them without null checks.
        m_dispatcher = locomotion.GetTaskDispather();
        m_tasks      = locomotion.GetTasks();
    }

    // free resources
    public virtual void DeInit()
    { }

    // for any info the constroller might need on states change
    public bool IsActive()
    {
        // A controller is active only while its type id equals the locomotion's active mode.
        return m_dispatcher.GetLocomotion().GetActiveMode() == m_type;
    }
    public virtual void OnActivate()
    {
    }
    public virtual void OnDeactivate()
    {
    }

    protected bool QueueTask(int idTask)
    {
        return QueueTask(idTask, false);
    }

    /// <summary>
    /// The id indexes m_tasks directly, so it must be a valid task index for this locomotion.
    /// </summary>
    protected bool QueueTask(int taskId, bool force)
    {
        CharacterTask task = m_tasks[taskId];
        return m_dispatcher.QueueTask(task, force);
    }

    //
    // 'Run' for concrete controller
    // returns id of next task
    //
    public abstract int DetermineCurrentMode();

    //
    // called if active
    //
    public abstract void Tick();

    //
    // common ops
    //
    public void UpdateTaskIDs()
    {
        m_prevTask  = m_dispatcher.GetPrevTask();
        m_curTask   = m_dispatcher.GetCurrentTask();
        m_nextTask  = m_dispatcher.GetNextTask();

        m_prevID = m_dispatcher.GetPrevTaskID();
        m_curID = m_dispatcher.GetCurrentTaskID();
        m_nextID = m_dispatcher.GetNextTaskID();

        // The transit data is only valid during a transition, so it is cleared otherwise to keep
        // old from and to ids from leaking into the next tick.
        if (m_dispatcher.StateIsTransiting())
        {
            m_transitTask = m_dispatcher.GetTransitTask();

            m_fromID = CharacterTaskHelper.GetFromID(m_transitTask);
            m_toID = CharacterTaskHelper.GetToID(m_transitTask);
        }
        else
        {
            m_transitTask = null;

            m_fromID = -1;
            m_toID = -1;
        }
    }

    //
    // for quick description and access
    //
    protected abstract Character GetCharacterInside();
}
