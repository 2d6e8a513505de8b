/*
 * Keeps the live set of cutters. Init finds or creates the root Cutters object that parents them.
 * CreateCutter instantiates a prefab under that object and registers it, and DeInit deregisters
 * every cutter. Registering or deregistering calls the cutter's own Init or DeInit and then
 * notifies each listener. Tick drives all cutters and then all buttons on each call, and
 * IsInCutterRadius reports whether a character stands inside any cutter's defence radius.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CutterManager : SingletonManual<CutterManager>
{
    private Transform m_cuttersHolder;
    private ListenersContainer<ICutterManagerListener> m_listeners = new ListenersContainer<ICutterManagerListener>();

    private List<Cutter> m_cutters = new List<Cutter>();
    private List<CutterButton> m_buttons = new List<CutterButton>();
    
    public void Init()
    {
        // A leading slash matches only a root-level object, so a Cutters object nested under
        // another parent is not reused.
        GameObject cutters = GameObject.Find("/Cutters");

        if (cutters == null)
        {
            cutters = new GameObject("Cutters");
        }
        m_cuttersHolder = cutters.transform;
    }

    public void DeInit()
    {
        // Deregister removes the cutter from the list, so taking index 0 each pass empties the
        // list one entry at a time.
        while (m_cutters.Count != 0)
        {
            Deregister(m_cutters[0]);
        }
    }

    private void Register(Cutter cutter)
    {
        m_cutters.Add(cutter);
        cutter.Init();

        GetListeners().CallMethod(
             i => i.OnCutterRegistered(cutter)
        );
    }
    
    private void Deregister(Cutter cutter)
    {
        m_cutters.Remove(cutter);
        cutter.DeInit();

        GetListeners().CallMethod(
             i => i.OnCutterDeregistered(cutter)
        );
    }

    public Cutter CreateCutter(string name, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject cutterObj = Object.Instantiate(ResourcesProvider.LoadSync(string.Format("Prefabs/Cutter/{0}", prefabName)), position, rotation) as GameObject;
        // CreateCutter relies on Init having run first; while m_cuttersHolder is still null, the
        // new cutter is left at the scene root.
        cutterObj.transform.parent = m_cuttersHolder;
        cutterObj.name = name;

        // Drops the pitch of the spawn rotation but keeps yaw and roll, so euler angles (30, 90,
        // 0) become (0, 90, 0).
        Quaternion rotatoin = cutterObj.transform.rotation;
        Vector3 euler = rotatoin.eulerAngles;
        euler.x = 0.0f;
        rotatoin.eulerAngles = euler;
        cutterObj.transform.rotation = rotatoin;

        Cutter cutter = cutterObj.GetComponent<Cutter>();

        Register(cutter);

        return cutter;
    }

    public void DestroyCutter(Cutter cutter)
    {
        Deregister(cutter);
    }

    public List<Cutter> GetCutters()
    {
        return m_cutters;
    }

    public void Tick()
    {
        // Cutters should not be created or destroyed from inside a cutter's Tick, because
        // m_cutters is being enumerated here.
        foreach (Cutter cutter in m_cutters)
        {
            cutter.Tick();
        }
        foreach (CutterButton button in m_buttons)
        {
            button.Tick();
        }
    }
    
    public bool IsInCutterRadius(Character character)
    {
        foreach (var cutter in m_cutters)
        {
            var delta = cutter.GetPosition() - character.GetPosition();

            float deffRadius = cutter.GetDeffenceRadius();

            // Comparing squared lengths avoids a square root. The test is inclusive, so radius 3
            // and offset (2, 0, 2) give 8 <= 9 and count as inside.
            if(delta.sqrMagnitude <= deffRadius * deffRadius)
            {
                return true;
            }
        }

        return false;
    }
    public ListenersContainer<ICutterManagerListener> GetListeners()
    {
        return m_listeners;
    }
}
