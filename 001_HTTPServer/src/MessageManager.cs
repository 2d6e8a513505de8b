using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The short messages of a fight: experience for a deed, a star condition won or lost, money
/// picked up, an achievement earned. Each shows for m_showTime seconds, rising as newer ones come;
/// at most m_maxMessages show at once and the rest wait.
/// </summary>
public class MessageManager : SingletonGameObject<MessageManager>
{
    public enum MessageTypes
    {
        BeginWithHandfight,
        ComboPunch10,
        CutterDestroy,
        DoubleGore,
        TrippleGore,
        FireKill,
        FootholdKill,
        HandOfFateKill,
        StrakeKill,
        VortexKill,
        LionKill,
        Glory1,
        Glory2,
        HeadAmputationSword,
        HeadCuttingSword,
        HandAmputationSword,
        LegAmputationSword,
        NegativeCrowd,
        TripleDodge,
        Number,
    }

    public enum Kind
    {
        Experience,
        ConditionDone,
        ConditionFailed,
        MoneyUp,
        MoneyDown,
        Achievement,
    }

    public class Message
    {
        public Kind m_kind;
        public string m_text;
        public Texture2D m_picture;
        public float m_time;
    }

    [SerializeField]
    private float m_showTime = 2.0f;
    [SerializeField]
    private int m_maxMessages = 3;
    /// <summary>
    /// The first message's rect as parts of the screen; the others stack above it.
    /// </summary>
    [SerializeField]
    private Rect m_pos = new Rect(0.3f, 0.6f, 0.4f, 0.05f);
    [SerializeField]
    private Color m_goodColor = Color.white;
    [SerializeField]
    private Color m_badColor = Color.red;

    private readonly List<Message> m_shown = new List<Message>();
    private readonly Queue<Message> m_waiting = new Queue<Message>();
    private bool m_active = true;
    private bool m_isResultScreen = false;
    private GUIStyle m_style = new GUIStyle();

    public bool IsActive()
    {
        return m_active;
    }

    public void SetActive(bool active)
    {
        m_active = active;
    }

    /// <summary>
    /// The result screen shows its own results: the messages are dropped and none are taken.
    /// </summary>
    public void OnResultScreen(bool isResultScreen)
    {
        m_isResultScreen = isResultScreen;
        if (isResultScreen)
        {
            m_shown.Clear();
            m_waiting.Clear();
        }
    }

    public void AddMessage(MessageTypes type, int exp)
    {
        Add(Kind.Experience, ("msg_" + type.ToString().ToLower()).Translate() + " +" + exp, null);
    }

    public void AddMessage(bool isDone, string description)
    {
        Add(isDone ? Kind.ConditionDone : Kind.ConditionFailed, description, null);
    }

    public void AddMessage(bool isIncome, int money)
    {
        Add(isIncome ? Kind.MoneyUp : Kind.MoneyDown, (isIncome ? "+" : "-") + Mathf.Abs(money), null);
    }

    public void AddMessage(string achievementName, Texture2D picture)
    {
        Add(Kind.Achievement, achievementName, picture);
    }

    private void Add(Kind kind, string text, Texture2D picture)
    {
        if (!m_active || m_isResultScreen)
        {
            return;
        }
        Message message = new Message();
        message.m_kind = kind;
        message.m_text = text;
        message.m_picture = picture;
        message.m_time = 0.0f;
        if (m_shown.Count < m_maxMessages)
        {
            m_shown.Add(message);
        }
        else
        {
            m_waiting.Enqueue(message);
        }
    }

    public void Tick()
    {
        Tick(Time.deltaTime);
    }

    public void Tick(float delta)
    {
        for (int i = m_shown.Count - 1; i >= 0; --i)
        {
            m_shown[i].m_time += delta;
            if (m_shown[i].m_time >= m_showTime)
            {
                m_shown.RemoveAt(i);
            }
        }
        while (m_shown.Count < m_maxMessages && m_waiting.Count > 0)
        {
            m_shown.Add(m_waiting.Dequeue());
        }
    }

    /// <summary>
    /// Rect of the message at an index: the newest (last) at the base place, each older one a
    /// line higher.
    /// </summary>
    public Rect GetMessageRect(int index)
    {
        int line = m_shown.Count - 1 - index;
        Rect rect = new Rect(m_pos.x * Screen.width, m_pos.y * Screen.height, m_pos.width * Screen.width, m_pos.height * Screen.height);
        rect.y -= line * rect.height;
        return rect;
    }

    public void Draw()
    {
        if (!m_active)
        {
            return;
        }
        Color guiColor = GUI.color;
        for (int i = 0; i < m_shown.Count; ++i)
        {
            Message message = m_shown[i];
            bool bad = message.m_kind == Kind.ConditionFailed || message.m_kind == Kind.MoneyDown;
            Color color = bad ? m_badColor : m_goodColor;
            color.a = 1.0f - Mathf.Clamp01(message.m_time / m_showTime);
            GUI.color = color;
            Rect rect = GetMessageRect(i);
            if (message.m_picture != null)
            {
                GUI.DrawTexture(new Rect(rect.x - rect.height, rect.y, rect.height, rect.height), message.m_picture);
            }
            GUI.Label(rect, message.m_text, m_style);
        }
        GUI.color = guiColor;
    }
}
