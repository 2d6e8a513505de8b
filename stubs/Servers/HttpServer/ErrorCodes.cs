// Stand-in for the game's HTTP server (plain, local): the protocol's error codes it answers with.
namespace Servers.Http
{
    public static class ErrorCodes
    {
        public const int None = 0;
        public const int MissingField = 10;
        public const int UnknownRequest = 11;
        public const int InvalidMode = 12;
        public const int InvalidSignature = 21;
        public const int DecryptingError = 23;
        public const int PrivateKeyNotLoaded = 28;
        public const int RowNotExist = 52;
        public const int NoPlayersNewSeason = 1001;
        public const int InvalidCheckpoint = 1002;
        public const int ActualOfflineDB = 1003;
        public const int UnknownMode = 1004;
        public const int TSOldProtocolVersion = 1005;
        public const int NoActualPromotions = 3001;
        public const int UserNotFound = 4001;
        public const int InvalidUserID = 4002;
        public const int InvalidToken = 4005;
        public const int FacebookTokenDebugError = 5001;
        public const int NoBalance = 6001;
        public const int OBBLicenseInvalid = 7001;
        public const int NoNewURL = 7004;
        public const int NoSaveData = 7007;
        public const int NoIncompleteTransactions = 9002;
        public const int NoTangoID = 10001;
    }
}
