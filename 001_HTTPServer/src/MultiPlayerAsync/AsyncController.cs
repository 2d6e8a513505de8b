/*
 * Runs cooperative tasks. The container initializes each controller once when it is added, ticks
 * it each frame, and deinitializes and removes it once it reports Complete.
 */
using System.Collections.Generic;

namespace MultiPlayerAsync
{
    public class AsyncController
    {
        public AsyncController()
        {
            Complete = false;
        }

        public virtual void Init()
        { }

        public virtual void Tick()
        { }

        public virtual void DeInit()
        { }

        public bool Complete { get; set; }


    }

    public class AsyncControllerContainer
    {
        List<AsyncController> m_asyncControllers = new List<AsyncController>();

        public AsyncControllerContainer()
        {
        }

        public void Tick()
        {
            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // controller into the current slot.
            for (int index = 0; index < m_asyncControllers.Count; )
            {
                m_asyncControllers[index].Tick();
                if (m_asyncControllers[index].Complete)
                {
                    m_asyncControllers[index].DeInit();
                    m_asyncControllers.RemoveAt(index);
                }
                else
                    ++index;
            }
        }

        public void AddAsyncController(AsyncController controller)
        {
            controller.Init();
            // A controller that completes inside Init is never ticked and never gets DeInit.
            if (!controller.Complete)
                m_asyncControllers.Add(controller);
        }
    }
}
