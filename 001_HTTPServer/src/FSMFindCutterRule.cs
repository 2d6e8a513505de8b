/*
 * Picks a cutter for the character to attack and registers it with the Distributor, returning true
 * when one was assigned.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Правило обнаружения цели/пилы
/// </summary>
[SerializeField]
public class FSMFindCutterRule : FSMRule
{
    public FSMFindCutterRule(string name) : base(name)
    {

    }

    /// <summary>
    /// The Conditional attribute drops calls to Log unless FSM_FIND_CUTTER_DEBUG is defined.
    /// </summary>
    [Conditional("FSM_FIND_CUTTER_DEBUG")]
    public void Log(System.Object logInfo)
    {
    }

    protected override bool CheckTriggered(FSMState state)
    {
        List<Cutter> cutters = SingletonManual<CutterManager>.Instance.GetCutters();

        if (cutters.Count == 2)
        {
            // breaked is true when neither of the two cutters is broken. Only then is the
            // zero-opponent search used, and it takes the first cutter nobody targets.
            bool breaked = cutters.TrueForAll
            (
                delegate(Cutter item)
                {
                    return !item.IsBroken();
                }
            );
            if (breaked)
            {
                foreach (Cutter cutter in cutters)
                {
                    int opponenItGetCount = SingletonManual<Distributor>.Instance.GetOpponentsCount(cutter);
                    if (opponenItGetCount == 0)
                    {
                        SingletonManual<Distributor>.Instance.SetTarget(state.GetCallback().GetChar(), cutter);
                        return true;
                    }
                }
                return false;
            }
        }

        // Otherwise, with one cutter or with two where one is broken, only the first list entry is
        // considered, and it accepts up to two opponents.
        Cutter cutt = cutters[0];
        if (!cutt.IsBroken())
        {
            int opponenItGetCount = SingletonManual<Distributor>.Instance.GetOpponentsCount(cutt);

            if (opponenItGetCount < 2)
            {
                SingletonManual<Distributor>.Instance.SetTarget(state.GetCallback().GetChar(), cutt);
                return true;
            }
        }
        return false;
    }
}
