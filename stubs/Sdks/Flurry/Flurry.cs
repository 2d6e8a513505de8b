// Stand-in for Flurry (the Flurry analytics plugin). Records nothing.
using System.Collections.Generic;

public static class Flurry
{
    public static void LogEvent(string eventName)
    {
    }

    public static void LogParams(string eventName, Dictionary<string, string> parameters)
    {
    }
}
