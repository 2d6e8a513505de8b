/*
 * Triggers when the character's current arming type appears in the serialized m_armingType list;
 * an empty list never triggers.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMArmingTypeRule : FSMRule
{
    [SerializeField]
    private CharacterHuman.ArmingType[] m_armingType;

    public FSMArmingTypeRule( string name ) : base( name )
    {
    }

    protected override bool CheckTriggered( FSMState state )
    {
        CharacterHuman character = GetState().GetCallback().GetChar() as CharacterHuman;
        CharacterHuman.ArmingType curArmingType = character.GetArmingType();

        // Linear scan; the first matching entry returns true.
        foreach ( CharacterHuman.ArmingType armingType in m_armingType )
        {
            if ( armingType == curArmingType )
            {
                return true;
            }
        }

        return false;
    }
}
