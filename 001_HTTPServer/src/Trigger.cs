/*
 * Turns the object's collider into a trigger and reacts when a Character enters or stays inside:
 * it raises OnTrigger and strips the other object's CharacterCollision and CapsuleCollider. Init
 * must run for the collider to act as a trigger.
 */
using System;
using UnityEngine;

public class Trigger : MonoBehaviour
{
    public event Action<Collider> OnTrigger;

    public void Init()
    {
        collider.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        TriggerLogic(other);
    }

    /// <summary>
    /// Stay events go through the same logic, so a character already inside is handled too.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        TriggerLogic(other);
    }

    private void TriggerLogic(Collider other)
    {
        Character component = other.GetComponent<Character>();
        if (component == null)
        {
            return;
        }
        // m_enable only gates the event; the component removal below runs either way.
        if (OnTrigger != null && m_enable)
        {
            OnTrigger.Invoke(other);
        }
        bool destroyedAny = false;
        CharacterCollision collision = other.GetComponent(typeof(CharacterCollision)) as CharacterCollision;
        if (collision)
        {
            destroyedAny = true;
            Destroy(collision);
        }
        CapsuleCollider collider = other.GetComponent(typeof(CapsuleCollider)) as CapsuleCollider;
        if (collider)
        {
            destroyedAny = true;
            Destroy(collider);
        }
        // The component switches itself off once it has removed something.
        if (destroyedAny)
        {
            base.enabled = false;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "icon_trigger.tga");
    }
    
    public bool m_enable = true;
}
