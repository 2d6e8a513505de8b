/*
 * Static multiplayer client calls that send match and lite results, fetch season progress,
 * leaderboards and score neighbors, and move or take boosters. Most features come as a pair: a
 * public starter hands an IEnumerator to StartCoroutine, and the coroutine does the request. The
 * coroutine builds a Hashtable of request fields, packs it into a WWWForm with PackData or
 * PackDataSign, and posts it through a WWWTimeout with its own timeout. It then polls IsDone once
 * per frame, parses the Answer and reports through a callback. The two booster operations work
 * differently: they serialize their fields to JSON and pass them to Transaction.DoTransaction, and
 * HTTPTransactionManager.DoAction turns the completed transaction into a BoostersParsingItem.
 */
using JsonFx.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TransactionsInfo = TransactionsParsingItem.TransactionsInfo;
using TransactionAction = System.Action<HTTPServer.Error, TransactionsParsingItem.TransactionsInfo>;

namespace HTTPServer
{
    /// <summary>
    /// Inherits from Utils, which supplies the members used here without qualification: ServerUrl,
    /// StartCoroutine, PackData, PackDataSign, TryParseAnswer, ParseAnswer and GetFBToken.
    /// </summary>
    public class Multiplayer : Utils
    {
        /// <summary>
        /// The Conditional attribute makes the compiler drop every call to this method unless
        /// DEBUG_HTTP_SERVER_MULTIPLAYER is defined, so calls cost nothing in normal builds.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_HTTP_SERVER_MULTIPLAYER")]
        static void Log(string msg)
        {
        }

        /// <summary>
        /// Each URL getter concatenates ServerUrl with a relative path and inserts no separator, so
        /// ServerUrl has to end with a slash for the paths to resolve.
        /// </summary>
        public static string GetAddProgressUrl()
        {
            return ServerUrl + "multiplayer/add_timeline.php";
        }

        public static string GetProgressUrl()
        {
            return ServerUrl + "multiplayer/get_progress.php";
        }

        public static string GetLeaderBoardUrl()
        {
            // Only this getter ends with "?", and GetLeaderBoardAsync posts to it unchanged, so
            // the request goes out with an empty query string.
            return ServerUrl + "multiplayer/get_leaderboard.php?";
        }

        public static string GetMoveBoostersUrl()
        {
            return ServerUrl + "multiplayer/move_boosters.php";
        }

        public static string GetTakeBoostersUrl()
        {
            return ServerUrl + "multiplayer/take_boosters.php";
        }

        public static string GetLiteProgressUrl()
        {
            // Four requests share this endpoint and differ only in the mode query they append:
            // update_with_seasons, get_season, get_with_friends and get_neighbor.
            return ServerUrl + "multiplayer/lite_leaders_progress.php";
        }

