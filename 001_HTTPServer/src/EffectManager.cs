/*
 * Pools particle-effect objects loaded from Resources and hands them out for playback. Init builds
 * one pool (an array of EffectsInfo) per configured EffectsProperties entry, sized by
 * QualityManager, and CreateEffectGroup can append more pools at runtime; a pool's index in
 * m_effectsInfo is the effect id used by GetEffectId, PlayEffect and StopEffect. PlayEffect takes
 * an idle instance or, according to the entry's PriorityType, recycles a busy one, then positions
 * it, starts it and records it in m_activeEffectsInfo. Update returns finished instances to the
 * manager, level unload stops everything and drops runtime pools, and quality changes resize the
 * configured pools.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

public class EffectManager : SingletonGameObject<EffectManager>
{
    /// <summary>
    /// Selects how PlayEffect chooses an instance to recycle when no instance in the pool is free;
    /// the flags each value maps to are set in PlayEffect.
    /// </summary>
    public enum PriorityType
    {
        PT_Time,
        PT_Distance,
        PT_Priority,
        PT_Prior_And_Dist,
    }
    /// <summary>
    /// Inspector entry for one configured pool; its position in m_effectProperties is also its
    /// effect id.
    /// </summary>
    [Serializable]
    public class EffectsProperties
    {
        public string m_effectName;
        public PriorityType m_priorityType;
        /// <summary>
        /// Pool size used when QualityManager enables this effect; otherwise the pool is empty.
        /// </summary>
        public int m_countEffects;
        /// <summary>
        /// When set, EffectInstance moves the played effect m_radius units toward the camera.
        /// </summary>
        public bool m_needCameraOffset;
    }
    /// <summary>
    /// One pooled instance together with the components that Update and PlayWithPriority query to
    /// tell whether it is still playing.
    /// </summary>
    private class EffectsInfo
    {
        public ParticleEmitter m_particleEmiter;
        public GameObject m_gameObject;
        public EffectTimeLimiter m_timeLimiter;
        public Tail m_tail;
        /// <summary>
        /// Priority of the request that last played this instance; PT_Priority and
        /// PT_Prior_And_Dist pools compare it against new requests.
        /// </summary>
        public int m_priority;
        public List<ParticleSystem> m_particleSystems;
    }

    [UnityEngine.SerializeField]
    float m_radius = 1.5f;
    string m_path = "Prefabs/Effects/";
    /// <summary>
    /// Set between level unload and level load; PlayEffect rejects every call while it is set.
    /// </summary>
    bool m_locked;
    /// <summary>
    /// Pools indexed by effect id: the first m_effectProperties.Length entries match the configured
    /// properties, and any later ones come from runtime CreateEffectGroup calls.
    /// </summary>
    List<EffectsInfo[]> m_effectsInfo = new List<EffectsInfo[]>();
    /// <summary>
    /// Instances currently playing, newest first because EffectInstance inserts at index 0.
    /// </summary>
    List<EffectsInfo> m_activeEffectsInfo = new List<EffectsInfo>();
    public EffectsProperties[] m_effectProperties;
    /// <summary>
    /// Calls to this method are omitted unless the DEBUG_EFFECT_MANAGER symbol is defined.
    /// </summary>
    [Conditional("DEBUG_EFFECT_MANAGER")]
    void Log(string msg)
    {
    }
    protected override void Init()
    {
        base.Init();
        int effectSize = m_effectProperties.Length;
        m_locked = false;
        // Pools are created in property order so that pool i belongs to m_effectProperties[i].
        for (int i = 0; i < effectSize; i++)
        {
            CreateEffectGroup(m_effectProperties[i].m_effectName, m_effectProperties[i].m_countEffects, false);
        }
        LoadingScreen.Instance.EventLevelLoad += OnLevelLoad;
        LoadingScreen.Instance.EventLevelUnload += OnLevelUnload;

        QualityManager.Instance.EventQualityChanged += OnQualityChanged;
    }

    protected override void DeInit()
    {
        base.DeInit();
        // Unsubscribes only from managers that still exist.
        if (LoadingScreen.TryInstance != null)
        {
            LoadingScreen.Instance.EventLevelLoad -= OnLevelLoad;
            LoadingScreen.Instance.EventLevelUnload -= OnLevelUnload;
        }

        if (QualityManager.TryInstance != null)
        {
            QualityManager.Instance.EventQualityChanged -= OnQualityChanged;
        }
    }

    GameObject CreateEffect(string name)
    {
        // Loads the prefab from Prefabs/Effects/ plus the name and instantiates it; go stays null
        // if nothing is loaded.
        GameObject go = Instantiate(ResourcesProvider.LoadSync(m_path + name, typeof(GameObject))) as GameObject;
        if (go != null)
        {
            // Strips the clone suffix so the object name equals the prefab name, which GetEffectId
            // compares for runtime pools.
            go.name = go.name.DeleteSuffix("(Clone)");
            // Parents the pooled object to the manager at its local origin with no rotation.
            go.transform.parent = transform;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localPosition = Vector3.zero;
            var reses = go.GetComponentsInChildren<Renderer>(true);
            if ((reses != null) && (reses.Length > 0))
            {
                QualityManager.Instance.ApplyDynamicHighMaterialQuality(reses);
            }
            // Pooled objects persist across scene loads; OnLevelUnload takes them back from level
            // objects.
            DontDestroyOnLoad(go.gameObject);
        }

        return go;
    }

    /// <summary>
    /// Создает группу обьектов эффектов в количестве,
    /// которое соответсвует текущему качеству эффектов
    /// </summary>
    public int CreateEffectGroup(string effectName, int effectCount, bool collectChildrenEffects = false)
    {
        // When QualityManager disables the effect, the pool is a zero-length array, so the
        // returned id is valid but PlayEffect finds no instance and returns null.
        m_effectsInfo.Add(new EffectsInfo[QualityManager.Instance.UseEffect(effectName) ? effectCount : 0]);
        int group = m_effectsInfo.Count - 1;
        for (int i = 0; i < m_effectsInfo[group].Length; i++)
        {
            m_effectsInfo[group][i] = CreateEffectsInfo(effectName, collectChildrenEffects);
        }
        return group;
    }

    /// <summary>
    /// Builds one pooled instance: it instantiates the prefab, collects its playback components,
    /// stops its particle systems and deactivates it, so the instance starts out free for
    /// PlayWithPriority.
    /// </summary>
    EffectsInfo CreateEffectsInfo(string effectName, bool collectChildrenEffects = false)
    {
        EffectsInfo activeEffectI = new EffectsInfo();

        activeEffectI.m_gameObject = CreateEffect(effectName);
        activeEffectI.m_particleEmiter = activeEffectI.m_gameObject.GetComponent<ParticleEmitter>();
        activeEffectI.m_particleSystems = new List<ParticleSystem>();
        activeEffectI.m_particleSystems.Add(activeEffectI.m_gameObject.GetComponent<ParticleSystem>());
        if (collectChildrenEffects)
        {
            // Children are added only on request; otherwise only the root's ParticleSystem is
            // tracked.
            activeEffectI.m_particleSystems.AddRange(activeEffectI.m_gameObject.GetComponentsInChildren<ParticleSystem>().ToList());
        }
        // Drops the null entry left when the root has no ParticleSystem.
        activeEffectI.m_particleSystems.RemoveAll(ps => ps == null);
        activeEffectI.m_timeLimiter = activeEffectI.m_gameObject.GetComponent<EffectTimeLimiter>();
        activeEffectI.m_tail = activeEffectI.m_gameObject.GetComponent<Tail>();
        activeEffectI.m_priority = 0;

        if (activeEffectI.m_tail != null)
        {
            activeEffectI.m_tail.Init();
        }

        if (activeEffectI.m_particleSystems.Count > 0)
        {
            activeEffectI.m_particleSystems.ForEach(ps => { ps.Stop(true); });
        }

        // Inactive objects count as free in PlayWithPriority and as finished in Update.
        activeEffectI.m_gameObject.SetActive(false);
        return activeEffectI;
    }

    /// <summary>
    /// get effect id by name
    /// </summary>
    /// <returns> effect id or -1 if effect not found</returns>
    public int GetEffectId(string name)
    {
        int size = m_effectsInfo.Count;
        for (int i = 0; i < size; i++)
        {
            // A configured id matches by property name; if that fails, or for a runtime pool, the
            // name of the pool's first object is compared. Example: with 3 properties and 5 pools,
            // ids 3 and 4 can match only through the object name, and an empty pool can't match
            // that way.
            if ((i < m_effectProperties.Length) && (name == m_effectProperties[i].m_effectName))
            {
                return i;
            }
            else if ((m_effectsInfo[i].Length > 0) &&
                (name == m_effectsInfo[i][0].m_gameObject.name))
            {
                return i;
            }
        }
        return -1;
    }

    public GameObject PlayEffect(int id, Transform parent)
    {
        return PlayEffect(id, parent, Vector3.zero, Quaternion.identity);
    }

    public GameObject PlayEffect(int id, Transform parent, Vector3 pos, Quaternion rot, bool posGlobal = false, bool rotGlobal = false, int priority = 0)
    {
        // Rejects negative ids, ids past both the property list and the pool list, and any call
        // while locked.
        if ((id < 0) || (id >= m_effectProperties.Length && id >= m_effectsInfo.Count) || m_locked)
        {
            Assert.Throw("effect id incorrect");
            return null;
        }

        // Runtime pools have no properties entry, so they use distance-based recycling and no
        // priority.
        if (id >= m_effectProperties.Length && id < m_effectsInfo.Count)
        {
            return PlayWithPriority(id, parent, pos, rot, posGlobal, rotGlobal, 0, true, false);
        }

        // The flags passed on are (distance, priority). PT_Time uses neither, so a full pool
        // returns null; PT_Distance recycles by distance, PT_Priority by priority and
        // PT_Prior_And_Dist by both. Only the priority types pass the caller's priority; the
        // others record 0.
        switch (m_effectProperties[id].m_priorityType)
        {
            case PriorityType.PT_Time:
                return PlayWithPriority(id, parent, pos, rot, posGlobal, rotGlobal, 0, false, false);
            case PriorityType.PT_Distance:
                return PlayWithPriority(id, parent, pos, rot, posGlobal, rotGlobal, 0, true, false);
            case PriorityType.PT_Priority:
                return PlayWithPriority(id, parent, pos, rot, posGlobal, rotGlobal, priority, false, true);
            case PriorityType.PT_Prior_And_Dist:
                return PlayWithPriority(id, parent, pos, rot, posGlobal, rotGlobal, priority, true, true);
        }

        return null;
    }

    void OnLevelUnload()
    {
        // Blocks PlayEffect until OnLevelLoad clears the flag.
        m_locked = true;
        // Takes active instances from the end of the list: each is moved back under the manager,
        // deactivated, stopped and removed.
        while (m_activeEffectsInfo.Count > 0)
        {
            m_activeEffectsInfo[m_activeEffectsInfo.Count - 1].m_gameObject.transform.parent = transform;
            m_activeEffectsInfo[m_activeEffectsInfo.Count - 1].m_gameObject.SetActive(false);
            if (m_activeEffectsInfo[m_activeEffectsInfo.Count - 1].m_particleSystems.Count > 0)
            {
                m_activeEffectsInfo[m_activeEffectsInfo.Count - 1].m_particleSystems.ForEach(ps => { ps.Stop(true); });
            }
            m_activeEffectsInfo.RemoveAt(m_activeEffectsInfo.Count - 1);
        }
        // Runtime pools always sit after the configured ones, so removing from the end of
        // m_effectsInfo destroys exactly those. Example: 4 properties and 6 pools destroys pools 5
        // and 4.
        if (m_effectProperties.Length != m_effectsInfo.Count)
        {
            int countOfCreatedEffects = m_effectsInfo.Count - m_effectProperties.Length;
            for (int i = 0; i < countOfCreatedEffects; ++i)
            {
                EffectsInfo[] currentInfo = m_effectsInfo[m_effectsInfo.Count - 1];
                for (int j = 0; j < currentInfo.Length; ++j)
                {
                    DestroyImmediate(currentInfo[j].m_gameObject);
                }
                m_effectsInfo.RemoveAt(m_effectsInfo.Count - 1);
            }
        }
    }

    void OnLevelLoad(string name)
    {
        m_locked = false;
    }

    void Update()
    {
        // An instance is done when it is inactive; otherwise it is done, in this order, when its
        // time limiter with a positive m_maxTime reports finished, when its legacy emitter holds
        // no particles, or when all its particle systems hold no particles. An active instance
        // with none of these components stays in the list.
        for (int i = 0; i < m_activeEffectsInfo.Count; i++)
        {
            EffectsInfo effectI = m_activeEffectsInfo[i];
            bool maybeFinished = !Helper.activeInHierarchy(effectI.m_gameObject);

            if (!maybeFinished)
            {
                if (effectI.m_timeLimiter != null && effectI.m_timeLimiter.m_maxTime > 0)
                {
                    maybeFinished = effectI.m_timeLimiter.IsFinished();
                }
                else if (effectI.m_particleEmiter != null)
                {
                    maybeFinished = effectI.m_particleEmiter.particleCount == 0;
                }
                else if (effectI.m_particleSystems.Count > 0)
                {
                    maybeFinished = effectI.m_particleSystems.All(ps => ps.particleCount == 0);
                }
            }

            if (maybeFinished)
            {
                StopEffect(effectI);
                // StopEffect removed this element, so the index steps back to visit the element
                // that moved into its place.
                --i;
            }
        }
    }

    public void StopEffect(int effectID)
    {
        // Out-of-range ids are ignored; only members of the pool that are in the active list are
        // stopped.
        if (effectID >= m_effectsInfo.Count || effectID < 0)
        {
            return;
        }

        EffectsInfo[] effectGroup = m_effectsInfo[effectID];
        foreach (EffectsInfo effectInfo in effectGroup)
        {
            if (m_activeEffectsInfo.Contains(effectInfo))
            {
                StopEffect(effectInfo);
            }
        }

        return;
    }
    void StopEffect(EffectsInfo activeEffectsI)
    {
        // Returns the object to the manager so it no longer follows the transform it was attached
        // to.
        activeEffectsI.m_gameObject.transform.parent = transform;
        // Objects without particle systems are deactivated. Objects with systems stay active and
        // are only stopped, and PlayWithPriority treats them as free once no system is playing.
        if (activeEffectsI.m_particleSystems.Count == 0)
        {
            activeEffectsI.m_gameObject.SetActive(false);
        }
        else
        {
            activeEffectsI.m_particleSystems.ForEach(ps => { ps.Stop(true); });
        }

        // The instance must be in the active list; both callers ensure this.
        int effectIndex = m_activeEffectsInfo.IndexOf(activeEffectsI);

        m_activeEffectsInfo.RemoveAt(effectIndex);
    }

    Vector3 GetCameraPos()
    {
        // The main menu uses the frontend's current camera; everywhere else uses the main camera
        // from CameraManager.
        if (GameManager.Instance.GetState().IsMainMenu())
        {
            return FrontendManager.Instance().GetCurrentCamera().transform.position;
        }
        else
        {
            return SingletonManual<CameraManager>.Instance.GetMainCamera().transform.position;
        }
    }

    /// <summary>
    /// Takes a free instance at once: one that is inactive, or that has particle systems none of
    /// which is playing. Otherwise, with priorityEnable, busy instances above the current threshold
    /// (starting at the requested priority) are skipped, and each lower one becomes the choice and
    /// lowers the threshold. With distanceEnable, instances not decided by priority are chosen if
    /// they are farther from the camera than the new position and than any earlier choice. Returns
    /// null when nothing qualifies.
    /// </summary>
    private GameObject PlayWithPriority(int id, Transform parent, Vector3 pos, Quaternion rot, bool posGlobal, bool rotGlobal, int priority, bool distanceEnable, bool priorityEnable)
    {
        Vector3 playerPos = GetCameraPos();
        float distance = 0;

        EffectsInfo choosedEffect = null;
        int choosedPriority = priority;
        if (distanceEnable)
        {
            Vector3 globalPos = pos;
            if (parent != null)
            {
                // Puts pos in world space through the parent's rotation and position, so its
                // distance from the camera can be measured.
                globalPos = parent.rotation * pos + parent.position;
            }
            distance = Vector3.Distance(playerPos, globalPos);
        }
        float currentDistance = 0;
        foreach (EffectsInfo effectI in m_effectsInfo[id])
        {
            if (!Helper.activeInHierarchy(effectI.m_gameObject) ||
                ((effectI.m_particleSystems.Count > 0) && effectI.m_particleSystems.All(ps => !ps.isPlaying)))
            {
                choosedEffect = effectI;
                break;
            }
            if (priorityEnable)
            {
                // Example: a request with priority 2 meets busy instances with priorities 3, 1 and
                // 0. The 3 is skipped, the 1 is chosen and the threshold becomes 1, then the 0 is
                // chosen, so the priority-0 instance is recycled.
                if (effectI.m_priority > choosedPriority)
                {
                    continue;
                }
                else if (effectI.m_priority < choosedPriority)
                {
                    choosedPriority = effectI.m_priority;
                    choosedEffect = effectI;
                    continue;
                }
            }
            if (distanceEnable)
            {
                currentDistance = Vector3.Distance(playerPos, effectI.m_gameObject.transform.position);
                // The bar starts at the new effect's distance, so only instances farther from the
                // camera than the new position can be recycled, and the farthest one wins.
                if (currentDistance > distance)
                {
                    distance = currentDistance;
                    choosedEffect = effectI;
                }
            }
        }
        if (choosedEffect != null)
        {
            // Clears particles left over from the previous play.
            if (choosedEffect.m_particleEmiter != null)
            {
                choosedEffect.m_particleEmiter.ClearParticles();
            }
            if (choosedEffect.m_particleSystems.Count > 0)
            {
                choosedEffect.m_particleSystems.ForEach(ps => { ps.Clear(); });
            }

            // An active instance without particle systems is deactivated first, so EffectInstance
            // activates it again from an inactive state.
            if (Helper.activeInHierarchy(choosedEffect.m_gameObject) &&
                (choosedEffect.m_particleSystems.Count == 0))
            {
                choosedEffect.m_gameObject.SetActive(false);
            }
            // The instance now carries the new request's priority for later comparisons.
            choosedEffect.m_priority = priority;
            return EffectInstance(id, choosedEffect, parent, pos, rot, posGlobal, rotGlobal);
        }
        return null;
    }

    GameObject EffectInstance(int id, EffectsInfo effectI, Transform parent, Vector3 pos, Quaternion rot, bool posGlobal, bool rotGlobal)
    {
        // Instances with a Tail are not positioned; instead the Tail is reset and given the parent
        // as the transform to follow.
        if (effectI.m_tail == null)
        {
            // Without a parent, pos and rot are world values under the manager; with a parent,
            // posGlobal and rotGlobal choose world or local space for each one.
            if (parent == null)
            {
                effectI.m_gameObject.transform.parent = transform;
                effectI.m_gameObject.transform.position = pos;
                effectI.m_gameObject.transform.rotation = rot;
            }
            else
            {
                effectI.m_gameObject.transform.parent = parent;
                if (posGlobal)
                {
                    effectI.m_gameObject.transform.position = pos;
                }
                else
                {
                    effectI.m_gameObject.transform.localPosition = pos;
                }
                if (rotGlobal)
                {
                    effectI.m_gameObject.transform.rotation = rot;
                }
                else
                {
                    effectI.m_gameObject.transform.localRotation = rot;
                }
            }
        }
        else
        {
            effectI.m_tail.Reset();
            effectI.m_tail.m_bodyTransform = parent;
        }

        if ((id < m_effectProperties.Length) && m_effectProperties[id].m_needCameraOffset)
        {
            // Example: with the camera at (0, 0, 10), the effect at the origin and m_radius 1.5,
            // the effect moves to (0, 0, 1.5).
            Vector3 cameraOffset = (GetCameraPos() - effectI.m_gameObject.transform.position).normalized * m_radius;
            effectI.m_gameObject.transform.position += (m_effectProperties[id].m_needCameraOffset ? cameraOffset : Vector3.zero);
        }

        Helper.SetActiveWithChilds(effectI.m_gameObject, true);
        if (effectI.m_particleSystems.Count > 0)
        {
            effectI.m_particleSystems.ForEach(ps => { ps.Play(); });
        }

        if (effectI.m_particleEmiter != null)
        {
            // Advances the legacy emitter by one frame's time right after activation.
            effectI.m_particleEmiter.Simulate(Time.deltaTime);
        }
        if (effectI.m_timeLimiter != null)
        {
            effectI.m_timeLimiter.Restart();
        }

        // Restarts material animations on the instance and its children.
        MaterailAnimatedOptions[] opts = effectI.m_gameObject.transform.GetComponentsInChildren<MaterailAnimatedOptions>();
        int size = opts.Length;
        for (int i = 0; i < size; ++i)
        {
            opts[i].Restart();
        }

        // Registers the instance so Update can detect when it finishes.
        m_activeEffectsInfo.Insert(0, effectI);
        return effectI.m_gameObject;
    }

    /// <summary>
    /// Resizes each configured pool to the count QualityManager now allows, while runtime pools
    /// keep their size. Shrinking keeps the first instances and destroys the rest; growing keeps
    /// the existing instances and appends new ones.
    /// </summary>
    private void OnQualityChanged(QualityManager.Quality oldQuality, QualityManager.Quality newQuality)
    {
        int effCnt = m_effectProperties.Length;
        bool needCreateEffects = false;
        for (int i = 0; i < effCnt; i++)
        {
            var curProp = m_effectProperties[i];
            var curEffectInfo = m_effectsInfo[i];

            int needCnt = QualityManager.Instance.UseEffect(curProp.m_effectName) ? curProp.m_countEffects : 0;
            if (curEffectInfo.Length == needCnt)
            {
                continue;
            }

            EffectsInfo[] newArr = new EffectsInfo[needCnt];
            m_effectsInfo[i] = newArr;
            if (needCnt < curEffectInfo.Length)
            {
                for (var j = 0; j < needCnt; j++)
                {
                    newArr[j] = curEffectInfo[j];
                }

                for (var j = needCnt; j < curEffectInfo.Length; j++)
                {
                    EffectsInfo dropped = curEffectInfo[j];
                    // The instance leaves the active list before it is destroyed, so Update
                    // doesn't reach it afterwards.
                    m_activeEffectsInfo.RemoveAll(e => e == dropped);
                    Destroy(dropped.m_gameObject);
                }
            }
            else
            {
                for (int j = 0; j < curEffectInfo.Length; j++)
                {
                    newArr[j] = curEffectInfo[j];
                }
                needCreateEffects = true;
                for (int j = curEffectInfo.Length; j < needCnt; j++)
                {
                    // New instances track only their root ParticleSystem.
                    newArr[j] = CreateEffectsInfo(curProp.m_effectName);
                }
            }
        }

        // Runs when the high-material setting changed or new instances were made. It reapplies
        // material quality to every renderer under the manager, then initializes new material
        // animations and refreshes the ones already initialized.
        if ((oldQuality.m_highMaterial != newQuality.m_highMaterial) || needCreateEffects)
        {
            QualityManager.Instance.ApplyDynamicHighMaterialQuality(GetComponentsInChildren<Renderer>(true));
            MaterailAnimatedOptions[] materailAnimatedOptions = GetComponentsInChildren<MaterailAnimatedOptions>(true);
            foreach (var mao in materailAnimatedOptions)
            {
                if (mao.IsInited() == false)
                {
                    mao.Init();
                }
                else
                {
                    mao.UpdateMaterialOptions();
                }
            }
        }
    }
}
