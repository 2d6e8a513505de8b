/*
 * Base type whose CreateFromDictionary parses nothing and returns false.
 */
using System.Collections;

public class ParsingItem
{
    public ParsingItem() { }

    public virtual bool CreateFromDictionary(IDictionary ht)
    {
        return false;
    }
}
