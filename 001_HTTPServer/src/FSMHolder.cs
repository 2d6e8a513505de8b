/*
 * Abstract component contract for the FSM prefabs that the controllers drive. A controller calls
 * Init with itself as the callback, Tick each frame, and DeInit before destroying the holder.
 */
using UnityEngine;

public abstract class FSMHolder : MonoBehaviour
{
    public abstract void    Init(FSMCallback callback);
    public abstract void    DeInit();
    public abstract void    Tick(float delta);
    public abstract void    SetTarget(GameObject target);
    public abstract void    SetMovePoint(GameObject point);
    public abstract void    SetMovePoint(GameObject point, bool run);
    public abstract void    SetDefendedCutter(GameObject target);
    public abstract void    Reset();
}
