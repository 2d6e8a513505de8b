/*
 * A debug menu entry whose action writes an empty line to the console.
 */
using System;
using UnityEngine;

public class ProfilerDumpAllItem : DebugMenuItem
{
	public ProfilerDumpAllItem(IDebugMenu root, string name) : base (root, name){}

    protected override void OnAction()
    {
        System.Console.WriteLine(string.Empty);
    }
}
