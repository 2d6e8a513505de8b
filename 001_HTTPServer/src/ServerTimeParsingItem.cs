/*
 * Reads the server's current time and a gift timer as integers; if either read throws, the method
 * returns null.
 */
using System.Collections;

public class ServerTimeParsingItem
{
    public int m_time;
    public int m_timer;

    public static ServerTimeParsingItem CreateFromDictionary(IDictionary ht)
    {
        var obj = new ServerTimeParsingItem();
        try
        {
            obj.m_time = ht.GetInt("cur_time");
            obj.m_timer = ht.GetInt("gift_timer");
        }
        catch
        {
            return null;
        }
        return obj;
    }
}
