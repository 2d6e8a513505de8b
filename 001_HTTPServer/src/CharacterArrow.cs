/*
 * A ScriptableObject asset holding two animation curves for an arrow's X and Z positions.
 */
using UnityEngine;

public class CharacterArrow : ScriptableObject
{
    [SerializeField]
    public AnimationCurve m_positionX;
    [SerializeField]
    public AnimationCurve m_positionZ;
}
