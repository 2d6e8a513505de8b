/*
 * Passes only when every object tagged DRUID_CUTTER reports IsBroken; with no such objects it
 * passes as well.
 */
using UnityEngine;

public class FSMDruidCutterBrokenRule : FSMRule
{
    public FSMDruidCutterBrokenRule( string name ) : base( name )
    {
    }

    protected override bool CheckTriggered( FSMState state )
    {
        // Get cutters
        GameObject[] cutters = GameObject.FindGameObjectsWithTag("DRUID_CUTTER");
        // The scene is searched by tag on every check, and the first intact cutter returns false.
        foreach (GameObject cutterObject in cutters)
        {
            Cutter cutter = cutterObject.GetComponent<Cutter>();
            if ( !cutter.IsBroken() )
            {
                return false;
            }
        }
        return true;
    }

}
