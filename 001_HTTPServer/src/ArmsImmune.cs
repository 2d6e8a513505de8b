/// <summary>
/// Bit values that combine into one mask, which the weapons test with a bitwise AND.
/// </summary>
public enum ArmsImmune
{
	None,
	Bleeding = 0x1,
	Stunning = 0x2,
	Penetrating = 0x4,
}
