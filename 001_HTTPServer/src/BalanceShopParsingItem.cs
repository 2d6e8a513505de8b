/*
 * Carries a shop balance: the shop file format version, the balance version and the shop XML read
 * from a dictionary, plus the raw balance JSON handed in by the caller. CreateFromDictionary
 * returns null if any of the three reads reports failure.
 */
using System.Collections;
using System.Collections.Generic;

public class BalanceShopParsingItem
{
    public int m_balanceVersion;
    private int m_formatShopFileVersion = -1;
    public string m_shopXml;
    public string m_balanceJson;

    public BalanceShopParsingItem() {}

    public static BalanceShopParsingItem CreateFromDictionary(IDictionary balance, string balanceJson)
    {
        BalanceShopParsingItem item = new BalanceShopParsingItem();
        if (false == balance.GetInt("format_shop_file_version", out item.m_formatShopFileVersion, false))
        {
            return null;
        }

        if (false == balance.GetInt("balance_version", out item.m_balanceVersion, false))
        {
            return null;
        }

        if (false == balance.GetString("shop_xml", out item.m_shopXml, false))
        {
            return null;
        }

        // The JSON text is stored as passed, not taken from the dictionary.
        item.m_balanceJson = balanceJson;
        return item;
    }

    public int FormatShopFileVersion
    {
        get { return m_formatShopFileVersion; }
        set { m_formatShopFileVersion = value; }
    }
}
