/*
 * Looks up the effect id for m_effectName, plays that effect at m_transform's transform, and
 * finishes in the same call.
 */
using UnityEngine;

public class PlayEffectAction : ScenrioAction
{
    public override void StartAction()
    {
        SingletonGameObject<EffectManager>.Instance.PlayEffect( SingletonGameObject<EffectManager>.Instance.GetEffectId( m_effectName ), m_transform.transform );
        m_finished = true;
    }

    public UnityEngine.GameObject m_transform;
    public string m_effectName = string.Empty;
}
