/// <summary>
/// Story levels with a place of their own: level 0 is the tutorial arena.
/// </summary>
public static class AreaID
{
    public const int Tutorial = 0;
}
