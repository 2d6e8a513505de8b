/*
 * Computes a shop item's resale price from both prices, weighting the gold share fifty times.
 */
using System;
using UnityEngine;

[Serializable]
public class Trade
{
    [SerializeField]
    int m_sellCoeff = 25;

    public int GetSellCost(ShopItem item)
    {
        int money = (item.GoldPrice * m_sellCoeff) / 100;
        return (item.DenariusPrice * m_sellCoeff) / 100 + money * 50;
    }
}
