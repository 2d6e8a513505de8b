/*
 * Extension shortcuts that reach a locomotion's asset bundle and relation matrix through its
 * description object.
 */
using UnityEngine;

public static class CharacterLocomotionHelper
{
    public static StreamAssetBundle     GetAssetBundle(this CharacterLocomotion _this)
    {
        return _this.GetDesc().GetAssetBundle();
    }
    public static MatrixRelation        GetMatrixRelation(this CharacterLocomotion _this)
    {
        return _this.GetDesc().GetMatrixRelation();
    }
}