        public static string GetRivalsUrl()
        {
            return ServerUrl + "multiplayer/get_rivals.php";
        }
        public static void GetLeaderBoard(string gameMode, string modeType, int playerID, string playerToken, int season, QualityManager.QualityType performanceType, System.Action<bool, LeaderBoardParsingItem>callback)
        {
            StartCoroutine(GetLeaderBoardAsync(gameMode, modeType, playerID, playerToken, season, performanceType, callback));
        }
        /// <summary>
        /// Sends its fields through PackData, the unsigned packing, whereas the lite requests use
        /// PackDataSign. The Facebook token comes from GetFBToken and is not a parameter. Every
        /// failure is collapsed into callback(false, null): an unparseable reply, a server error,
        /// or a reply that cannot be turned into a LeaderBoardParsingItem. The caller therefore
        /// cannot tell these cases apart.
        /// </summary>
        public static IEnumerator GetLeaderBoardAsync(string gameMode, string modeType, int playerID, string playerToken, int season, QualityManager.QualityType performanceType, System.Action<bool, LeaderBoardParsingItem> callback)
        {

            Hashtable ht = new Hashtable();
            ht.Add("uid", playerID);
            ht.Add("token", playerToken);
            ht.Add("fb_token", GetFBToken());
            ht.Add("season_id", season);
            ht.Add("game_mode", gameMode);
            ht.Add("mode_type", modeType);
            // The QualityType enum value is added as is, and PackData decides how it is
            // serialized.
            ht.Add("performance_type", performanceType);
            WWWForm form = PackData(ht, IGCryptoUtils.DataType.ClientToServer);

            WWWTimeout www = new WWWTimeout(GetLeaderBoardUrl(), form, 15f);
            // yield return 0 suspends the coroutine for one frame, so the wait does not block the
            // main thread while WWWTimeout finishes or times out.
            while (!www.IsDone)
                yield return 0;

            Answer answer;
            if (!TryParseAnswer(www, out answer))
            {
                callback(false, null);
                yield break;
            }

            if (answer.m_error != Error.None)
            {
                callback(false, null);
                yield break;
            }

            // A null result means the reply parsed and reported no error, but its data did not
            // have the leaderboard shape.
            var res = LeaderBoardParsingItem.CreateFromDictionary(answer.m_data);
            if (res == null)
            {
                callback(false, null);
                yield break;
            }

            callback(true, res);
        }
        public static void GetProgress(GameManager.State state, int mode, int playerID, string playerToken, System.Action<bool, CurrentSeasonParsingItem> callback)
        {
            StartCoroutine(GetProgressAsync(state, mode, playerID, playerToken, callback));
        }
        /// <summary>
        /// The int mode is read through one of two enums, chosen by state. If
        /// EnumHelpers.IsMPRealTimeMode(state) is true, the value is cast to
        /// MultiPlayerManager.GameMode; otherwise it is cast to TimeShiftManager.GameMode. The enum
        /// member's name is what gets sent. For a value that matches no member, Enum.ToString
        /// returns its digits, for example "7".
        /// </summary>
        public static IEnumerator GetProgressAsync(GameManager.State state, int mode, int playerID, string playerToken, System.Action<bool, CurrentSeasonParsingItem> callback)
        {

            string m;

            if (EnumHelpers.IsMPRealTimeMode(state))
            {
                m = ((MultiPlayerManager.GameMode)mode).ToString();
            }
            else
            {
                m = ((TimeShiftManager.GameMode)mode).ToString();
            }

            Hashtable ht = new Hashtable();
            ht.Add("uid", playerID);
            ht.Add("token", playerToken);
            // "mode" carries the GameManager.State value itself, while "mode_type" carries the
            // name string derived above.
            ht.Add("mode", state);
            ht.Add("mode_type", m);
            WWWForm form = PackData(ht, IGCryptoUtils.DataType.ClientToServer);

            // This request has the shortest timeout in the class, five seconds.
            WWWTimeout www = new WWWTimeout(GetProgressUrl(), form, 5f);
            while (!www.IsDone)
                yield return 0;


            Answer answer;
            if (!TryParseAnswer(www, out answer))
            {
                callback(false, null);
                yield break;
            }

            if (answer.m_error != Error.None)
            {
                callback(false, null);
                yield break;
            }

            var res = CurrentSeasonParsingItem.CreateFromDictionary(answer.m_data);
            if (res == null)
            {
                callback(false, null);
                yield break;
            }

            callback(true, res);
        }

        /// <summary>
        /// Перемещает бустеры от одного игрока к другому.
        /// </summary>
        /// <param name="mpuID">Идентификатор отправляещего игрока.</param>
        /// <param name="mpuToken">Токен отправляещего игрока.</param>
        /// <param name="mpuPassword">Пароль отправляещего игрока.</param>
        /// <param name="uid">Идентификатор принимаещего бутсеры игрока.</param>
        /// <param name="advID">Идентификатор рекламодателя отправляещего игрока.</param>
        /// <param name="venID">Идентификатор производителся устройства отправляещего игрока.</param>
        /// <param name="platform">Платформа отправляещего игрока.</param>
        /// <param name="boosters">Бустеры которые нужно переместить.</param>
        /// <param name="callback">Вызывается по завершении операции.</param>
        public static void MoveBoosters(int mpuID, string mpuToken, string mpuPassword, int revision, string uid, string advID, string venID, string platform, Dictionary<int, int> boosters, System.Action<Error, BoostersParsingItem> callback)
        {
            // The revision argument is not covered by the doc comment above; it travels in the
            // JSON payload under the "revision" key.
            StartCoroutine(MoveBoostersAsync(mpuID, mpuToken, mpuPassword, revision, uid, advID, venID, platform, boosters, callback));
        }

