/// <summary>
/// Reads, increments and decrements counts keyed by shop id, and returns the ids.
/// </summary>
public interface IBoosterCountController
{
	int GetCount(int shopId);
	
	void IncCount(int shopId);
	
	void DecCount(int shopId);
	
	int[] GetBootersIDs();
}
