/// <summary>
/// Horizontal placement choices for an ad: left, right or centred.
/// </summary>
public enum AdsHorizontalGravity
{
	Left,
	Right,
	Center,
}
