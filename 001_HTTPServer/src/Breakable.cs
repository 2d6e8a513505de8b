/*
 * Gives a scene object a durability value and two looks: an intact child named "Normal" and a
 * child named "Broken" whose pieces carry rigidbodies. Init shows Normal, hides Broken, takes the
 * current durability as the maximum and gathers effect points. Damage lowers durability through
 * the Durability setter, which raises EventDurabilityChange on each write. A hit that uses up the
 * rest calls Break, which swaps the looks, throws the pieces apart and plays the break effect at
 * the point nearest the hit. Subclasses hook in through OnBreak, SimulateBroken and
 * IsNeedTakeDamage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Breakable : MonoBehaviour
{
    /// <summary>
    /// Raised with this object and the new value on each assignment to Durability; writes straight
    /// to m_durability do not raise it.
    /// </summary>
    public Action<Breakable, float> EventDurabilityChange;

    [SerializeField] private string m_breakEffect;
    protected bool m_broken;
    [SerializeField] private float m_durability = 100;
    protected float m_maxDurability = 100;
    [SerializeField] protected float m_maxRandomAngle = 360;
    [SerializeField] protected float m_minIntensity = 1;
    [SerializeField] protected float m_maxIntensity = 2;
    [SerializeField] protected float m_minRotation = 10;
    [SerializeField] protected float m_maxRotation = 90;
    /// <summary>
    /// Stays -1 until InitEffects looks up the id of m_breakEffect, and returns to -1 after
    /// DeInitEffects.
    /// </summary>
    protected int m_breakEffectID = -1;
    protected List<Transform> m_effectPoints = new List<Transform>();

    public float Durability
    {
        get { return m_durability; }
        protected set
        {
            m_durability = value;
            EventDurabilityChange.SafeInvoke(this, value);
        }
    }

    public virtual void Init()
    {
        transform.FindChild("Normal").gameObject.SetActive(true);
        transform.FindChild("Broken").gameObject.SetActive(false);
        // Whatever durability was set before Init becomes the ceiling for IncreaseDurability and
        // the base of the percent getter.
        m_maxDurability = Durability;

        InitEffects();
    }
    protected void InitEffects()
    {
        Utils.FindChildsRecursive(transform, "tag_effect", m_effectPoints);
        // The object's own transform is added last, so GetBestEffectPoint always has at least one
        // point even with no tagged children.
        m_effectPoints.Add(transform);

        m_breakEffectID = EffectManager.Instance.GetEffectId(m_breakEffect);
    }
    public virtual void DeInit()
    {
        DeInitEffects();
    }
    protected void DeInitEffects()
    {
        m_effectPoints.Clear();
        m_breakEffectID = -1;
    }

    public void Break(Transform hitTransform)
    {
        BreakDead();

        Transform bestTransform = Utils.GetBestEffectPoint(hitTransform, m_effectPoints);
        EffectManager.Instance.PlayEffect(m_breakEffectID, bestTransform);
    }
    public void BreakDead()
    {
        transform.FindChild("Normal").gameObject.SetActive(false);
        SimulateBroken();
        OnBreak();
    }
    
    public void IncreaseDurability(float val)
    {
        // Clamps at the maximum: with max 100 and durability 80, adding 30 gives 100, not 110.
        if (Durability + val >= m_maxDurability)
        {
            Durability = m_maxDurability;
        }
        else
        {
            Durability += val;
        }
    }

    protected virtual void OnBreak() { }

    public float GetDurabilityInPercent()
    {
        return (Durability / m_maxDurability) * 100;
    }
    public float GetDurability()
    {
        return Durability;
    }
    public float GetMaxDurability()
    {
        return m_maxDurability;
    }

    public virtual void SetDurability(float durability)
    {
        // Sets current and maximum together, so the object starts at 100 percent.
        Durability = durability;
        m_maxDurability = Durability;
    }
    public void SetMaxRandomAngle(float maxRandomAngle)
    {
        m_maxRandomAngle = maxRandomAngle;
    }
    public void SetMinIntensity(float minIntensity)
    {
        m_minIntensity = minIntensity;
    }
    public void SetMaxIntensitye(float maxIntensity)
    {
        m_maxIntensity = maxIntensity;
    }
    public void SetMinRotation(float minRotation)
    {
        m_minRotation = minRotation;
    }
    public void SetMaxRotation(float maxRotation)
    {
        m_maxRotation = maxRotation;
    }
    public void SetBreakEffect(string breakEffect)
    {
        m_breakEffect = breakEffect;
    }

    public bool IsBroken()
    {
        return m_broken;
    }
    public List<Transform> GetEffectPoints()
    {
        return m_effectPoints;
    }

    protected virtual bool IsNeedTakeDamage() { return true; }
    public virtual bool TakeDamage(float damage, Transform hitTransform)
    {
        if (!IsNeedTakeDamage())
        {
            return false;
        }

        // A hit equal to the remaining durability breaks: durability 30 and damage 30 takes the
        // else branch, sets 0, calls Break and returns true; a hit that leaves some durability
        // returns false.
        if (Durability > damage)
        {
            Durability -= damage;
        }
        else
        {
            Durability = 0;
            Break(hitTransform);
            return true;
        }
        
        return false;
    }
    protected virtual void SimulateBroken()
    {
        m_broken = true;
        Transform old = transform.FindChild("Broken").transform;
        old.gameObject.SetActive(true);

        for (int i = 0; i < old.childCount; i++)
        {
            Rigidbody r = old.GetChild(i).rigidbody;
            r.velocity = Vector3.zero;

            // Each piece is pushed outward from the object's centre; v2 starts as an axis that v1
            // does not lean on most, and the two cross products then give v3 and v2 both
            // perpendicular to v1.
            Vector3 v1 = r.transform.position - transform.position;
            Vector3 v2 = new Vector3(1, 0, 0);
            if (v1.x > v1.y && v1.x > v1.z)
            {
                v2 = new Vector3(0, 1, 0);
            }
            Vector3 v3 = Vector3.Cross(v1, v2);
            v2 = Vector3.Cross(v3, v1);

            // a0 is a random axis in the plane around v1; the outward direction is tilted about it
            // by a random amount within plus or minus m_maxRandomAngle times pi over 180 (360
            // gives about 6.28), then normalized and scaled to a random impulse between
            // m_minIntensity and m_maxIntensity.
            float angle = UnityEngine.Random.Range(0.0f, (float)Math.PI * 2.0f);
            Vector3 a0 = v2 * (float)Math.Sin(angle) + v3 * (float)Math.Cos(angle);
            float maxAngle = (float)(Math.PI * m_maxRandomAngle) / 180.0f;
            Quaternion quat = Quaternion.AngleAxis(UnityEngine.Random.Range(-maxAngle, maxAngle), a0);
            v1 = quat * v1;
            v1.Normalize();

            v1 *= UnityEngine.Random.Range(m_minIntensity, m_maxIntensity);
            r.AddForce(v1, ForceMode.Impulse);

            a0.Normalize();
            // The same axis, scaled to between m_minRotation and m_maxRotation, becomes the spin
            // impulse.
            a0 *= UnityEngine.Random.Range(m_minRotation, m_maxRotation);
            r.AddTorque(a0, ForceMode.Impulse);
        }
    }

    public void UnBreak()
    {
        m_broken = false;
        Transform old = transform.FindChild("Normal").transform;
        old.gameObject.SetActive(true);
        
        // Written to the field, not the property, so EventDurabilityChange is not raised.
        m_durability = 1f;
    }
}
