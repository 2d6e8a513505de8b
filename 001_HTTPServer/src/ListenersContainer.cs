using System;
using System.Collections.Generic;

/// <summary>
/// Listeners of one interface; CallMethod calls each one. A listener may add or remove
/// listeners while it is being called: the call goes over a copy of the list.
/// </summary>
public class ListenersContainer<T> where T : class
{
    private List<T> m_listeners = new List<T>();

    public void AddListener(T listener)
    {
        if (listener != null && !m_listeners.Contains(listener))
        {
            m_listeners.Add(listener);
        }
    }

    public void RemoveListener(T listener)
    {
        m_listeners.Remove(listener);
    }

    public void CallMethod(Action<T> method)
    {
        if (m_listeners.Count == 0)
        {
            return;
        }
        T[] listeners = m_listeners.ToArray();
        for (int i = 0; i < listeners.Length; ++i)
        {
            // One removed by an earlier listener in this call is skipped.
            if (m_listeners.Contains(listeners[i]))
            {
                method(listeners[i]);
            }
        }
    }

    /// <summary>
    /// Calls method on each listener that is also a U (U is T or an interface beside it).
    /// </summary>
    public void CallMethod<U>(Action<U> method) where U : class
    {
        CallMethod(listener =>
        {
            U target = listener as U;
            if (target != null)
            {
                method(target);
            }
        });
    }
}
