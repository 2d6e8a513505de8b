/// <summary>
/// Names three banner sizes, each written as width by height.
/// </summary>
public enum AdsBannerSize
{
	Size320x50,
	Size468x60,
	Size728x90,
}
