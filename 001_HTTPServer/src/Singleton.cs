/// <summary>
/// Part 001 names SM_Core's Singleton without the namespace; this join reaches it under the plain name.
/// Instance, InitInstance, FreeInstance and Init/DeInit are all SM_Core.Singleton's.
/// </summary>
public abstract class Singleton<T> : SM_Core.Singleton<T> where T : Singleton<T>, new()
{
}
