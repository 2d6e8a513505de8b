/*
 * Holds one award read from a server dictionary: gold and dinarius counts, a request string and a
 * list of shop items with counts. The dictionary constructor fills each field and turns every
 * entry of the shop_items map into a ShopItem.
 */
using System.Collections;
using System.Collections.Generic;

public class AwardSingleParsingItem
{
    public int m_goldCount;
    public int m_dinariusCount;
    public List<ShopItem> m_shopItems = new List<ShopItem>();
    public string m_request = string.Empty;

    public AwardSingleParsingItem () {}

    public AwardSingleParsingItem (IDictionary parameters)
    {
        m_goldCount = parameters.GetInt ("gold_count");
        // The dinarius count is read from the silver_count key.
        m_dinariusCount = parameters.GetInt ("silver_count");
        IDictionary shopItems;
        if (parameters.GetDictionary ("shop_items", out shopItems, true)) {
            foreach (DictionaryEntry item in shopItems) {
                // If a key or value is a string that is not a number, Convert.ToInt32 throws
                // FormatException out of the constructor.
                int id = System.Convert.ToInt32 (item.Key);
                int count = System.Convert.ToInt32 (item.Value);
                m_shopItems.Add (new ShopItem (id, count));
            }
        }
        m_request = parameters.GetString ("request");
    }

    public class ShopItem
    {
        public ShopItem (int shopItemId, int count) {
            ShopItemId = shopItemId;
            Count = count;
        }

        public int ShopItemId { get; set; }
        public int Count { get; set; }
    }
}
