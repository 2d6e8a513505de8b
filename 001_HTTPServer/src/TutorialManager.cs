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
    /// The animated hands that show a gesture and the trails they leave; the second hand shows
    /// the other half of two-handed gestures (moving while attacking or dodging).
    /// </summary>
    [Serializable]
    public class TutorialHands
    {
        public Animation m_animation;
        public Tail2D m_tail2D;
        public Animation m_secondAnimation;
        public Tail2D m_secondTail2D;
    }

    [SerializeField]
    private string m_handsPrefabPath = "Prefabs/Tutorial/TutorialHands";

    [SerializeField]
    private string m_secondHandPrefabPath = "Prefabs/Tutorial/TutorialSecondHand";

    private TutorialHands m_hands;
    private GameObject m_handsObject;
    private GameObject m_secondHandObject;
    private Dictionary<TutorialTask.TaskName, TutorialTask> m_tasks = new Dictionary<TutorialTask.TaskName, TutorialTask>();
    private List<TutorialTask> m_inited = new List<TutorialTask>();
    private TutorialTask m_current;
    private GUIStyle m_messageStyle;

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
        if (m_secondHandObject != null)
        {
            Destroy(m_secondHandObject);
        }
        m_handsObject = null;
        m_secondHandObject = null;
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
            if (m_messageStyle == null)
            {
                m_messageStyle = new GUIStyle();
                m_messageStyle.alignment = TextAnchor.MiddleCenter;
                m_messageStyle.wordWrap = true;
            }
            GUI.Label(new Rect(0.0f, top, Screen.width, height), m_current.GetMessage(), m_messageStyle);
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
    /// Each hand comes from its prefab; without one it is an empty object with the animation and
    /// trail components.
    /// </summary>
    private TutorialHands CreateHands()
    {
        TutorialHands hands = new TutorialHands();
        m_handsObject = CreateHand(m_handsPrefabPath, "TutorialHands", out hands.m_animation, out hands.m_tail2D);
        m_secondHandObject = CreateHand(m_secondHandPrefabPath, "TutorialSecondHand", out hands.m_secondAnimation, out hands.m_secondTail2D);
        return hands;
    }

    private GameObject CreateHand(string prefabPath, string name, out Animation animation, out Tail2D tail2D)
    {
        GameObject prefab = ResourcesProvider.LoadSync(prefabPath) as GameObject;
        GameObject hand = prefab != null ? Object.Instantiate(prefab) : new GameObject(name);
        hand.transform.parent = transform;

        animation = hand.GetComponentInChildren<Animation>();
        if (animation == null)
        {
            animation = hand.AddComponent<Animation>();
        }
        tail2D = hand.GetComponentInChildren<Tail2D>();
        if (tail2D == null)
        {
            tail2D = hand.AddComponent<Tail2D>();
        }
        animation.gameObject.SetActive(false);
        return hand;
    }
}
