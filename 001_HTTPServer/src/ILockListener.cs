/*
 * Callbacks for a character locking onto, or releasing, an opponent target.
 */
using UnityEngine;

public interface ILockListener
{    
    void OnLock(Character character, Target opponent);
    void OnUnlock(Character character, Target opponent);
}
