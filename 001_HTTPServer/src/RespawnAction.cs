/*
 * Respawns m_respawn through the scenario manager after a delay counted in Update calls; with no
 * delay set, StartAction respawns at once.
 */
using UnityEngine;

public class RespawnAction : ScenrioAction
{
    public void SetDellay( int index )
    {
        m_dellay = index;
    }

    public override UnityEngine.Component GetObject()
    {
        return m_respawn;
    }

    public override void StartAction()
    {
        if ( m_waiting < m_dellay )
        {
            return;
        }

        DoRespawn();
    }

    /// <summary>
    /// The counter rises before the check: with a delay of 3 and no earlier calls, the third Update
    /// respawns.
    /// </summary>
    public override void Update()
    {
        ++m_waiting;

        if ( m_waiting < m_dellay )
        {
            return;
        }

        DoRespawn();
    }

    private void DoRespawn()
    {
        SingletonManual<ScenarioManager>.Instance.MakeRespawn( m_respawn );
        m_finished = true;
    }

    public RespawnPoint m_respawn;
    private int m_dellay;
    private int m_waiting;
}
