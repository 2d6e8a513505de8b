/*
 * Reads money balance prices from a server dictionary: bribery, rent, skill reset and skill point
 * costs, and ten garlic prices that depend on area level. CreateFromDictionary reads the keys in a
 * fixed order into a new instance. It returns null at the first read that reports failure, and
 * everything read before that is dropped.
 */
using System.Collections;
using System.Collections.Generic;

public class BalanceMoneyParsingItem
{
    public int m_balanceVersion;

    public int m_goldBribery;
    public int m_rentPrice;
    public int m_goldResetSkill;
    public int m_goldBuySkillPoints;
    /// <summary>
    /// Created together with the item because the garlic reads below write into its fields through
    /// out arguments; if it were null those calls would throw NullReferenceException.
    /// </summary>
    public Money.GarlicPrices m_garlicPrices = new Money.GarlicPrices();

    public BalanceMoneyParsingItem() {}

    public static BalanceMoneyParsingItem CreateFromDictionary(IDictionary parameters)
    {
        BalanceMoneyParsingItem item = new BalanceMoneyParsingItem();

        // Every price key is required, and the null result does not tell a caller which key was
        // absent or malformed.
        if (false == parameters.GetInt("balance_version", out item.m_balanceVersion, true))
        {
            return null;
        }

        if (false == parameters.GetInt("gold_bribery", out item.m_goldBribery, true))
        {
            return null;
        }

        if (false == parameters.GetInt("rent_price", out item.m_rentPrice, true))
        {
            return null;
        }

        if (false == parameters.GetInt("gold_reset_skill", out item.m_goldResetSkill, true))
        {
            return null;
        }

        if (false == parameters.GetInt("gold_buy_skill_points", out item.m_goldBuySkillPoints, true))
        {
            return null;
        }

        // The garlic bands run 1-5, 6-10 and so on in steps of five up to 41-45, plus one band for
        // 46 and above. That makes ten keys in all, each going to its own GarlicPrices field.
        if (false == parameters.GetInt("cost_on_area_level1to5", out item.m_garlicPrices.m_garlicCostOnAreaLevel1to5, true))
        {
            return null;
        }

        if (false == parameters.GetInt("cost_on_area_level6to10", out item.m_garlicPrices.m_garlicCostOnAreaLevel6to10, true))
        {
            return null;
        }

        if (false == parameters.GetInt("cost_on_area_level11to15", out item.m_garlicPrices.m_garlicCostOnAreaLevel11to15, true))
        {
            return null;
        }

        if (false == parameters.GetInt("cost_on_area_level16to20", out item.m_garlicPrices.m_garlicCostOnAreaLevel16to20, true))
        {
            return null;
        }

        if (false == parameters.GetInt("cost_on_area_level21to25", out item.m_garlicPrices.m_garlicCostOnAreaLevel21to25, true))
        {
            return null;
        }

        if (false == parameters.GetInt("cost_on_area_level26to30", out item.m_garlicPrices.m_garlicCostOnAreaLevel26to30, true))
        {
            return null;
        }

        if (false == parameters.GetInt("cost_on_area_level31to35", out item.m_garlicPrices.m_garlicCostOnAreaLevel31to35, true))
        {
            return null;
        }

        if (false == parameters.GetInt("cost_on_area_level36to40", out item.m_garlicPrices.m_garlicCostOnAreaLevel36to40, true))
        {
            return null;
        }

        if (false == parameters.GetInt("cost_on_area_level41to45", out item.m_garlicPrices.m_garlicCostOnAreaLevel41to45, true))
        {
            return null;
        }

        if (false == parameters.GetInt("cost_on_area_level46and_more", out item.m_garlicPrices.m_garlicCostOnAreaLevel46andMore, true))
        {
            return null;
        }

        return item;
    }
}
