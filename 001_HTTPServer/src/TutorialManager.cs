using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the tutorial's hints: the scenario switches to a task by name, the manager activates it
/// (with the hand that shows the gesture), ticks and draws it, and reports whether a task is done.
/// </summary>
public class TutorialManager : SingletonGameObject<TutorialManager>
{
    /// <summary>
    /// The animated hand that shows a gesture and the trail it leaves.
    /// </summary>
    [Serializable]
    public class TutorialHands
    {
        public Animation m_animation;
        public Tail2D m_tail2D;
    }

    [SerializeField]
    private string m_handsPrefabPath = "Prefabs/Tutorial/TutorialHands";

    private TutorialHands m_hands;
    private GameObject m_handsObject;
    private Dictionary<TutorialTask.TaskName, TutorialTask> m_tasks = new Dictionary<TutorialTask.TaskName, TutorialTask>();
    private List<TutorialTask> m_inited = new List<TutorialTask>();
    private TutorialTask m_current;

    protected override void Init()
    {
        AddTask(new TutorialTaskSlideUp());
        AddTask(new TutorialTaskSlideUpRight());
        AddTask(new TutorialTaskSlideRight());
        AddTask(new TutorialTaskSlideDownRight());
        AddTask(new TutorialTaskSlideDown());
        AddTask(new TutorialTaskSlideDownLeft());
        AddTask(new TutorialTaskSlideLeft());
        AddTask(new TutorialTaskSlideUpLeft());
        AddTask(new TutorialTaskPressBlock());
        AddTask(new TutorialTaskSuperAttack());
        AddTask(new TutorialTaskFinalAttack());
        AddTask(new TutorialTaskPressGlory());
        AddTask(new TutorialTaskDodge());
        AddTask(new TutorialTaskMove());
        AddTask(new TutorialTaskLock());
        AddTask(new TutorialTaskEmpty());
        AddTask(new TutorialTaskCombo());
        AddTask(new TutorialTaskAttackLion());
        AddTask(new TutorialTaskGoToMacler());
        AddTask(new TutorialTaskPressMacler());
        AddTask(new TutorialTaskBuyPotion());
        AddTask(new TutorialTaskDodgeLion());
        AddTask(new TutorialTaskGoToSpiculus());
        AddTask(new TutorialTaskPressTrap());
        AddTask(new TutorialTaskPressBooster());
        AddTask(new TutorialTaskFightMove());
        AddTask(new TutorialTaskCombo4());

        m_hands = CreateHands();
    }

    protected override void DeInit()
    {
        m_current = null;
        m_inited.Clear();
        m_tasks.Clear();
        if (m_handsObject != null)
        {
            Destroy(m_handsObject);
        }
        m_handsObject = null;
        m_hands = null;
    }

    /// <summary>
    /// Makes the named task the current one and activates it; each task is set up the first time
    /// it is used, when the player it watches is on the arena.
    /// </summary>
    public void SwithTask(TutorialTask.TaskName name)
    {
        TutorialTask task;
        if (!m_tasks.TryGetValue(name, out task))
        {
            Assert.Throw("No tutorial task " + name);
            return;
        }

        if (!m_inited.Contains(task))
        {
            HudManager hud = SingletonManual<HudManager>.TryInstance;
            Atlas joystickAtlas = hud != null ? hud.GetAtlasGamepad() : null;
            Atlas keyboardAtlas = hud != null ? hud.GetAtlasKeyboard() : null;
            task.Init(m_hands, joystickAtlas, keyboardAtlas);
            m_inited.Add(task);
        }

        m_current = task;
        task.SetActive(SingletonGameObject<CursorController>.Instance.LastInputType);
    }

    /// <summary>
    /// true once the named task has been done.
    /// </summary>
    public bool CheckHint(TutorialTask.TaskName name)
    {
        TutorialTask task;
        return m_tasks.TryGetValue(name, out task) && m_inited.Contains(task) && task.Check();
    }

    public TutorialTask.TaskName GetCurrentTaskName()
    {
        return m_current != null ? m_current.GetTaskName() : TutorialTask.TaskName.Number;
    }

    /// <summary>
    /// The scenario finishes the current task without its input.
    /// </summary>
    public void SetForceDone()
    {
        if (m_current != null)
        {
            m_current.SetForceDone();
        }
    }

    private void Update()
    {
        if (m_current != null)
        {
            m_current.Tick();
        }
    }

