/// <summary>
/// Single-method interface; each implementer does its own setup in Init.
/// </summary>
public interface ICollector
{
	void Init();
}
