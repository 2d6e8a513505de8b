namespace SM_NetworkCore
{
    /// <summary>
    /// What a peer answers to a host search: a host of a game or not.
    /// </summary>
    public enum GameType
    {
        Host,
        NotHost
    }
}
