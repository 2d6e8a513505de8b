/*
 * Moves a lion along a loop of waypoints, read once from the children of the scene object named
 * LionWaypoint. Each time the state starts, it picks a waypoint index based on the lion's nearest
 * point. Each tick it feeds that waypoint to a PointPositionProvider, which the
 * FSMNavMeshMoveState base uses as its target. The state finishes when the lion is horizontally
 * within 0.1 units of the provider's position, and the provider is reset when the state ends.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FSMLionArenaMoveState : FSMNavMeshMoveState
{
    protected PointPositionProvider m_arenaPointProvider;
    bool m_wayPointsInited;

    protected List<Vector3> m_wayPoints = new List<Vector3>();
    /// <summary>
    /// -1 means no waypoint has been chosen yet. The index survives between activations so Init can
    /// continue along the loop.
    /// </summary>
    protected int m_wayPointIndex = -1;

    public FSMLionArenaMoveState() {}
    public FSMLionArenaMoveState(string name) : base(name)
    {
        m_arenaPointProvider = new PointPositionProvider();
        SetTarget(m_arenaPointProvider);
    }

    public override void Tick(float delta)
    {
        // The provider is fed before base.Tick so the navmesh move has a destination.
        if (!m_arenaPointProvider.IsValid())
        {
            m_arenaPointProvider.SetPosition(GetCurrentWayPoint());
        }
        base.Tick(delta);
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        if (!m_wayPointsInited)
        {
            InitWaypoints();
            m_wayPointsInited = true;
        }

        Init();
    }

    public override void OnStateFinished()
    {
        base.OnStateFinished();

        m_arenaPointProvider.Reset();
    }

    protected virtual void Init()
    {
        int find = FindNearestPoint();

        // Index -1 takes the nearest point. A nearest point one step away can only move the index
        // forward, via Max. Otherwise the lion goes to the point after the nearest, wrapping to 0.
        // For example, index 3 with nearest 4 gives 4, nearest 2 keeps 3, nearest 3 gives 4, and
        // nearest 6 gives 7.
        if (m_wayPointIndex != find && (Mathf.Abs(m_wayPointIndex - find) < 2 || m_wayPointIndex == -1))
        {
            m_wayPointIndex = Mathf.Max(m_wayPointIndex, find);
        }
        else
        {
            find++;
            if (find >= m_wayPoints.Count)
            {
                find = 0;
            }
            m_wayPointIndex = find;
        }
    }

    public override bool IsFinished()
    {
        Vector3 character = GetCallback().GetChar().GetPosition();
        character.y = 0;

        Vector3 arena = m_arenaPointProvider.GetPosition();
        arena.y = 0;

        // 0.01 is a squared distance, so the finish radius is 0.1 units, with height ignored.
        return (character - arena).sqrMagnitude <= 0.01f;
    }

    void InitWaypoints()
    {
         m_wayPoints.Clear();

         GameObject go = GameObject.Find("LionWaypoint");

         // Enumerating a Transform yields its direct children in hierarchy order.
         foreach (Transform t in go.transform)
         {
            m_wayPoints.Add(t.transform.position);
         }
    }

    int FindNearestPoint()
    {
        Vector3 currentPosition = GetCallback().GetChar().GetPosition();

        float distance = float.MaxValue;
        int index = -1;

        // Compares full 3D squared distances; returns -1 when there are no waypoints.
        for(int i = 0; i < m_wayPoints.Count; ++i)
        {
            Vector3 position = m_wayPoints[i];
            Vector3 dist = position - currentPosition;

            if (dist.sqrMagnitude < distance)
            {
                distance = dist.sqrMagnitude;
                index = i;
            }
        }   

        return index;
    }

    protected Vector3 GetCurrentWayPoint()
    {
        return m_wayPoints[m_wayPointIndex];
	}
}
