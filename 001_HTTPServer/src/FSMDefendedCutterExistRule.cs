/*
 * Fires only while the controller holds a defended cutter that is not broken; a null or broken
 * cutter gives false.
 */
using UnityEngine;
using System.Xml.Schema;


[System.Serializable]
public class FSMDefendedCutterExistRule : FSMRule
{
	public FSMDefendedCutterExistRule(string name)
		: base(name)
	{ }

    protected override bool CheckTriggered(FSMState state)
    {
        Cutter cutter = state.GetCallback().GetController().GetDefendedCutter();

        if (cutter == null)
            return false;

        if (cutter.IsBroken())
            return false;

        return true;
    }
}
