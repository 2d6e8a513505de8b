namespace SM_NetworkCore
{
    /// <summary>
    /// The state of a connection. A host that listens counts as connected; the upper-case and
    /// other names are the ones its callers use for the same states.
    /// </summary>
    public enum NetworkState
    {
        Disconnected,
        Connecting,
        Connected,

        ClientType = Disconnected,
        CONNECTING = Connecting,
        Listen = Connected,
        ServerWork = Connected
    }
}
