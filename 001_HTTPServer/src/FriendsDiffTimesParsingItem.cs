/*
 * Builds a map from friend uid to a time difference, using a server dictionary keyed by uid whose
 * values are nested dictionaries holding timeDiff. A null input gives an empty map. Entries whose
 * key is null or whose value is not a dictionary are skipped.
 */
using System.Collections.Generic;
using System.Collections;

public class FriendsDiffTimesParsingItem
{
    private Dictionary<string, int> m_timesDiffs = new Dictionary<string, int>();

    public FriendsDiffTimesParsingItem()
    {
    }

    public static FriendsDiffTimesParsingItem CreateFromDictionary(IDictionary parameters)
    {
        FriendsDiffTimesParsingItem item = new FriendsDiffTimesParsingItem();

        if (null == parameters)
        {
            return item;
        }

        foreach (DictionaryEntry p in parameters)
        {
            IDictionary player = p.Value as IDictionary;
            if (null == player || null == p.Key)
            {
                continue;
            }

            string uid = p.Key.ToString();
            int timeDiff = 0;

            try
            {
                // timeDiff is parsed as a double with invariant culture and truncated toward zero,
                // so "12.7" gives 12 and "-3.9" gives -3. A value that fails to parse makes the
                // whole result null.
                timeDiff = (int)System.Convert.ToDouble(player.GetString("timeDiff"), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
				return null;
            }

            item.TimesDiffs.Add(uid, timeDiff);
        }

        return item;
    }

    public Dictionary<string, int> TimesDiffs
    {
        get
        {
            return m_timesDiffs;
        }
    }
}
