/*
 * Reads the experience and money coefficients of a balance version from a server dictionary.
 * CreateFromDictionary fills a new instance one key at a time and returns null at the first read
 * that reports failure, so a caller gets either all five values or nothing.
 */
using System.Collections;
using System.Collections.Generic;

public class BalanceExperienceParsingItem
{
    public int m_balanceVersion;
    public float m_globalExpCoeficient;
    public float m_globalMoneyCoeficient;
    public float m_moreOrEqual;  // Приоритетные коэффициенты разницы арен, запрос сервера
    public float m_less;

    public BalanceExperienceParsingItem() {}

    public static BalanceExperienceParsingItem CreateFromDictionary(IDictionary parameters)
    {
        BalanceExperienceParsingItem item = new BalanceExperienceParsingItem();

        if (false == parameters.GetInt("balance_version", out item.m_balanceVersion, true))
        {
            return null;
        }

        // The coefficients are floats read through GetSingle by ref; only balance_version uses the
        // out form.
        if (false == parameters.GetSingle("global_exp_coeficient", ref item.m_globalExpCoeficient, true))
        {
            return null;
        }

        if (false == parameters.GetSingle("global_money_coeficient", ref item.m_globalMoneyCoeficient, true))
        {
            return null;
        }

        if (false == parameters.GetSingle("diff_arena_more_or_equal", ref item.m_moreOrEqual, true))
        {
            return null;
        }

        if (false == parameters.GetSingle("diff_arena_less", ref item.m_less, true))
        {
            return null;
        }

        return item;
    }
}