    /// <summary>
    /// The current task's pictures and its message, at the top of the screen or at the bottom.
    /// </summary>
    public void Draw()
    {
        if (m_current == null || !m_current.IsActive())
        {
            return;
        }

        m_current.Draw();

        if (m_current.NeedShowMessage())
        {
            float height = Screen.height * 0.15f;
            float top = m_current.IsMessageUp() ? 0.0f : Screen.height - height;
            GUI.Label(new Rect(0.0f, top, Screen.width, height), m_current.GetMessage());
        }
    }

    private void AddTask(TutorialTask task)
    {
        // A task learns its name only in its Init, so the table is keyed by the task's class.
        m_tasks[TaskNameOf(task)] = task;
    }

    private static TutorialTask.TaskName TaskNameOf(TutorialTask task)
    {
        if (task is TutorialTaskSlideUp) return TutorialTask.TaskName.TN_up;
        if (task is TutorialTaskSlideUpRight) return TutorialTask.TaskName.TN_upRight;
        if (task is TutorialTaskSlideRight) return TutorialTask.TaskName.TN_right;
        if (task is TutorialTaskSlideDownRight) return TutorialTask.TaskName.TN_downRight;
        if (task is TutorialTaskSlideDown) return TutorialTask.TaskName.TN_down;
        if (task is TutorialTaskSlideDownLeft) return TutorialTask.TaskName.TN_downLeft;
        if (task is TutorialTaskSlideLeft) return TutorialTask.TaskName.TN_left;
        if (task is TutorialTaskSlideUpLeft) return TutorialTask.TaskName.TN_upLeft;
        if (task is TutorialTaskPressBlock) return TutorialTask.TaskName.TN_pressBlock_1;
        if (task is TutorialTaskSuperAttack) return TutorialTask.TaskName.TN_superAttack;
        if (task is TutorialTaskFinalAttack) return TutorialTask.TaskName.TN_finalAttack;
        if (task is TutorialTaskPressGlory) return TutorialTask.TaskName.TN_pressGlory;
        if (task is TutorialTaskDodge) return TutorialTask.TaskName.TN_dodge;
        if (task is TutorialTaskMove) return TutorialTask.TaskName.TN_move;
        if (task is TutorialTaskLock) return TutorialTask.TaskName.TN_lock;
        if (task is TutorialTaskEmpty) return TutorialTask.TaskName.TN_empty;
        if (task is TutorialTaskCombo) return TutorialTask.TaskName.TN_combo;
        if (task is TutorialTaskAttackLion) return TutorialTask.TaskName.TN_attackLion;
        if (task is TutorialTaskGoToMacler) return TutorialTask.TaskName.TN_goToMacler;
        if (task is TutorialTaskPressMacler) return TutorialTask.TaskName.TN_pressMacler;
        if (task is TutorialTaskBuyPotion) return TutorialTask.TaskName.TN_buyPotion;
        if (task is TutorialTaskDodgeLion) return TutorialTask.TaskName.TN_dodgeLion;
        if (task is TutorialTaskGoToSpiculus) return TutorialTask.TaskName.TN_goToSpiculus;
        if (task is TutorialTaskPressTrap) return TutorialTask.TaskName.TN_trap;
        if (task is TutorialTaskPressBooster) return TutorialTask.TaskName.TN_booster;
        if (task is TutorialTaskFightMove) return TutorialTask.TaskName.TN_fightMove;
        if (task is TutorialTaskCombo4) return TutorialTask.TaskName.TN_combo4;
        return TutorialTask.TaskName.Number;
    }

    /// <summary>
    /// The hand comes from its prefab; without one it is an empty object with the animation and
    /// trail components.
    /// </summary>
    private TutorialHands CreateHands()
    {
        GameObject prefab = ResourcesProvider.LoadSync(m_handsPrefabPath) as GameObject;
        m_handsObject = prefab != null ? Object.Instantiate(prefab) as GameObject : new GameObject("TutorialHands");
        m_handsObject.transform.parent = transform;

        TutorialHands hands = new TutorialHands();
        hands.m_animation = m_handsObject.GetComponentInChildren<Animation>();
        if (hands.m_animation == null)
        {
            hands.m_animation = m_handsObject.AddComponent<Animation>();
        }
        hands.m_tail2D = m_handsObject.GetComponentInChildren<Tail2D>();
        if (hands.m_tail2D == null)
        {
            hands.m_tail2D = m_handsObject.AddComponent<Tail2D>();
        }
        hands.m_animation.gameObject.SetActive(false);
        return hands;
    }
}