        /// <summary>
        /// Перемещает бустеры от одного игрока к другому.
        /// </summary>
        /// <param name="mpuID">Идентификатор отправляещего игрока.</param>
        /// <param name="mpuToken">Токен отправляещего игрока.</param>
        /// <param name="mpuPassword">Пароль отправляещего игрока.</param>
        /// <param name="uid">Идентификатор принимаещего бутсеры игрока.</param>
        /// <param name="advID">Идентификатор рекламодателя отправляещего игрока.</param>
        /// <param name="venID">Идентификатор производителся устройства отправляещего игрока.</param>
        /// <param name="platform">Платформа отправляещего игрока.</param>
        /// <param name="boosters">Бустеры которые нужно переместить.</param>
        /// <param name="callback">Вызывается по завершении операции.</param>
        public static IEnumerator MoveBoostersAsync(int mpuID,
                                                    string mpuToken,
                                                    string mpuPassword,
                                                    int revision,
                                                    string uid,
                                                    string advID,
                                                    string venID,
                                                    string platform,
                                                    Dictionary<int, int> boosters,
                                                    System.Action<Error, BoostersParsingItem> callback)
        {
            // The field set, credentials included, is serialized to JSON rather than packed into a
            // form. The boosters dictionary is nested as a single value under "boosters".
            Hashtable data = new Hashtable();
            data.Add("mpu_id", mpuID);
            data.Add("mpu_token", mpuToken);
            data.Add("mpu_password", mpuPassword);
            data.Add("uid", uid);
            data.Add("adv_id", advID);
            data.Add("ven_id", venID);
            data.Add("platform", platform);
            data.Add("boosters", boosters);
            data.Add("revision", revision);

            // DoTransaction receives the sender's id and password separately from the JSON body.
            // The lambda runs only when the transaction completes. DoAction takes err by ref, so
            // the Error passed to the callback can be one that DoAction changed. The "as" cast
            // yields null when DoAction returns anything other than a BoostersParsingItem.
            Transaction.DoTransaction(mpuID, mpuPassword, JsonFxExtensions.ToJson(data), HTTPTransactionManager.Operation.MoveBoosters, (Error err, TransactionsInfo info) =>
            {
                var resData = Singleton<HTTPTransactionManager>.Instance.DoAction(HTTPTransactionManager.Operation.MoveBoosters, ref err, info) as BoostersParsingItem;


                callback(err, resData);
            });
            // The coroutine ends immediately after starting the transaction, so it finishes before
            // the callback fires; completion is signalled only through the callback.
            yield break;
        }

        public static void SendMultiplayerResult(int uid, string token, int mode, GameManager.State state,
                                                 GameManager.LevelType arenaType, int checkPoint,
                                                 Hashtable score, byte[] timeline, Hashtable statistic, System.Action<Error, Hashtable, bool> callback)
        {
            StartCoroutine(SendMultiplayerResultAsync(uid, token, mode, state, arenaType, checkPoint, score, timeline, statistic, callback));
        }

        /// <summary>
        /// Client-side result upload, signed with PackDataSign and the ClientToServer data type,
        /// and posted with "?mode=client". The game mode name is chosen the same way as in
        /// GetProgressAsync. The statistic argument is optional and is handed back to the callback
        /// as the same reference in every outcome.
        /// </summary>
        public static IEnumerator SendMultiplayerResultAsync(int uid, string token, int mode, GameManager.State state, 
                                                             GameManager.LevelType arenaType, int checkPoint,
                                                             Hashtable score, byte[] timeline, Hashtable statistic, System.Action<Error, Hashtable, bool> callback)
        {
            string m;

            if (EnumHelpers.IsMPRealTimeMode(state))
            {
                m = ((MultiPlayerManager.GameMode)mode).ToString();
            }
            else
            {
                m = ((TimeShiftManager.GameMode)mode).ToString();
            }

            Hashtable data = new Hashtable();
            data.Add("uid", uid);
            data.Add("token", token);
            data.Add("arena_type", (int)arenaType);
            data.Add("check_point", checkPoint);
            data.Add("score", score);
            // The raw timeline bytes are turned into text with the ToBase64String extension before
            // they are added to the payload.
            data.Add("timeline", timeline.ToBase64String());
            // "aof_statistic" is left out of the payload entirely when statistic is null, rather
            // than being sent as an empty value.
            if (statistic != null)
            {
                data.Add("aof_statistic", statistic);
            }
            data.Add("mp_mode_type", m);
            data.Add("mp_mode", state.ToString());
            var form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);

