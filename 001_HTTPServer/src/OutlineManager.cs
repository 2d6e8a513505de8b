using System;
using System.Collections.Generic;

/// <summary>
/// Ticks the outline animations of the level's characters and cutters while they are
/// registered.
/// </summary>
[Serializable]
public class OutlineManager : SingletonManual<OutlineManager>
{
    private List<OutlineAnimationController> m_controllers = new List<OutlineAnimationController>();

    public void Init()
    {
        m_controllers.Clear();
    }

    public void DeInit()
    {
        while (m_controllers.Count != 0)
        {
            Deregister(m_controllers[0]);
        }
    }

    /// <summary>
    /// A controller already registered is left as it is.
    /// </summary>
    public void Register(OutlineAnimationController controller)
    {
        if (controller == null || m_controllers.Contains(controller))
        {
            return;
        }
        m_controllers.Add(controller);
        controller.Init();
    }

    public void Deregister(OutlineAnimationController controller)
    {
        if (m_controllers.Remove(controller))
        {
            controller.DeInit();
        }
    }

    public void Tick()
    {
        for (int i = 0; i < m_controllers.Count; ++i)
        {
            OutlineAnimationController controller = m_controllers[i];
            // A destroyed controller that missed its OnDestroy is dropped here.
            if (controller == null)
            {
                m_controllers.RemoveAt(i);
                --i;
                continue;
            }
            if (controller.enabled)
            {
                controller.Tick();
            }
        }
    }
}
