/// <summary>
/// Credits entry that reports its height and draws itself at a position with an alpha value.
/// </summary>
public interface ICreditElement
{
	float GetHeight();
	void Draw(float pos, float alpha);
}
