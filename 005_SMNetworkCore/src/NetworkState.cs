namespace SM_NetworkCore
{
    /// <summary>
    /// The state of a connection. A host listens until its game begins, then counts as connected
    /// (ServerWork); the upper-case and other names are the ones its callers use for the same
    /// states.
    /// </summary>
    public enum NetworkState
    {
        Disconnected,
        Connecting,
        Connected,
        Listen,

        ClientType = Disconnected,
        CONNECTING = Connecting,
        ServerWork = Connected
    }
}
