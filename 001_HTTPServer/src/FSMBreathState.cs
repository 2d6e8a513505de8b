/*
 * A wait state whose duration is drawn at random between m_breathMinTime and m_breathMaxTime each
 * time it starts.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMBreathState : FSMWaitState
{
    [SerializeField]
    private float m_breathMinTime = 1.0f;

    [SerializeField]
    private float m_breathMaxTime = 2.0f;

    public FSMBreathState( string name ) : base( name ) 
    {
    }

    public override void OnStateStarted()
    {
        // The time is set before the base start call runs.
        SetTime( UnityEngine.Random.Range( m_breathMinTime, m_breathMaxTime ) );
        base.OnStateStarted();
    }
}
