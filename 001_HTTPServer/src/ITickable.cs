/// <summary>
/// Something that is advanced once a frame.
/// </summary>
public interface ITickable
{
    void Tick();
}
