/*
 * Callback for picking up a money pack, giving its amount and currency type.
 */
using UnityEngine;

public interface IMoneyPackListener
{
    void OnPickUpMoneyPack(int amountMoney, MoneyPack.MoneyType moneyType);
}
