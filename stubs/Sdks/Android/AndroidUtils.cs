// Stand-in for AndroidUtils (the native Android activity helper). There is no Android activity on
// this machine to restart.
public static class AndroidUtils
{
    public static void RestartActivity()
    {
    }
}
