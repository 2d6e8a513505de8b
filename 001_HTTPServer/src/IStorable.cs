/// <summary>
/// Objects that save to a storage, load from it, and reset their state.
/// </summary>
public interface IStorable
{
    void Save(IStorage storage);
    void Load(IStorage storage);
    void Reset();
}
