namespace SM_NetworkCore
{
    /// <summary>
    /// Whom a command goes to. The game's player lists know five groups (ToHost, ToClients,
    /// ToLoaded, AllExceptMe, AllExceptMeLoaded); the other names are the ones its callers use
    /// for the same groups. AllExceptMe, as the lists build it, holds every player still in the
    /// game, the host too, so a command a host relays with it is also run on the host.
    /// </summary>
    public enum CmdSendMode
    {
        ToHost,
        ToClients,
        ToLoaded,
        AllExceptMe,
        AllExceptMeLoaded,
        ToSpecial,
        ClientsAndHost,

        Immediately = ToHost,
        ReliableOrdered = ToHost,
        ToAll = ToClients,
        Others = ToClients,
        Reliable = ToClients,
        Unreliable = ToClients,
        neighborsInRoom = ToClients,
        Broadcast = AllExceptMe,
        ToEveryBody = AllExceptMe,
        ToAllPlayers = AllExceptMe,
        ToAllExcludeOwner = AllExceptMe
    }
}