            WWWTimeout www = new WWWTimeout(GetAddProgressUrl() + "?mode=client", form, 10f);
            while (!www.IsDone)
                yield return 0;

            // ParseAnswer and CheckError report failure by throwing. The catch block converts any
            // exception into an Error with GetErrorType, and the callback then receives false for
            // the best-score flag.
            try
            {
                var answer = ParseAnswer(www);
                answer.CheckError();

                // The new-best flag is read from the answer data only after CheckError has passed.
                bool isNewBestScore = answer.m_data.GetBool("is_new_best_score");

                callback(Error.None, statistic, isNewBestScore);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), statistic, false);
            }
        }

        public static void SendLiteResult(int uid, string token, int score, string base64Timeline, System.Action<Error>callback)
        {
            StartCoroutine(SendLiteResultAsync(uid, token, score, base64Timeline, callback));
        }

        /// <summary>
        /// Unlike the multiplayer upload, the score here is a single int, and the timeline arrives
        /// already Base64-encoded, so it is added without conversion.
        /// </summary>
        public static IEnumerator SendLiteResultAsync(int uid, string token, int score, string base64Timeline, System.Action<Error> callback)
        {
            Hashtable data = new Hashtable();
            data.Add("uid", uid);
            data.Add("token", token);
            data.Add("score", score);
            data.Add("timeline", base64Timeline);

            WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);

            WWWTimeout www = new WWWTimeout(GetLiteProgressUrl() + "?mode=update_with_seasons", form, 10f);
            while (!www.IsDone)
                yield return 0;

            try
            {
                var answer = ParseAnswer(www);
                answer.CheckError();

                callback(Error.None);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType());
            }
        }

        public static void GetLiteSeason(int uid, string token, System.Action<Error, CurrentSeasonParsingItem> callback)
        {
            StartCoroutine(GetLiteSeasonAsync(uid, token, callback));
        }

        /// <summary>
        /// Unlike GetLeaderBoardAsync, this reports distinct errors. An unparseable reply gives
        /// UnknownError, a server error is passed through unchanged, and a reply that
        /// CreateFromFreeDictionary cannot read gives DecodingJSONError.
        /// </summary>
        public static IEnumerator GetLiteSeasonAsync(int uid, string token, System.Action<Error, CurrentSeasonParsingItem> callback)
        {
            Hashtable ht = new Hashtable();
            ht.Add("uid", uid);
            ht.Add("token", token);
            WWWForm form = PackDataSign(ht, IGCryptoUtils.DataType.ClientToServer);

            WWWTimeout www = new WWWTimeout(GetLiteProgressUrl() + "?mode=get_season", form, 7f);
            while (!www.IsDone)
                yield return 0;


            Answer answer;
            if (!TryParseAnswer(www, out answer))
            {
                callback(Error.UnknownError, null);
                yield break;
            }

            if (answer.m_error != Error.None)
            {
                callback(answer.m_error, null);
                yield break;
            }

            var curSeason = CurrentSeasonParsingItem.CreateFromFreeDictionary(answer.m_data);
            if (curSeason == null)
            {
                callback(Error.DecodingJSONError, null);
                yield break;
            }

            callback(Error.None, curSeason);
        }

        /// <summary>
        /// Builds the basic uid, token and season fields and hands them to the private overload
        /// that takes a Hashtable.
        /// </summary>
        public static void GetLiteLeaderBoard(int uid, string token, int season, System.Action<Error, LeaderBoardLiteParsingItem> callback)
        {
            Hashtable hashTable = null;
            hashTable = FormLeaderboardRequestData(uid, token, season);

            GetLiteLeaderBoard(hashTable, callback);
        }

        /// <summary>
        /// Extends the basic request with the "tg_friends_ids" list. Hashtable.Add throws on a
        /// duplicate key, and the basic request does not contain this key, so the add succeeds.
        /// </summary>
        static Hashtable FormTangoLeaderboardRequestData(int uid, string token, int season, ArrayList friendsIdsList)
        {
            Hashtable hashTable = FormLeaderboardRequestData(uid, token, season);

            hashTable.Add("tg_friends_ids", friendsIdsList);

            return hashTable;
        }

        static Hashtable FormLeaderboardRequestData(int uid, string token, int season)
        {
            Hashtable hashTable = new Hashtable();

            hashTable.Add("uid", uid);
            hashTable.Add("token", token);
            hashTable.Add("season_id", season);

            return hashTable;
        }

        /// <summary>
        /// A null table is rejected synchronously with UnknownError, before any coroutine starts,
        /// so the callback can run inside this call.
        /// </summary>
        static void GetLiteLeaderBoard(Hashtable dataHashTable, System.Action<Error, LeaderBoardLiteParsingItem> callback)
        {
            if (dataHashTable == null)
            {
                callback(Error.UnknownError, null);
                return;
            }

            StartCoroutine(GetLiteLeaderBoardAsync(dataHashTable, callback));
        }

        static IEnumerator GetLiteLeaderBoardAsync(Hashtable dataHashTable, System.Action<Error, LeaderBoardLiteParsingItem> callback)
        {
            WWWForm form = PackDataSign(dataHashTable, IGCryptoUtils.DataType.ClientToServer);

            // The mode is always get_with_friends, whether or not the table carries a friends
            // list.
            string mode = "?mode=get_with_friends";

            WWWTimeout www = new WWWTimeout(GetLiteProgressUrl() + mode, form, 15f);
            while (!www.IsDone)
                yield return 0;


            Answer answer;
            if (!TryParseAnswer(www, out answer))
            {
                callback(Error.UnknownError, null);
                yield break;
            }

            if (answer.m_error != Error.None)
            {
                callback(answer.m_error, null);
                yield break;
            }

            // A null parse result is reported as InvalidJSON, while a failed parse of the reply
            // itself is reported as UnknownError.
            var res = LeaderBoardLiteParsingItem.CreateFromDictionary(answer.m_data, true, false);
            if (res == null)
            {
                callback(Error.InvalidJSON, null);
                yield break;
            }

            callback(Error.None, res);
        }

        /// <summary>
        /// This method has no starter wrapper, so the caller must run it through StartCoroutine.
        /// isUnder is sent as a flag next to the score, and the server answers with neighboring
        /// entries that ReadNeighbors turns into a list of UserData. A null list is reported as
        /// InvalidJSON.
        /// </summary>
        public static IEnumerator GetLiteNeighborAsync(int uid, int score, bool isUnder, 
            System.Action<Error, List<LeaderBoardLiteParsingItem.UserData>> callback)
        {
            Hashtable ht = new Hashtable();
            ht.Add("uid", uid);
            ht.Add("score", score);
            ht.Add("token", string.Empty);
            ht.Add("is_under", isUnder);
            WWWForm form = PackDataSign(ht, IGCryptoUtils.DataType.ClientToServer);

            WWWTimeout www = new WWWTimeout(GetLiteProgressUrl() + "?mode=get_neighbor", form, 10f);
            while (!www.IsDone)
                yield return 0;


            Answer answer;
            if (!TryParseAnswer(www, out answer))
            {
                callback(Error.UnknownError, null);
                yield break;
            }

            if (answer.m_error != Error.None)
            {
                callback(answer.m_error, null);
                yield break;
            }

            var neighbors = LeaderBoardLiteParsingItem.ReadNeighbors(answer.m_data);
            if (neighbors == null)
            {
                callback(Error.InvalidJSON, null);
                yield break;
            }

            callback(Error.None, neighbors);
        }

        // Not Data HTToken
        public static void SendHostResult(int uid, int mode, GameManager.State state,
                                          GameManager.LevelType arenaType, int checkPoint,
                                          Hashtable score, Hashtable statistic, System.Action<Error, Hashtable, bool> callback)
        {
            StartCoroutine(SendHostResultAsync(uid, mode, state, arenaType, checkPoint, score, statistic, callback));
        }

        /// <summary>
        /// Host-side counterpart of SendMultiplayerResultAsync. It sends no token, signs with the
        /// HostToServer data type and posts with "?mode=host". "aof_statistic" is always added
        /// here; Hashtable accepts a null value, so a null statistic is sent as a null entry rather
        /// than left out.
        /// </summary>
        public static IEnumerator SendHostResultAsync(int uid, int mode, GameManager.State state,
                                                      GameManager.LevelType arenaType, int checkPoint,
                                                      Hashtable score, Hashtable statistic, System.Action<Error, Hashtable, bool> callback)
        {
            string m;

            if (EnumHelpers.IsMPRealTimeMode(state))
            {
                m = ((MultiPlayerManager.GameMode)mode).ToString();
            }
            else
            {
                m = ((TimeShiftManager.GameMode)mode).ToString();
            }

            Hashtable data = new Hashtable();
            data.Add("uid", uid);
            data.Add("arena_type", (int)arenaType);
            data.Add("check_point", checkPoint);
            data.Add("score", score);
            // The host sends no real timeline; the field holds a new four-byte array, all zeros,
            // encoded as Base64.
            data.Add("timeline", new byte[4].ToBase64String());
            data.Add("aof_statistic", statistic);
            data.Add("mp_mode_type", m);
            data.Add("mp_mode", state.ToString());
            var form = PackDataSign(data, IGCryptoUtils.DataType.HostToServer);

            WWWTimeout www = new WWWTimeout(GetAddProgressUrl() + "?mode=host", form, 10f);
            while (!www.IsDone)
                yield return 0;

            try
            {
                // As in the client upload, any parse or server error raises an exception, the
                // catch block maps it through GetErrorType, and the best-score flag then comes
                // back false.
                var answer = ParseAnswer(www);
                answer.CheckError();
                bool isNewBestScore = answer.m_data.GetBool("is_new_best_score");

                callback(Error.None, statistic, isNewBestScore);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), statistic, false);
            }
        }

        /// <summary>
        /// Снижает кол-во бустеров у игрока после его участия в мультплеере.
        /// </summary>
        /// <param name="uid">Идентификатор игрока.</param>
        /// <param name="advID">Идентификатор рекламодателя игрока.</param>
        /// <param name="venID">Идентификатор производителся устройства игрока.</param>
        /// <param name="platform">Платформа игрока.</param>
        /// <param name="callback">Вызывается по завершении операции.</param>
        public static void TakeBoosters(int mpuID, string mpuToken, string mpuPassword, int revision, string uid, string advID, string venID, string platform, System.Action<Error, BoostersParsingItem> callback)
        {
            // The doc comment above does not cover the mpu credentials or revision; they are put
            // into the payload under the same keys as in MoveBoostersAsync.
            StartCoroutine(TakeBoostersAsync(mpuID, mpuToken, mpuPassword, revision, uid, advID, venID, platform, callback));
        }

        /// <summary>
        /// Снижает кол-во бустеров у игрока после его участия в мультплеере.
        /// </summary>
        /// <param name="uid">Идентификатор игрока.</param>
        /// <param name="advID">Идентификатор рекламодателя игрока.</param>
        /// <param name="venID">Идентификатор производителся устройства игрока.</param>
        /// <param name="platform">Платформа игрока.</param>
        /// <param name="callback">Вызывается по завершении операции.</param>
        public static IEnumerator TakeBoostersAsync(int mpuID,
                                                    string mpuToken,
                                                    string mpuPassword,
                                                    int revision,
                                                    string uid,
                                                    string advID,
                                                    string venID,
                                                    string platform,
                                                    System.Action<Error, BoostersParsingItem> callback)
        {
            // The same payload as MoveBoostersAsync without a "boosters" entry, so the request
            // names no booster counts.
            Hashtable data = new Hashtable();
            data.Add("mpu_id", mpuID);
            data.Add("mpu_token", mpuToken);
            data.Add("mpu_password", mpuPassword);
            data.Add("uid", uid);
            data.Add("adv_id", advID);
            data.Add("ven_id", venID);
            data.Add("platform", platform);
            data.Add("revision", revision);

            // The pattern matches MoveBoostersAsync: DoTransaction runs the TakeBoosters
            // operation, DoAction may rewrite err through its ref parameter, and a result that is
            // not a BoostersParsingItem becomes null before the callback.
            Transaction.DoTransaction(mpuID, mpuPassword,  JsonFxExtensions.ToJson(data), HTTPTransactionManager.Operation.TakeBoosters, (Error err, TransactionsInfo info) =>
            {
                var resData = Singleton<HTTPTransactionManager>.Instance.DoAction(HTTPTransactionManager.Operation.TakeBoosters, ref err, info) as BoostersParsingItem;
                callback(err, resData);
            });
            yield break;
        }
    }
}
