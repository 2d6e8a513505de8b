/*
 * Patrols on the nav mesh around the defended cutter. Each start clears the path flag and the
 * point provider. Each tick picks a fresh random point whenever the provider is not valid, then
 * lets the base move state steer there. The state finishes once the agent has had a path and no
 * longer has one.
 */
using UnityEngine;

[System.Serializable]
public class FSMDefenderPatrolState : FSMNavMeshMoveState
{
    protected PointPositionProvider m_patrolPointProvider;
    /// <summary>
    /// Latched to true on the first tick the agent has a path, so IsFinished cannot fire before any
    /// path exists.
    /// </summary>
    private bool m_hasPath;

    public FSMDefenderPatrolState()
        : base()
    { }

    public FSMDefenderPatrolState(string name)
        : base(name)
    {
        m_patrolPointProvider = new PointPositionProvider();
        SetTarget(m_patrolPointProvider);
    }

    public override bool IsFinished()
    {
        return (!GetCallback().GetController().GetNavMeshAgent().hasPath && m_hasPath);
    }

    public override void Tick(float delta)
    {
        if (!m_hasPath)
        {
            m_hasPath = GetCallback().GetController().GetNavMeshAgent().hasPath;
        }

        if (!m_patrolPointProvider.IsValid())
        {
            m_patrolPointProvider.SetPosition(GetPoint());
        }

        base.Tick(delta);
    }

    public override void OnStateStarted()
    {
        m_hasPath = false;
        m_patrolPointProvider.Reset();

        base.OnStateStarted();
    }

    protected Vector3 GetPoint()
    {
        // Получаем пушку
        Cutter cutter = GetCallback().GetController().GetDefendedCutter();

        // Получаем точку - пушку
        Vector3 point = cutter.GetPosition();

        // Получаем её направление
        Vector3 randDirVec = cutter.transform.forward;

        // Генерируем случайное направление
        float rndAngle = Random.Range(0.0f, 360.0f);

        // Готовим разброс
        float maxDist = cutter.GetDeffenceRadius();
        // The distance falls between 2 and the defence radius. For example, radius 10 gives a
        // point 2 to 10 units from the cutter in a random horizontal direction.
        float minDist = 2.0f;

        // Генерируем случайное расстояние
        float rndDist = Random.Range(minDist, maxDist);
        Quaternion q = Quaternion.AngleAxis(rndAngle, Vector3.up);

        // Crreate vector
        randDirVec = q * randDirVec;

        // Get point
        return point + randDirVec * rndDist;
    }
}
