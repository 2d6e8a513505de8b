/*
 * On leaving the state, drops the character's Distributor association before the base finish logic
 * runs.
 */
using System;

[Serializable]
public class FSMMoveToCutterButtonState : FSMNavMeshMoveState
{
    public FSMMoveToCutterButtonState(string name) : base(name)
    {
    }

    public override void OnStateFinished()
    {
        SingletonManual<Distributor>.Instance.RemoveCharacterAssoc(GetCallback().GetChar());
        base.OnStateFinished();
    }
};
