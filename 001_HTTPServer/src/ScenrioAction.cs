/*
 * Base for scenario steps: subclasses override Init, StartAction and Update and set m_finished
 * when done; ReInit clears that flag and reruns Init.
 */
using UnityEngine;


public class ScenrioAction : UnityEngine.ScriptableObject
{
    public virtual UnityEngine.Component GetObject()
    {
        return null;
    }

    public virtual void Init()
    {

    }

    public virtual void StartAction()
    {
        
    }

    public virtual void Update()
    {
        
    }

    public virtual void ReInit()
    {
        m_finished = false;
        Init();
    }

    public bool m_finished;
}
