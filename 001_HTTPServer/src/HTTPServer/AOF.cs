/*
 * Wraps the server calls under the "aof/" path: each public method starts a coroutine that puts
 * the player's uid and token in a Hashtable, packs it with PackData for client-to-server and posts
 * it through WWWTimeout. The coroutine then polls IsDone once per frame and reads the reply with
 * TryParseAnswer. An unreadable reply is reported as ConnectionError, a server-side error is
 * passed on unchanged, and otherwise the decoded result goes to the callback. The unlocked-mode
 * calls differ: they pass two extra true flags to both PackData and TryParseAnswer, give
 * WWWTimeout 7.0f instead of 5.0f, and choose get or set with a "mode=" query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace HTTPServer
{
    public class AOF : Utils
    {
        /// <summary>
        /// Because of the Conditional attribute, calls to Log are compiled in only when the
        /// DEBUG_HTTP_SERVER_AOF symbol is defined.
        /// </summary>
        [Conditional("DEBUG_HTTP_SERVER_AOF")]
        private static void Log(string msg)
        {
        }

        public static string GetAOFUrl()
        {
            return ServerUrl + "aof/";
        }

        public static string GetLevelUpUrl()
        {
            return ServerUrl + "aof/level_up.php";
        }

        public static string GetProgressUrl()
        {
            return ServerUrl + "aof/get_progress.php";
        }

        public static string GetResetProgressForFamePointUrl()
        {
            return ServerUrl + "aof/reset_progress.php";
        }

        /// <summary>
        /// The URL ends in "?" so callers can append a query string directly, such as "mode=get" or
        /// "mode=set".
        /// </summary>
        public static string GetUnlockedModesUrl()
        {
            return ServerUrl + "aof/unlock_mode.php?";
        }

        public static void GetProgress(int playerID, string playerToken, Action<Error, HallOfFameParsingItem> callback)
        {
            // Fire-and-forget: the result arrives only through the callback once the coroutine
            // started via Utils finishes.
            StartCoroutine(GetProgressAsync(playerID, playerToken, callback));
        }

        public static IEnumerator GetProgressAsync(int playerID, string playerToken, Action<Error, HallOfFameParsingItem> callback)
        {
            Hashtable ht = new Hashtable();
            ht.Add("uid", playerID);
            ht.Add("token", playerToken);

            var form = PackData(ht, IGCryptoUtils.DataType.ClientToServer);
            var www = new WWWTimeout(GetProgressUrl(), form, 5.0f);
            // Yields one frame at a time so the caller's frame loop keeps running while the
            // request is in flight.
            while (!www.IsDone)
            {
                yield return 0;
            }

            Answer answer;
            // A reply that cannot be parsed is reported as ConnectionError with a null item,
            // whatever the server actually sent.
            if (!TryParseAnswer(www, out answer))
            {
                callback(Error.ConnectionError, null);
                yield break;
            }

            if (answer.m_error != Error.None)
            {
                callback(answer.m_error, null);
                yield break;
            }

            // A null from CreateFromDictionary means the data did not form a valid item, and this
            // is reported as UnknownError.
            var result = HallOfFameParsingItem.CreateFromDictionary(answer.m_data);
            if (result == null)
            {
                callback(Error.UnknownError, null);
                yield break;
            }

            // At this point answer.m_error is always None, so the callback receives a success code
            // with a non-null item.
            callback(answer.m_error, result);
        }

        public static void LevelUp(int playerID, string playerToken, Action<Error> callback)
        {
            StartCoroutine(LevelUpAsync(playerID, playerToken, callback));
        }

        public static IEnumerator LevelUpAsync(int playerID, string playerToken, Action<Error> callback)
        {
            Hashtable ht = new Hashtable();
            ht.Add("uid", playerID);
            ht.Add("token", playerToken);

            var form = PackData(ht, IGCryptoUtils.DataType.ClientToServer);

            var www  = new WWWTimeout(GetLevelUpUrl(), form, 5.0f);
            while (!www.IsDone)
            {
                yield return 0;
            }

            Answer answer;
            if (!TryParseAnswer(www, out answer))
            {
                callback(Error.ConnectionError);
                yield break;
            }

            // The early return and the final call both pass answer.m_error; the branch only ends
            // the coroutine sooner.
            if (answer.m_error != Error.None)
            {
                callback(answer.m_error);
                yield break;
            }

            callback(answer.m_error);
        }

        public static void ResetProgressForFamePoint(int playerID, string playerToken, Action<Error> callback)
        {
            StartCoroutine(ResetProgressForFamePointAsync(playerID, playerToken, callback));
        }

        public static IEnumerator ResetProgressForFamePointAsync(int playerID, string playerToken, Action<Error> callback)
        {
            Hashtable ht = new Hashtable();
            ht.Add("uid", playerID);
            ht.Add("token", playerToken);

            var form = PackData(ht, IGCryptoUtils.DataType.ClientToServer);

            var www  = new WWWTimeout(GetResetProgressForFamePointUrl(), form, 5.0f);
            while (!www.IsDone)
            {
                yield return 0;
            }

            Answer answer;
            if (!TryParseAnswer(www, out answer))
            {
                callback(Error.ConnectionError);
                yield break;
            }

            if (answer.m_error != Error.None)
            {
                callback(answer.m_error);
                yield break;
            }

            callback(answer.m_error);
        }

        public static void GetUnlockedModes(int playerID, string playerToken, Action<Error, Dictionary<TimeShiftManager.GameMode, bool>> callback)
        {
            StartCoroutine(GetUnlockedModesAsync(playerID, playerToken, callback));
        }

        public static IEnumerator GetUnlockedModesAsync(int playerID, string playerToken, Action<Error, Dictionary<TimeShiftManager.GameMode, bool>> callback)
        {
            Hashtable ht = new Hashtable();
            ht.Add("uid", playerID);
            ht.Add("token", playerToken);

            // The same two true flags are passed to TryParseAnswer below, so the request packing
            // and the reply parsing stay paired.
            var form = PackData(ht, IGCryptoUtils.DataType.ClientToServer, true, true);
            var url  = GetUnlockedModesUrl() + "mode=get";
            var www  = new WWWTimeout(url, form, 7.0f);

            while (!www.IsDone)
            {
                yield return 0;
            }

            Answer answer;
            if (!TryParseAnswer(www, out answer, true, true))
            {
                callback(Error.ConnectionError, null);
                yield break;
            }

            if (answer.m_error != Error.None)
            {
                callback(answer.m_error, null);
                yield break;
            }

            // If reading either flag throws, the result is reported as DecodingJSONError with a
            // null dictionary.
            try
            {
                // The dictionary holds exactly two keys, Glory and Survival, taken from "ts_glory"
                // and "ts_survival".
                var result = new Dictionary<TimeShiftManager.GameMode, bool>();
                result.Add(TimeShiftManager.GameMode.Glory, answer.m_data.GetBool("ts_glory"));
                result.Add(TimeShiftManager.GameMode.Survival, answer.m_data.GetBool("ts_survival"));
                callback(answer.m_error, result);
            }
            catch (Exception)
            {
                callback(Error.DecodingJSONError, null);
            }
        }

        public static void SetUnlockedMode(int playerID, string playerToken, TimeShiftManager.GameMode mode, string reason, Action<Error, TimeShiftManager.GameMode> callback)
        {
            StartCoroutine(SetUnlockedModeAsync(playerID, playerToken, mode, reason, callback));
        }

        public static IEnumerator SetUnlockedModeAsync(int playerID, string playerToken, TimeShiftManager.GameMode mode, string reason, Action<Error, TimeShiftManager.GameMode> callback)
        {
            Hashtable ht = new Hashtable();
            ht.Add("uid", playerID);
            ht.Add("token", playerToken);
            // The enum name is sent as text; for example, GameMode.Survival becomes "Survival".
            ht.Add("mode", mode.ToString());
            ht.Add("reason", reason);

            var form = PackData(ht, IGCryptoUtils.DataType.ClientToServer, true, true);
            var url  = GetUnlockedModesUrl() + "mode=set";
            var www  = new WWWTimeout(url, form, 7.0f);

            while (!www.IsDone)
            {
                yield return 0;
            }

            Answer answer;
            if (!TryParseAnswer(www, out answer, true, true))
            {
                // The requested mode is passed back on every path, so a caller with several set
                // requests pending can match each reply to its request.
                callback(Error.ConnectionError, mode);
                yield break;
            }

            if (answer.m_error != Error.None)
            {
                callback(answer.m_error, mode);
                yield break;
            }

            callback(Error.None, mode);
        }
    }
}
