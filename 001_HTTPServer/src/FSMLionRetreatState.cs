/*
 * Variant of the arena move that sends the lion to the waypoint farthest from it, instead of
 * continuing along the loop. It finishes within m_finishRadius, measured horizontally.
 */
using UnityEngine;


[System.Serializable]
public class FSMLionRetreatState : FSMLionArenaMoveState
{
    [SerializeField]
    float m_finishRadius = .5f;

    public FSMLionRetreatState(string name) : base(name) {}

    public override bool IsFinished()
    {
        Vector3 character = GetCallback().GetChar().GetPosition();
        character.y = 0;

        Vector3 arena = m_arenaPointProvider.GetPosition();
        arena.y = 0;

        // The default 0.5 compares against a squared distance of 0.25.
        return (character - arena).sqrMagnitude <= (m_finishRadius * m_finishRadius);
    }

    protected override void Init()
    {
        FindBestPoint();
    }

    Vector3 FindBestPoint()
    {
        Vector3 currentPosition = GetCallback().GetChar().GetPosition();

        // Starting at -1 lets the first waypoint always win the first comparison. Ties keep the
        // earlier index, and distances here are full 3D.
        float distance = -1;
        m_wayPointIndex = -1;

        for(int i = 0; i < m_wayPoints.Count; ++i)
        {
            Vector3 position = m_wayPoints[i];
            Vector3 dist = position - currentPosition;

            if (dist.sqrMagnitude > distance)
            {
                distance = dist.sqrMagnitude;
                m_wayPointIndex = i;
            }
        }

        return m_wayPoints[m_wayPointIndex];
    }
}
