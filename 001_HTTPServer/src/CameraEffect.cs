/*
 * Serializable base for camera effects: an enum of effect kinds, a name-to-kind lookup, and empty
 * Tick, Reset and Apply hooks for subclasses. The base tracks only a finished flag, true from the
 * start and set again by Finish.
 */
using System;
using UnityEngine;

/// <summary>
/// This class represents a camera effect.
/// </summary>
[Serializable]
public class CameraEffect
{
    public enum Type
    {
        SuperStart,
        SuperEnd,

        HitLeft,
        HitRight,
        HitUp,
        HitDown,

        AttackLeft,
        AttackRight,
        AttackUp,
        AttackDown,

        FallDown,
        Stun,

        DodgeLeft,
        DodgeRight,

        BlockLeft,
        BlockRight,
        BlockUp,
        BlockDown,

        Qte,
        /// <summary>
        /// Sentinel bounding the lookup loop, not a real effect.
        /// </summary>
        Number
    };

    protected Type m_type = Type.SuperStart;
    protected bool m_finished = true;

    public static Type GetEffectTypeByName(string name)
    {
        // Match is exact and case-sensitive; unmatched names fall through and yield Number.
        for (Type type = Type.SuperStart; type < Type.Number; type++)
        {
            if (type.ToString() == name)
            {
                return type;
            }
        }
        Assert.Throw(string.Format("Unknown camera effect type " + name), null);
        return Type.Number;
    }

    public virtual void Tick()
    {
    }

    public virtual void Reset(Camera camera)
    {
    }

    public virtual void Apply(Camera camera)
    {
    }

    public virtual bool IsFinished()
    {
        return m_finished;
    }

    public virtual void Finish()
    {
        m_finished = true;
    }
};
