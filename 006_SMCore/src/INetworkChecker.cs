namespace SM_Core
{
    /// <summary>
    /// Tells the network core on which side of a connection this process runs.
    /// </summary>
    public interface INetworkChecker
    {
        bool IsClient();
        bool IsServer();
    }
}
