/*
 * Owns a character's visible meshes and its dismemberment. Init finds the solid mesh with its LOD
 * variants and, for each part, a tag bone plus precut and cutoff meshes under the character's Mesh
 * transform. A hit's PunchInfo marks parts to hide, cut off or show precut. Gore then detaches the
 * marked cutoff pieces as physics bodies and hides the solid mesh, FinishGore freezes the pieces,
 * and Assemble puts everything back. IsGore blocks SetVisible while the body is split, and DeInit
 * unloads the streamed renderers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class CharacterMeshController
{
    /// <summary>
    /// Per-part state: Cuttoff and Hide count as splitting the body, Precut only swaps in the
    /// precut mesh, and Number means Gore has already handled the part until Assemble resets it to
    /// None.
    /// </summary>
    public enum GoreType
    {
        None = 0,
        Cuttoff,
        Precut,
        Hide,
        Number
    }

    /// <summary>
    /// One detachable body part; PrepareParts clears m_enabled unless its tag, precut mesh and a
    /// cutoff with collider and rigidbody were all found.
    /// </summary>
    public class Part
    {
        public bool m_enabled = true;
        public CharacterPart m_partType = CharacterPart.None;
        public GoreType m_goreType = GoreType.None;
        public int m_effectId = -1;
        public string m_effectName;
        public Transform m_tag;
        public Transform m_cutoff;
        public float m_force;
        public float m_torque; // Экспериментально величина 100 кажется нормальной.
        /// <summary>
        /// m_orient is the cutoff's local pose under the cutoff container, and m_deltaOrient is its
        /// local pose relative to the tag bone; PrepareParts captures both once.
        /// </summary>
        public Orientation m_orient;
        public Orientation m_deltaOrient;
        public StreamMeshRenderer m_cutoffRenderer;
        public StreamSkinnedMeshRenderer m_precutRenderer;

        public Part(CharacterPart partType, string effectName, float force, float torque)
        {
            m_partType = partType;
            m_effectName = effectName;
            m_force = force;
            m_torque = torque;
        }
        /// <summary>
        /// Does nothing when no precut renderer exists; PrepareParts disables any part that lacks
        /// one.
        /// </summary>
        public void LoadPrecut()
        {
            if (m_precutRenderer != null)
                m_precutRenderer.Load();
        }

        public void UnloadPrecut()
        {
            if (m_precutRenderer != null)
                m_precutRenderer.Unload();
        }

        public void LoadCutoff()
        {
            if (m_cutoffRenderer != null)
                m_cutoffRenderer.Load();
        }

        public void UnloadCutoff()
        {
            if (m_cutoffRenderer != null)
                m_cutoffRenderer.Unload();
        }
    }

    public struct Orientation
    {
        public Vector3 m_position;
        public Quaternion m_rotation;

        public Orientation(Vector3 p, Quaternion r)
        {
            m_position = p;
            m_rotation = r;
        }

        public Orientation(Transform t)
        {
            m_position = t.localPosition;
            m_rotation = t.localRotation;
        }
    }

    private Character m_character;
    protected Part[] m_parts;
    protected Transform m_meshPrecut;
    protected Transform m_meshCutoff;
    protected Transform m_rootMesh;
    protected GeometrySwitchingOptions m_LODSwitcher;
    /// <summary>
    /// Jitter added to each axis of a cutoff's launch direction before the direction is normalized.
    /// </summary>
    protected float m_range = 0.5f;
    /// <summary>
    /// Index 0 is the main solid mesh when one was found; Gore and Assemble toggle only that
    /// entry's GameObject.
    /// </summary>
    protected List<StreamSkinnedMeshRenderer> m_solidMeshRenderers = new List<StreamSkinnedMeshRenderer>();

    public CharacterMeshController()
    {
        // With this empty array every loop over parts does nothing; parts exist only if m_parts is
        // replaced before Init runs.
        m_parts = new Part[0];
        OutlineControllers = new List<OutlineAnimationController>(2);
    }

    [Conditional("DEBUG_MESH_CONTROLLER")]
    protected void Log(string msg)
    {
    }

    public virtual void Init(Character c)
    {
        Character = c;
        PrepareParts();

        // The true argument includes inactive children, so outline controllers on hidden objects
        // are registered too.
        OutlineAnimationController[] controllers = Character.GetComponentsInChildren<OutlineAnimationController>(true);
        OutlineControllers.AddRange(controllers);

        foreach (OutlineAnimationController controller in controllers)
        {
            SingletonManual<OutlineManager>.Instance.Register(controller);
        }

    }

    public virtual void DeInit()
    {
        // The streamed meshes are unloaded before the lists that reference them are cleared.
        UnloadSolidMeshes();
        UnloadGore();
        m_solidMeshRenderers.Clear();
        OutlineControllers.Clear();
    }

    public void SetVisible(bool isVisible)
    {
        // While the body is split, visibility requests are ignored so the hidden solid mesh is not
        // switched back on; Assemble calls this again after clearing IsGore.
        if (IsGore)
            return;
        foreach (StreamSkinnedMeshRenderer renderer in m_solidMeshRenderers)
        {
            renderer.SkinnedMeshRenderer.enabled = isVisible;
        }
        OnSetVisible(isVisible);
    }
    protected virtual void OnSetVisible(bool isVisible)
    {
    }

    public void PreparePartByPunchInfo(Punchable.PunchInfo info)
    {
        // An invalid PunchInfo raises an assertion and changes nothing.
        if (!info.m_valid)
        {
            Assert.Throw("Something wrong. Dead from bleeding already used PunchInfo..");

            return;
        }

        bool isViolenceEnable = SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsViolenceEnable;

        int countSplittedParts = 0;
        foreach (Part part in m_parts)
        {
            if (!part.m_enabled)
                continue;
            // Parts already processed by Gore keep their state.
            if (part.m_goreType == GoreType.Number)
                continue;

            // With violence disabled no part is classified, so the count stays 0 and no renderer
            // changes.
            if (!isViolenceEnable)
                continue;

            // The masks are checked in priority order, so a part in both the hide and cutoff masks
            // is hidden; a part in no mask reverts to None.
            if (info.m_partHide.HasFlag(part.m_partType))
            {
                part.m_goreType = GoreType.Hide;
                ++countSplittedParts;
            }
            else if (info.m_partCutoff.HasFlag(part.m_partType))
            {
                part.m_goreType = GoreType.Cuttoff;
                ++countSplittedParts;
            }
            else if (info.m_partPrecut.HasFlag(part.m_partType))
            {
                part.m_goreType = GoreType.Precut;
            }
            else
            {
                part.m_goreType = GoreType.None;
            }
        }

        // Renderers change only when at least one part is hidden or cut off; a hit that marks only
        // precut parts leaves the meshes as they are.
        if (countSplittedParts > 0)
        {
            // Disabled parts are also visited here; their gore type is normally None, so this
            // branch uses their precut renderer when they have one.
            foreach (Part part in m_parts)
            {
                switch (part.m_goreType)
                {
                    case CharacterMeshController.GoreType.None:
                    case CharacterMeshController.GoreType.Precut:
                        if (part.m_precutRenderer != null)
                            part.m_precutRenderer.GameObject.SetActive(true);
                        part.LoadPrecut();
                        part.UnloadCutoff();
                        break;
                    case CharacterMeshController.GoreType.Cuttoff:
                        part.LoadCutoff();
                        part.UnloadPrecut();
                        break;
                    case CharacterMeshController.GoreType.Hide:
                        // A hidden part keeps neither its precut nor its cutoff mesh loaded.
                        part.UnloadPrecut();
                        part.UnloadCutoff();
                        break;
                    case CharacterMeshController.GoreType.Number:
                        break;
                }
            }
        }
    }

    public void Gore()
    {
        bool isViolenceEnable = SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsViolenceEnable;

        foreach (Part part in m_parts)
        {
            // Disabled, untouched and already finished parts are skipped.
            if (!part.m_enabled || part.m_goreType == GoreType.None || part.m_goreType == GoreType.Number) continue;
            OnDisassemblePart(part);
            if (part.m_effectId != -1)
                SingletonGameObject<EffectManager>.Instance.PlayEffect(part.m_effectId, part.m_tag, Vector3.zero, Quaternion.identity, false, false, 0);

            // A precut part stays on the body: it gets the hook and the effect, then is marked
            // done without being detached.
            if (part.m_goreType == GoreType.Precut)
            {
                part.m_goreType = GoreType.Number;
                continue;
            }

            // With violence off the part keeps its mark and is not detached.
            if (!isViolenceEnable) continue;

            // The first detached part switches the character into gore mode: the LOD switcher is
            // pinned with int.MaxValue and the main solid mesh is hidden.
            if (!IsGore)
            {
                IsGore = true;
                if (m_LODSwitcher)
                    m_LODSwitcher.SetFixedLod(int.MaxValue);
                m_solidMeshRenderers[0].GameObject.SetActive(false);
            }

            // Parenting to the tag and applying the delta pose places the piece where it sits on
            // the posed body; moving it under the shared parts holder stops it from following the
            // skeleton.
            part.m_cutoff.parent = part.m_tag;
            part.m_cutoff.localPosition = part.m_deltaOrient.m_position;
            part.m_cutoff.localRotation = part.m_deltaOrient.m_rotation;
            part.m_cutoff.parent = SingletonManual<CharacterManager>.Instance.GetCharacterPartsHolder();

            // A hidden part is positioned but stays inactive, so it vanishes.
            if (part.m_goreType != GoreType.Hide)
            {
                part.m_cutoff.gameObject.SetActive(true);

                UnityEngine.Rigidbody body = part.m_cutoff.rigidbody;
                body.velocity = Vector3.zero;
                Vector3 dir = part.m_tag.TransformDirection(Vector3.forward);
                // Each axis of the tag's forward vector is jittered by up to m_range. Example:
                // forward (0,0,1) with range 0.5 gives x and y in [-0.5,0.5] and z in [0.5,1.5];
                // after normalizing, the launch speed equals m_force.
                dir.x = UnityEngine.Random.Range(dir.x - m_range, dir.x + m_range);
                dir.y = UnityEngine.Random.Range(dir.y - m_range, dir.y + m_range);
                dir.z = UnityEngine.Random.Range(dir.z - m_range, dir.z + m_range);
                dir.Normalize();
                dir *= part.m_force;
                body.AddForce(dir, ForceMode.VelocityChange);

                // Spin is applied only about the y and z axes, with the same magnitude on both.
                body.AddTorque(0f, part.m_torque, part.m_torque, ForceMode.VelocityChange);
            }

            part.m_goreType = GoreType.Number;
        }
    }

    public void FinishGore()
    {
        foreach (Part part in m_parts)
        {
            // Every part touched by a hit, including those marked Number, is frozen and returned
            // under the cutoff container.
            if (part.m_goreType != CharacterMeshController.GoreType.None)
            {
                part.m_cutoff.collider.enabled = false;
                part.m_cutoff.rigidbody.useGravity = false;
                part.m_cutoff.rigidbody.Sleep();
                part.m_cutoff.parent = m_meshCutoff;
            }
        }
    }

    public void Assemble()
    {
        foreach (CharacterMeshController.Part part in m_parts)
        {
            // Every precut mesh is hidden and unloaded, whatever the state of its part.
            if (part.m_precutRenderer != null)
                part.m_precutRenderer.GameObject.SetActive(false);
            part.UnloadPrecut();
            if (part.m_goreType != CharacterMeshController.GoreType.None)
            {
                part.m_cutoff.gameObject.SetActive(false);
                part.m_goreType = CharacterMeshController.GoreType.None;
                part.UnloadCutoff();
                // m_orient is local to m_meshCutoff, so this restores the original pose only after
                // FinishGore has reparented the piece there.
                part.m_cutoff.localRotation = part.m_orient.m_rotation;
                part.m_cutoff.localPosition = part.m_orient.m_position;
                part.m_cutoff.collider.enabled = true;
                part.m_cutoff.rigidbody.useGravity = true;
                OnAssemblePart(part);
            }
        }

        // -1 releases the LOD that Gore pinned.
        if (m_LODSwitcher)
            m_LODSwitcher.SetFixedLod(-1);
        m_solidMeshRenderers[0].GameObject.SetActive(true);
        // IsGore must be cleared before SetVisible, which ignores calls while it is set.
        IsGore = false;
        SetVisible(true);
    }

    protected virtual void OnAssemblePart(Part part)
    {
    }

    protected virtual void OnDisassemblePart(Part part)
    {
    }

    private void PrepareParts()
    {
        // All lookups start from the child named Mesh of the character's transform.
        m_rootMesh = Character.GetTransform().Find("Mesh");

        m_LODSwitcher = m_rootMesh.GetComponent<GeometrySwitchingOptions>();
        // A switcher found unregistered while the LOD manager exists is reported by assertion and
        // then registered here.
        if (m_LODSwitcher != null && !m_LODSwitcher.IsRegistered() && SingletonManual<LODManager>.TryInstance != null)
        {
            Assert.Throw("GeometrySwitchingOptions. Check this situation");
            SingletonManual<LODManager>.Instance.Register(m_LODSwitcher);
        }

        // find meshes
        Transform t = m_rootMesh.FindChild("mesh_solid");
        if (t != null)
        {
            // make it more comfortable to get it. Always first element.
            m_solidMeshRenderers.Add(new StreamSkinnedMeshRenderer(t));
        }
        // LOD variants are numbered 01 to 04; the search stops at the first missing name, so later
        // levels after a gap are not collected.
        for (int i = 1; i < 5; ++i)
        {
            t = m_rootMesh.FindChild("mesh_solid_LOD_0" + i.ToString());
            if (t == null) break;
            m_solidMeshRenderers.Add(new StreamSkinnedMeshRenderer(t));
        }

        m_meshPrecut = m_rootMesh.Find("mesh_precut");
        m_meshCutoff = m_rootMesh.Find("mesh_cutoff");

        foreach (Part p in m_parts)
        {
            // Searching for tags
            p.m_tag = Utils.FindChildRecursive(m_rootMesh, "tag_" + p.m_partType.ToString());
            // Tags are searched through the whole hierarchy, while precut and cutoff meshes are
            // direct children of their containers, named after the part type.
            p.m_enabled &= (p.m_tag != null);

            // Searching for precut
            Transform t2 = m_meshPrecut.Find(p.m_partType.ToString() + "_precut");
            if (t2 != null)
            {
                p.m_precutRenderer = new StreamSkinnedMeshRenderer(t2);
                // Renderers start inactive; PreparePartByPunchInfo and Gore activate them.
                p.m_precutRenderer.GameObject.SetActive(false);
            }
            p.m_enabled &= (t2 != null);

            // Searching for cutoffs
            p.m_cutoff = m_meshCutoff.Find(p.m_partType.ToString() + "_cutoff");
            if (p.m_cutoff != null)
            {
                p.m_cutoffRenderer = new StreamMeshRenderer(p.m_cutoff);
                p.m_cutoffRenderer.GameObject.SetActive(false);

            }
            p.m_enabled &= (p.m_cutoff != null && p.m_cutoff.collider != null && p.m_cutoff.rigidbody != null);

            if (!p.m_enabled) continue;

            // Get effect ID from name
            p.m_effectId = -1;
            // The effect id is resolved only if violence is enabled at Init; otherwise it stays -1
            // and Gore plays no effect for this part.
            if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsViolenceEnable)
                p.m_effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(p.m_effectName);

            // Orientation acquiring
            p.m_orient = new Orientation(p.m_cutoff);

            // Delta orientation calculating
            p.m_cutoff.parent = p.m_tag;
            // Reparenting keeps the world pose, so the local pose read under the tag is the offset
            // from tag to piece that Gore applies.
            p.m_deltaOrient = new Orientation(p.m_cutoff);

            // Restore parent
            p.m_cutoff.parent = m_meshCutoff;
        }
    }

    protected void UnloadGore()
    {
        foreach (Part part in m_parts)
        {
            part.UnloadCutoff();
            part.UnloadPrecut();
        }
    }

    protected void UnloadSolidMeshes()
    {
        m_solidMeshRenderers.ForEach(r => r.Unload());
    }

    public List<StreamSkinnedMeshRenderer> GetSolidMeshRenderers()
    {
        return m_solidMeshRenderers;
    }

    public virtual List<StreamMeshRenderer> GetHelmetMeshRenderers()
    {
        // The base version only asserts and returns null; callers get renderers only from an
        // override.
        Assert.Throw("Not implemented! GetHelmetMeshRenderers()");
        return null;
    }

    // protected members
    protected Character Character
    {
        get { return m_character; }
        set { m_character = value; }
    }

    // public members
    public List<OutlineAnimationController> OutlineControllers
    {
        get;
        private set;
    }

    public bool IsGore
    {
        get;
        set;
    }
}
