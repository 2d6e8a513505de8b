/*
 * Numeric error codes reported by the HTTP server layer, plus an interface for waiting on a
 * command's reply. The codes fall into numbered bands: common, request, crypto and database in the
 * low range, then feature bands starting at multiples of a thousand. Each band sets its first
 * member explicitly, and the members after it count up by one unless they set their own value.
 */
using HTTPServer;

namespace HTTPServer
{
    //Error
    public enum Error
    {
        //Common errors
        None = 0,           //ok
        /// <summary>
        /// Implicit values follow None, so UnknownError is 1, ConnectionError is 2 and AnswerError
        /// is 3.
        /// </summary>
        UnknownError,
        ConnectionError,
        AnswerError,

        //request errors
        MissingField = 10,
        /// <summary>
        /// These count on from MissingField: UnknownRequest is 11, InvalidMode is 12 and
        /// InvalidMsgID is 13.
        /// </summary>
        UnknownRequest,
        InvalidMode,
        InvalidMsgID,

        //crypto
        SignatureConvertionError = 20,
        /// <summary>
        /// Implicit values run from 21 up to InvalidJSON at 26.
        /// </summary>
        InvalidSignature,
        EncryptingError,
        DecryptingError,
        DecodingJSONError,
        InvalidChecksum,
        InvalidJSON,

        /// <summary>
        /// The explicit values resume at 28, so no member has 27. C# allows duplicate enum values,
        /// so adding two members after InvalidJSON would silently reuse 28.
        /// </summary>
        PrivateKeyNotLoaded = 28,
        PublicKeyNotLoaded = 29,
        GetHashError = 30,
        SignDataError = 31,
        VerifyDataError = 32,


        //database
        DBAlreadyConnected = 40,
        /// <summary>
        /// DBConnectedNotInited is 41, DBConnectionError is 42, DBQuoteError is 43 and DBLocked is
        /// 44.
        /// </summary>
        DBConnectedNotInited,
        DBConnectionError,
        DBQuoteError,
        DBLocked,
        /// <summary>
        /// The band jumps to 51, so no member uses 45 through 50. RowNotExist is 52 and NULLParams
        /// is 53.
        /// </summary>
        QueryNotExecuted = 51,
        RowNotExist,
        NULLParams,

        //user errors
        UserErrors = 999,

        //timeshift errors
        TimeshiftErrors = 1000,
        NoPlayersNewSeason, //1001
        InvalidCheckpoint, //1002
        ActualOfflineDB, //1003
        UnknownMode, // 1004
        TSOldProtocolVersion, //1005
        TSSeasonStillNotEnded, //1006

        //stats errors
        StatisticErrors = 2000,
        /// <summary>
        /// UserStatDisabled is 2001, InvalidUserStatLevel is 2002 and EmptyUID is 2003.
        /// </summary>
        UserStatDisabled,
        InvalidUserStatLevel,
        EmptyUID,

        //promotion errors
        PromotionErrors = 3000,
        /// <summary>
        /// NoActualPromotions is 3001, BadHASH is 3002 and WrongAwardRequest is 3003.
        /// </summary>
        NoActualPromotions,
        BadHASH,
        WrongAwardRequest,
        /// <summary>
        /// A new band starts at 4000 with no header of its own. UserNotFound is 4001 and the values
        /// rise by one up to InvalidEmail at 4010.
        /// </summary>
        MultiplayerErrors = 4000,
        UserNotFound,
        InvalidUserID,
        InvalidPassword,
        InvalidName,
        InvalidToken,
        UserCreatingError,
        TokenCreatingError,
        NoFacebookID,
        InvalidAOFState,
        InvalidEmail,
        FailedSendEmail, //4011
        InconsistentPassword, //4012
        InvalidRevision, //4013
        ImpossibleResult, //4014

        //facebook errors
        FacebookErrors = 5000,
        /// <summary>
        /// Values run from 5001 up to CannotGetServerTime at 5007.
        /// </summary>
        FacebookTokenDebugError,
        NoNewGifts,
        NoNewFriends,
        UserIsNotYourFriend,
        GiftNotAdded,
        AlreadySendedGiftToUser,
        CannotGetServerTime,

        //balance
        BalanceErrors = 6000,
        NoBalance, //6001
        ActualBalanceVersion, //6002
        ActualMoneyVersion, //6003

        //misc errors
        MiscErrors = 7000,
        OBBLicenseInvalid, //7001
        OBBLicenseError, //7002
        OBBUnavailableVersion, //7003
        NoNewURL, //7004
        IAPWrongProductID, //7005
        IAPWrongTransactionReceiptJson, //7006
        NoSaveData, //7007
        SaveDataWarning, //7008

        //events
        EventErrors = 8001,
        /// <summary>
        /// The band's first member, EventErrors, is 8001 rather than a round 8000, so no member has
        /// 8000.
        /// </summary>
        EventWrongParamsCount, //8002
        EventWrongName, //8003
        EventMaxParamCount, //8004

        //transaction errors
        TransactionErrors = 9000,
        PreviousTransactionIncomplete, //9001
        NoIncompleteTransactions, //9002
        NoSuchTransaction, //9003
        InvalidOperation, //9004

        //tango
        TangoError = 10000, //10000
        NoTangoID //10001
    };

    //Интерфейс ответа на команду
    public interface SMYieldInstruction
    {
        /// <summary>
        /// True once the command's reply is complete; each implementation decides when that
        /// happens.
        /// </summary>
        bool IsDone
        {
            get;
        }
    }
}
