/*
 * Turns a placeholder object into a working stone cutter at runtime. Init hides the placeholder's
 * mesh and asks CutterManager to create a cutter of the chosen type at the same position and
 * rotation. It applies quality and outline setup, copies every CutterInfo value onto the cutter
 * and replaces the cutter's animation clips with the up and down clips set here. It then registers
 * the cutter in the static sm_cutters table under the object's name and calls PostInit. DeInit
 * removes that name, which CharacterDeathEvent uses to find the cutter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RespawnCutter : MonoBehaviour
{
    public AnimationClip m_clipUp;
    public AnimationClip m_clipDown;

    /// <summary>
    /// Shared by all instances and keyed by GameObject name, so two cutters with the same name
    /// cannot both be registered, because Dictionary.Add throws on the second.
    /// </summary>
    public static Dictionary<String, Cutter> sm_cutters = new Dictionary<string, Cutter>();

    [Serializable]
    public enum CutterType
    {
        SC_Bull,
        SC_Eagle,
    }

    [Serializable]
    public class CutterInfo
    {
        public float m_durability = 100f;
        public float m_maxRandomAngle = 15.0f;
        public float m_minIntensity = 1.0f;
        public float m_maxIntensity = 2.0f;
        public float m_minRotation = 0f;
        public float m_maxRotation = 0f;
        public string m_breakEffect = string.Empty;
        public bool m_activePermanent = false;
        public bool m_activeRandom = false;
        public bool m_enableMesh = true;
        public bool m_activateOnlyButtons = false;

        public float m_deffenceRadius = 5f;
        public float m_delayDownTime = 2f;
        public float m_activationTime = 10f;
        public float m_minActiveTime = 5f;
        public float m_maxActiveTime = 10f;
        public float m_minInactiveTime = 5f;
        public float m_maxInactiveTime = 10f;
        public int m_brokenCount = 3;

        public Cutter.FriendlyType m_friendlyType;
    }

    public CutterType m_cutterType = CutterType.SC_Bull;
    public Cutter m_cutter;
    public CutterInfo m_cutterInfo = new CutterInfo();

    public void Init() 
    {
        GetComponent<MeshRenderer>().enabled = false;

        // The enum value's name is passed as the type string; for example, SC_Eagle becomes
        // "SC_Eagle".
        m_cutter = SingletonManual<CutterManager>.Instance.CreateCutter(name, m_cutterType.ToString(), transform.position, transform.rotation);

        SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(m_cutter.GetComponentsInChildren<Renderer>(true));

        foreach (OutlineAnimationController controller in m_cutter.OutlineControllers) 
        {
            controller.Restart();
        }

        Target targetCutter = new Target(m_cutter);

        SingletonGameObject<QualityManager>.Instance.CollectDynamicOutlineShader(targetCutter);
        
        m_cutter.SetDurability(m_cutterInfo.m_durability);
        m_cutter.SetMaxRandomAngle(m_cutterInfo.m_maxRandomAngle);
        m_cutter.SetMinIntensity(m_cutterInfo.m_minIntensity);
        m_cutter.SetMaxIntensitye(m_cutterInfo.m_maxIntensity);

        m_cutter.SetMinRotation(m_cutterInfo.m_minRotation);
        m_cutter.SetMaxRotation(m_cutterInfo.m_maxRotation);

        m_cutter.SetActivePermanent(m_cutterInfo.m_activePermanent);
        m_cutter.SetActiveRandom(m_cutterInfo.m_activeRandom);
        m_cutter.SetActivateOnlyButtons(m_cutterInfo.m_activateOnlyButtons);
        m_cutter.SetDeffenceRadius(m_cutterInfo.m_deffenceRadius);

        m_cutter.SetDelayDownTime(m_cutterInfo.m_delayDownTime);
        m_cutter.SetActivationTime(m_cutterInfo.m_activationTime);
        m_cutter.SetMinActiveTime(m_cutterInfo.m_minActiveTime);
        m_cutter.SetMaxActiveTime(m_cutterInfo.m_maxActiveTime);
        m_cutter.SetMinInactiveTime(m_cutterInfo.m_minInactiveTime);
        m_cutter.SetMaxInactiveTime(m_cutterInfo.m_maxInactiveTime);

        m_cutter.SetBrokenCount(m_cutterInfo.m_brokenCount);

        m_cutter.SetVisible(m_cutterInfo.m_enableMesh);

        m_cutter.SetFriendlyType(m_cutterInfo.m_friendlyType);

        // States are copied to a list first, because removing clips while enumerating the
        // Animation component would change the collection being iterated.
        List<AnimationState> states = new List<AnimationState>();

        foreach (AnimationState state in m_cutter.transform.animation) 
        {
            states.Add(state);
        }

        foreach (AnimationState state in states)
        {
            m_cutter.transform.animation.RemoveClip(state.clip);
        }

        m_cutter.transform.animation.AddClip(m_clipUp, m_clipUp.name);
        m_cutter.transform.animation.AddClip(m_clipDown, m_clipDown.name);

        // The cutter enters sm_cutters only after all settings and clips are applied, and PostInit
        // runs last.
        sm_cutters.Add(name,m_cutter);

        m_cutter.PostInit();
    }

    public void DeInit()
    {
        // Remove returns false without throwing when the name is absent, so calling DeInit without
        // Init leaves the table unchanged.
        sm_cutters.Remove(name);
    }

    private void OnDrawGizmos()
    {
        Quaternion inverseRotation = Quaternion.LookRotation(new Vector3(90f, 0f, 0f));
    }
}
