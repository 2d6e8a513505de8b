/*
 * Callbacks for gold and denarius amounts being added or removed.
 */
using UnityEngine;

public interface IMoneyListener
{
    void OnAddGold(int value);
    void OnRemoveGold(int value);

    void OnAddDenarius(int value);
    void OnRemoveDenarius(int value);

}
