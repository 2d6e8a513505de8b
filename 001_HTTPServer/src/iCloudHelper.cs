/*
 * Log calls are removed at compile time unless ICLOUD_DEBUG is defined. CheckiCloud calls
 * Assert.Throw with the current platform and returns false. OnValueChanged runs CheckSword and
 * then CheckCoins through CheckAll.
 */
using System.Collections.Generic;
using System.Diagnostics;

public class iCloudHelper : object
{
    [Conditional("ICLOUD_DEBUG")]
    public static void Log(string message)
    {
    }

    public static bool CheckiCloud()
    {
        Assert.Throw("Wrong using on " + UnityEngine.Application.platform, null);
        return false;
    }

    private static void CheckSword()
    {
    }

    private static void CheckCoins()
    {
    }

    private static void OnValueChanged(List<object> arr)
    {
        CheckAll();
    }

    private static void CheckAll()
    {
        CheckSword();
        CheckCoins();
    }
}
