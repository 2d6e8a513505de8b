// Stand-in for SamsungInApps (the Samsung Apps in-app purchase plugin). Only its developer flag
// (0 release, 1 debug) is used by the game; no purchase goes through it.
public static class SamsungInApps
{
    public static int DeveloperFlag { get; set; }
}
