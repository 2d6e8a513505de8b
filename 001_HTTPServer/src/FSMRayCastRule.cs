/// <summary>
/// FSM Правило луча сквозь объект
/// </summary>
[System.Serializable]
public class FSMRayCastRule : FSMPhysicCastRule
{
    public FSMRayCastRule(string name) : base(name) { }
    //--------------------------------------------------------------------------------------------------------------------------
    protected override bool PhysicCast(UnityEngine.Vector3 pos, UnityEngine.Vector3 dir, float distance)
    {
        // Casts a thin ray that returns true if any collider lies within distance along dir from
        // pos. This differs from the sphere cast variant, which uses the character radius.
        return UnityEngine.Physics.Raycast(pos, dir, distance);
    }
}
