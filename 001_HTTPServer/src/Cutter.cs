/*
 * Turns a Breakable into a statue that rises and sinks through two animations and breaks in
 * stages. Init reconciles the activation flags, hides every staged wreck and registers outline
 * controllers; PostInit reads the up and down animations and sets the starting state, so both must
 * run before Tick. Tick drives a state machine: permanent statues stay up, random ones cycle up
 * and down on random timers, and button-only ones move only when MoveUp or MoveDown is called. A
 * fully broken statue waits m_delayDownTime, freezes its pieces and sinks. TakeDamage shows the
 * next Broken_n and Base_n wreck each time durability falls past a threshold in m_destroyLevels,
 * and tells listeners when it reaches zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Cutter : Breakable
{
    public enum StatueStates
    {
        StatueMoveUp,
        StatueMoveDown,
        StatueUp,
        StatueDown,
        StatueBroken,
        Number
    }
    public enum FriendlyType
    {
        Friend,
        Enemy
    }

    [SerializeField]
    float m_deffenceRadius = 5;

    [SerializeField]
    bool m_activePermanent;

    [SerializeField]
    bool m_activeRandom;

    [SerializeField]
    bool m_activateOnlyButtons;

    [SerializeField]
    float m_delayDownTime = 2;

    [SerializeField]
    float m_activationTime = 10;

    [SerializeField]
    float m_minActiveTime = 5;

    [SerializeField]
    float m_maxActiveTime = 10;

    [SerializeField]
    float m_minInactiveTime = 5;

    [SerializeField]
    float m_maxInactiveTime = 10;

    [SerializeField]
    int m_brokenCount = 3;

    /// <summary>
    /// Percent-of-max thresholds checked in order by TakeDamage; each one crossed shows the next
    /// wreck stage.
    /// </summary>
    [SerializeField]
    float[] m_destroyLevels = {70, 40, 0};
    int m_currentDestroyLevel;

    /// <summary>
    /// Set when the statue finishes rising, or by PostInit for a visible statue, and cleared
    /// whenever it moves or is fully broken.
    /// </summary>
    bool m_canLock = true;
    bool m_registered;
    bool m_active;
    bool m_visibleStatue = true;

    float m_playTime;
    /// <summary>
    /// This and m_inactivationTimeEnd start at Infinity and are set only when an animation
    /// finishes, so a statue placed straight into the up state by PostInit never times out on its
    /// own.
    /// </summary>
    float m_activationTimeEnd = Mathf.Infinity;
    /// <summary>
    /// Zero means no sink is scheduled yet; Tick sets it once, when the statue is first seen
    /// broken.
    /// </summary>
    float m_delayDownTimeEnd;
    float m_inactivationTimeEnd = Mathf.Infinity;
    float m_lengthInvUp;
    float m_lengthInvDown;

    /// <summary>
    /// Index of the wreck stage on show; -1 before any, so the first SimulateBroken shows Broken_0.
    /// </summary>
    int m_currentBroken = -1;
    string[] m_animationNames = new string[2];
    StatueStates m_statueState = StatueStates.Number;
    Transform m_brokenParts;
    Transform m_brokenBase;
    FriendlyType m_friendlyType;
    CapsuleCollider m_activeCapsuleCollider;
    bool m_hitImmune;

    public List<OutlineAnimationController> OutlineControllers { get; private set; }


    ListenersContainer<ICutterListener> m_listeners = new ListenersContainer<ICutterListener>();


    public Cutter()
    {
        OutlineControllers = new List<OutlineAnimationController>(1);
    }


    public override void Init()
    {
        Utils.FindChildRecursive(transform, "Normal").gameObject.SetActive(true);
        
        for (int i = 0; i < m_brokenCount; i++)
        {
            string s = "Broken_" + i;
            Utils.FindChildRecursive(transform, s).gameObject.SetActive(false);
            s = "Base_" + i;
            Utils.FindChildRecursive(transform, s).gameObject.SetActive(false);
        }

        // Flag priority: button-only clears random and permanent, then permanent clears random;
        // with all three set only m_activateOnlyButtons remains.
        m_activeRandom &= !m_activateOnlyButtons;
        m_activePermanent &= !m_activateOnlyButtons;
        m_activeRandom &= !m_activePermanent;
        InitEffects();

        // The true argument includes inactive children, so outlines on hidden parts are registered
        // too.
        OutlineAnimationController[] ctrls = GetComponentsInChildren<OutlineAnimationController>(true);
        OutlineControllers.AddRange(ctrls);
        foreach (OutlineAnimationController c in OutlineControllers)
        {
            OutlineManager.Instance.Register(c);
        }

        m_registered = true;
    }

    public void PostInit()
    {
        int i = 0;
        // The first animation state is taken as the up clip and the second as the down clip.
        foreach (AnimationState a in transform.animation)
        {
            m_animationNames[i] = a.name;
            ++i;
        }

        m_lengthInvUp = 1.0f / transform.gameObject.animation[m_animationNames[0]].length;
        m_lengthInvDown = 1.0f / transform.gameObject.animation[m_animationNames[1]].length;

        // A visible random or permanent statue starts rising; any other visible statue starts
        // already up and active; an invisible one keeps state Number and stays idle.
        m_canLock = m_visibleStatue;
        if (m_visibleStatue && (m_activeRandom || m_activePermanent))
        {
            MoveUp();
        }
        else if (m_visibleStatue)
        {
            m_active = true;
            m_statueState = StatueStates.StatueUp;
        }
    }

    void DisablePhisics()
    {
        // Freezes the current wreck before it sinks by disabling colliders and removing
        // rigidbodies from every piece and from the base's first child.
        for (int i = 0; i < m_brokenParts.childCount; i++)
        {
            Transform t = m_brokenParts.GetChild(i).transform;
            t.collider.enabled = false;
            UnityEngine.Object.Destroy(t.rigidbody);
        }
        m_brokenBase.GetChild(0).collider.enabled = false;
        UnityEngine.Object.Destroy(m_brokenBase.GetChild(0).rigidbody);
    }

    public override void DeInit()
    {
        DeInitEffects();
        OutlineControllers.Clear();
        m_registered = false;
    }

    public void MoveUp()
    {
        // Accepted only from the down or never-started state and only while not fully broken; the
        // animation itself runs in Tick.
        if (m_statueState == StatueStates.StatueDown || m_statueState == StatueStates.Number)
        {
            if (!IsBroken())
            {
                m_active = true;
                m_canLock = false;
                m_statueState = StatueStates.StatueMoveUp;
            }
        }
    }
    public void MoveDown()
    {
        // Accepted only from the up or never-started state and only while not fully broken.
        if (m_statueState == StatueStates.StatueUp || m_statueState == StatueStates.Number)
        {
            if (!IsBroken())
            {
                m_active = true;
                m_canLock = false;
                m_statueState = StatueStates.StatueMoveDown;
            }
        }
    }

    public void Tick()
    {
        // The blocks are separate ifs, not an else chain, so a state set by one block is handled
        // by later blocks in the same call; an up statue whose time has run out starts its down
        // animation in that same frame.
        if (m_active)
        {
            if (m_statueState == StatueStates.StatueMoveUp)
            {
                if (!m_visibleStatue)
                {
                    SetVisible(true);
                }
                PlayAnimationUp();
            }

            if (m_statueState == StatueStates.StatueUp)
            {
                // Permanent and button-only statues stay up; others sink once m_activationTimeEnd
                // passes.
                if (!m_activePermanent && !m_activateOnlyButtons && Time.time > m_activationTimeEnd)
                {
                    m_statueState = StatueStates.StatueMoveDown;
                }
            }

            if (m_statueState == StatueStates.StatueMoveDown)
            {
                // A broken statue that starts sinking clears m_active, so Tick does nothing on
                // later calls.
                if (IsBroken())
                {
                    m_active = false;
                }
                PlayAnimationDown();
            }

            if (m_statueState == StatueStates.StatueDown)
            {
                if (m_visibleStatue)
                {
                    SetVisible(false);
                }
                // Only random statues rise again on their own, after m_inactivationTimeEnd; every
                // other kind goes idle here until MoveUp or MoveDown.
                if (m_activeRandom && !m_activateOnlyButtons)
                {
                    if (Time.time > m_inactivationTimeEnd)
                    {
                        m_statueState = StatueStates.StatueMoveUp;
                    }
                }
                else
                {
                    m_active = false;
                }
                if (IsBroken())
                {
                    m_active = false;
                }
            }

            if (m_statueState == StatueStates.StatueBroken)
            {
                // Broken at time 10 with m_delayDownTime 2, the wreck is frozen and starts sinking
                // on the first Tick after time 12.
                if (Time.time > m_delayDownTimeEnd)
                {
                    DisablePhisics();
                    m_statueState = StatueStates.StatueMoveDown;
                }
            }

            // Runs once per break: the zero check keeps the delay from being rescheduled, and a
            // statue already sinking is left alone.
            if (IsBroken() && m_statueState != StatueStates.StatueMoveDown && m_delayDownTimeEnd == 0)
            {
                m_delayDownTimeEnd = Time.time + m_delayDownTime;
                m_statueState = StatueStates.StatueBroken;
            }
        }
    }

    private void OnDestroy()
    {
        // Notifies CutterManager only between Init and DeInit.
        if (IsRegistered())
        {
            CutterManager.Instance.DestroyCutter(this);
        }
    }

    public bool IsCanLock()
    {
        return m_canLock;
    }
    public bool IsRegistered()
    {
        return m_registered;
    }
    public bool IsActive()
    {
        // Reports whether the game object is active in the hierarchy; GetActive reports the state
        // machine's m_active flag instead.
        return Helper.activeInHierarchy(gameObject);
    }
    public bool IsHitImmune()
    {
        return m_hitImmune;
    }
    public bool IsRandomActivation()
    {
        return m_activeRandom;
    }
    public bool IsPermanentActivation()
    {
        return m_activePermanent;
    }
    public bool IsWithNotActivation()
    {
        return !m_activeRandom && !m_activePermanent;
    }
    public bool GetActive()
    {
        return m_active;
    }
    public string GetName()
    {
        return gameObject.name;
    }
    public int GetCurrentDestroyLevel()
    {
        return m_currentDestroyLevel;
    }
    public float GetDeffenceRadius()
    {
        return m_deffenceRadius;
    }
    public StatueStates GetState()
    {
        return m_statueState;
    }
    public void SetDeffenceRadius(float deffenceRadius)
    {
        m_deffenceRadius = deffenceRadius;
    }
    public Vector3 GetPosition()
    {
        return transform.position;
    }
    public void SetVisible(bool visible)
    {
        SetVisible(visible, true);
    }
    public void SetVisible(bool visible, bool skipParts)
    {
        // Renderers named platform are never toggled, and names containing Parts_ are skipped
        // unless skipParts is false; the collider and m_visibleStatue follow the same flag.
        MeshRenderer[] renderers = transform.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].gameObject.name == "platform" || (renderers[i].gameObject.name.Contains("Parts_") && skipParts))
            {
                continue;
            }
            renderers[i].enabled = visible;
        }
        SetCollision(visible);
        m_visibleStatue = visible;
    }
    public void SetCollision(bool visible)
    {
        // Looks up the first CapsuleCollider on this object or its children on every call.
        m_activeCapsuleCollider = transform.GetComponentInChildren<CapsuleCollider>();
        m_activeCapsuleCollider.enabled = visible;
    }
    public FriendlyType GetFriendlyType()
    {
        return m_friendlyType;
    }
    public void SetFriendlyType(FriendlyType type)
    {
        m_friendlyType = type;
    }

    protected override void SimulateBroken()
    {
        // Hides the previous stage before showing the next, so only one Broken_n and Base_n pair
        // is active; unlike the base version this does not set m_broken, which TakeDamage sets
        // only at zero durability.
        if (m_currentBroken >= 0)
        {
            string s = "Broken_" + m_currentBroken;
            Transform t = Utils.FindChildRecursive(transform, s).transform;
            t.gameObject.SetActive(false);
            s = "Base_" + m_currentBroken;
            t = Utils.FindChildRecursive(transform, s).transform;
            t.gameObject.SetActive(false);
        }

        ++m_currentBroken;
        string str = "Broken_" + m_currentBroken;
        m_brokenParts = Utils.FindChildRecursive(transform, str);
        m_brokenParts.gameObject.SetActive(true);

        str = "Base_" + m_currentBroken;
        m_brokenBase = Utils.FindChildRecursive(transform, str);
        m_brokenBase.gameObject.SetActive(true);

        // skipParts false shows every renderer, Parts_ ones included, and re-enables the collider.
        SetVisible(true, false);
        for (int i = 0; i < m_brokenParts.childCount; i++)
        {
            Rigidbody r = m_brokenParts.GetChild(i).rigidbody;
            // Pieces without a rigidbody are skipped; the rest get the same outward impulse and
            // spin as in Breakable.SimulateBroken.
            if (r == null) { continue; }
            r.velocity = Vector3.zero;

            Vector3 v1 = r.transform.position - transform.position;
            Vector3 v2 = new Vector3(1, 0, 0);
            if (v1.x > v1.y && v1.x > v1.z)
            {
                v2 = new Vector3(0, 1, 0);
            }
            Vector3 v3 = Vector3.Cross(v1, v2);
            v2 = Vector3.Cross(v3, v1);

            float angle = UnityEngine.Random.Range(0.0f, (float)Math.PI * 2.0f);
            Vector3 a0 = v2 * (float)Math.Sin(angle) + v3 * (float)Math.Cos(angle);
            float maxAngle = (float)(Math.PI * m_maxRandomAngle) / 180.0f;
            Quaternion quat = Quaternion.AngleAxis(UnityEngine.Random.Range(-maxAngle, maxAngle), a0);
            v1 = quat * v1;
            v1.Normalize();

            v1 *= UnityEngine.Random.Range(m_minIntensity, m_maxIntensity);
            r.AddForce(v1, ForceMode.Impulse);

            a0.Normalize();
            a0 *= UnityEngine.Random.Range(m_minRotation, m_maxRotation);
            r.AddTorque(a0, ForceMode.Impulse);
        }
    }

    void PlayAnimationDown()
    {
        if (transform.gameObject.animation.Play(m_animationNames[1]))
        {
            transform.gameObject.animation[m_animationNames[1]].normalizedTime = m_playTime * m_lengthInvDown;
            m_playTime += Time.deltaTime;
            if (m_playTime >= transform.gameObject.animation[m_animationNames[1]].length)
            {
                m_playTime = 0;
                if (m_activeRandom)
                {
                    // Random statues get a fresh hidden period drawn from m_minInactiveTime to
                    // m_maxInactiveTime; others keep m_inactivationTimeEnd as it was.
                    m_inactivationTimeEnd = Time.time + UnityEngine.Random.Range(m_minInactiveTime, m_maxInactiveTime);
                }
                m_statueState = StatueStates.StatueDown;
            }
        }
        // Cleared on every call, so the statue cannot be locked at any point while sinking.
        m_canLock = false;
    }
    void PlayAnimationUp()
    {
        if (transform.gameObject.animation.Play(m_animationNames[0]))
        {
            transform.gameObject.animation[m_animationNames[0]].normalizedTime = m_playTime * m_lengthInvUp;
            m_playTime += Time.deltaTime;
            if (m_playTime >= transform.gameObject.animation[m_animationNames[0]].length)
            {
                m_playTime = 0;
                // Random statues stay up for a time drawn from m_minActiveTime to m_maxActiveTime,
                // others for m_activationTime; Tick ignores this timeout for permanent and
                // button-only statues.
                if (m_activeRandom)
                {
                    m_activationTimeEnd = Time.time + UnityEngine.Random.Range(m_minActiveTime, m_maxActiveTime);
                }
                else
                {
                    m_activationTimeEnd = Time.time + m_activationTime;
                }
                m_canLock = true;
                m_statueState = StatueStates.StatueUp;
            }
        }
    }

    public override bool TakeDamage(float damage, Transform hitTransform)
    {
        if (!IsNeedTakeDamage())
        {
            return false;
        }
        // Durability is clamped at zero, but reaching zero does not call Break as
        // Breakable.TakeDamage does.
        if (Durability > damage)
        {
            Durability -= damage;
        }
        else
        {
            Durability = 0;
        }
        // Compares the next unused threshold with the remaining percent: with max 100 and levels
        // 70, 40, 0, a hit to 65 shows stage 0 and a later hit to 35 shows stage 1; only one stage
        // advances per hit, so a single hit from 100 to 30 shows just stage 0.
        if (m_currentDestroyLevel < m_destroyLevels.Length && m_destroyLevels[m_currentDestroyLevel] >= Durability * 100 / m_maxDurability)
        {
            Transform bestTransform = Utils.GetBestEffectPoint(hitTransform, m_effectPoints);
            EffectManager.Instance.PlayEffect(m_breakEffectID, bestTransform);
            Utils.FindChildRecursive(transform, "Normal").gameObject.SetActive(false);
            SimulateBroken();
            ++m_currentDestroyLevel;
        }

        if (Durability <= 0)
        {
            // Listeners are told on each hit that leaves durability at zero, and the method
            // returns true from then on, not only on the breaking hit.
            m_broken = true;
            m_canLock = false;
            GetListeners().CallMethod(i => i.OnCutterBroken(this));
        }
        
        return m_broken;
    }

    #region Setters
    public void SetActivePermanent(bool val) { m_activePermanent = val; }
    public void SetActiveRandom(bool val) { m_activeRandom = val; }
    public void SetActivateOnlyButtons(bool val) { m_activateOnlyButtons = val; }
    public void SetDelayDownTime(float val) { m_delayDownTime = val; }
    public void SetActivationTime(float val) { m_activationTime = val; }
    public void SetHitImmune(bool val) { m_hitImmune = val; }
    public void SetMinActiveTime(float val) { m_minActiveTime = val; }
    public void SetMaxActiveTime(float val) { m_maxActiveTime = val; }
    public void SetMinInactiveTime(float val) { m_minInactiveTime = val; }
    public void SetMaxInactiveTime(float val) { m_maxInactiveTime = val; }
    public void SetBrokenCount(int val) { m_brokenCount = val; }
    #endregion

    /// <summary>
    /// Listeners registered here receive OnCutterBroken from TakeDamage.
    /// </summary>
    public ListenersContainer<ICutterListener> GetListeners()
    {
        return m_listeners;
    }
}
