/*
 * Callbacks for hits on several targets, split by kind (kill, gore, stun) and by count (single,
 * double, triple). Each passes the acting character and the list of target characters.
 */
using System.Collections.Generic;

using UnityEngine;

public interface IMultipleEventListener
{

    void OnSingleKill(Character current, List<Character> targets);
    void OnDoubleKill(Character current, List<Character> targets);
    void OnTripleKill(Character current, List<Character> targets);

    void OnSingleGore(Character current, List<Character> targets);
    void OnDoubleGore(Character current, List<Character> targets);
    void OnTripleGore(Character current, List<Character> targets);

    void OnSingleStun(Character current, List<Character> targets);
    void OnDoubleStun(Character current, List<Character> targets);
    void OnTripleStun(Character current, List<Character> targets);
}
