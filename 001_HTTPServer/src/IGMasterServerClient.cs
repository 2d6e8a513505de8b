using SM_MasterServer;

/// <summary>
/// The game's requests to the master server made through MasterServerClient.
/// </summary>
public static class IGMasterServerClient
{
    /// <summary>
    /// Asks the master server for a game of the current game type for this player; the answer
    /// comes as one of MasterServerClient's events.
    /// </summary>
    public static void FindGameAsync(int mpuId, string mpuToken)
    {
        MasterServerClient.FindGame(mpuId, mpuToken);
    }
}
