/// <summary>
/// Live statistics of one character in a realtime glory match: the base tracking of kills and
/// gore; glory has no wins or score controller to follow.
/// </summary>
public class RealTimeGlorySession : RealTimeBaseSession
{
    public RealTimeGlorySession(Character character, StRealTime statistic)
        : base(character, statistic)
    {
    }
}
