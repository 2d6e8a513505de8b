// Stand-in for SunShaftsResolution (the buffer size setting of the sun shafts image effect).
public enum SunShaftsResolution
{
    Low = 0,
    Normal = 1
}
