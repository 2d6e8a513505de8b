/*
 * Finishes when m_targetTrigger's OnTrigger event reports a collider whose object has the same
 * name as m_targetObject. Init subscribes and DeInit unsubscribes, so ReInit does not add the
 * handler twice.
 */
using UnityEngine;

public class TriggerEvent : SimpleEvent
{
    [SerializeField]
    private Trigger m_targetTrigger;
    [SerializeField]
    private GameObject m_targetObject;

    public override void Init()
    {
        base.Init();
        m_targetTrigger.OnTrigger += TargetTrigger_OnTrigger;
    }

    public override void DeInit()
    {
        m_targetTrigger.OnTrigger -= TargetTrigger_OnTrigger;
        base.DeInit();
    }

    private void TargetTrigger_OnTrigger(Collider obj)
    {
        // Matching is by name, so any object with the target's name counts.
        if (obj.gameObject.name == m_targetObject.name)
        {
            m_finished = true;
            // hiding to block future triggers
            m_targetTrigger.gameObject.SetActive(false);
        }
    }
}
