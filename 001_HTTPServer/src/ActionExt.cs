/*
 * Overloads for Action with zero to four arguments share one pattern: check the delegate for null,
 * then call it with the given arguments.
 */
using System;

/// <summary>
/// Raises an event only when something is subscribed to it.
/// </summary>
public static class ActionExt
{
    public static void SafeInvoke(this Action action)
    {
        // An event field with no subscribers is null, and calling it directly would throw
        // NullReferenceException, so here nothing happens instead.
        if (action != null)
        {
            action();
        }
    }

    public static void SafeInvoke<T1>(this Action<T1> action, T1 arg1)
    {
        if (action != null)
        {
            action(arg1);
        }
    }

    public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null)
        {
            action(arg1, arg2);
        }
    }

    public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
    {
        if (action != null)
        {
            action(arg1, arg2, arg3);
        }
    }

    public static void SafeInvoke<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        if (action != null)
        {
            action(arg1, arg2, arg3, arg4);
        }
    }
}
