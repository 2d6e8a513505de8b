/*
 * Parses a revision number and a map of booster type to count, as an override of
 * ParsingItem.CreateFromDictionary that reports success as a bool. It returns false on any key or
 * value whose text is not an integer, on a duplicate type, or on any other exception. m_boosters
 * may then still hold the entries added before the failure.
 */
using System.Collections.Generic;
using System.Collections;

public class BoostersParsingItem: ParsingItem
{
    public int m_revision;
    public Dictionary<int, int> m_boosters = new Dictionary<int, int>();

    public BoostersParsingItem(){}

    public override bool CreateFromDictionary(IDictionary ht)
    {
        try
        {
            m_revision = ht.GetInt("revision");
            IDictionary boosters;
            if (ht.GetDictionary("boosters", out boosters, true))
            {
                foreach (DictionaryEntry booster in boosters)
                {
                    int type = 0;
                    int count = 0;

                    if (!int.TryParse(booster.Key.ToString(), out type))
                    {
                        return false;
                    }
                    if (!int.TryParse(booster.Value.ToString(), out count))
                    {
                        return false;
                    }

                    m_boosters.Add(type, count);
                }
            }
        }
        catch
        {
            return false;
        }

        return true;
    }
}
