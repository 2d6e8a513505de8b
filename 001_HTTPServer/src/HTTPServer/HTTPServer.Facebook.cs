/*
 * Wraps the Facebook endpoints of the game server as fire-and-forget requests whose results arrive
 * through callbacks. Each public method starts a coroutine through the inherited StartCoroutine
 * and returns at once. The coroutine builds a URL from ServerUrl and an endpoint path, sends a
 * GET, or a POST carrying a form signed by PackDataSign, and waits on the WWW object. It then
 * parses the reply with TryParseAnswer or TryParseAnswerSign, checks m_error, and extracts the
 * "data" field. On every path the callback is invoked exactly once, with false whenever any step
 * fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace HTTPServer
{
    public class Facebook : HTTPServer.Utils
    {
        #region Debug
        /// <summary>
        /// Because of the Conditional attribute, calls to Log are removed at compile time unless
        /// DEBUG_HTTP_SERVER_FACEBOOK is defined.
        /// </summary>
        [Conditional("DEBUG_HTTP_SERVER_FACEBOOK")]
        static void Log(string msg)
        {
        }
        #endregion

        #region URL
        /// <summary>
        /// The query-string URL builders end in "?" so that callers can append "token=..."
        /// directly. GetServerTimeUrl and GetSendStatisticUrl have no "?": the first takes no
        /// parameters and the second is posted as a form.
        /// </summary>
        public static string GetAcceptGiftsUrl()
        {
            return ServerUrl + "facebook/accept_gifts.php?";
        }

        public static string GetBusyGiftsUrl()
        {
            return ServerUrl + "facebook/get_busy_gifts.php?";
        }

        public static string GetFriendTimerUrl()
        {
            return ServerUrl + "facebook/get_friend_timer.php?";
        }

        public static string GetGiftsUrl()
        {
            return ServerUrl + "facebook/get_gifts.php?";
        }

        public static string GetGiftTimerUrl()
        {
            return ServerUrl + "facebook/get_gift_timer.php?";
        }

        public static string GetFriendsInfoUrl()
        {
            return ServerUrl + "facebook/get_friends_info.php?";
        }

        public static string GetNewFriendsUrl()
        {
            return ServerUrl + "facebook/get_new_friends.php?";
        }

        public static string GetFriendsInvitedUrl()
        {
            return ServerUrl + "facebook/set_friends_invited.php?";
        }

        public static string GetServerTimeUrl()
        {
            return ServerUrl + "facebook/get_server_time.php";
        }

        public static string GetSendGiftUrl()
        {
            return ServerUrl + "facebook/send_gift.php?";
        }

        public static string GetSendStatisticUrl()
        {
            return ServerUrl + "facebook/send_stats.php";
        }
        #endregion

        #region Request

        /// <summary>
        /// initiate accept gifts
        /// </summary>
        public static void AcceptGifts(Action<bool> callback)
        {
            // Returns before the request finishes, so the result is only available inside the
            // callback.
            StartCoroutine(AcceptGiftsAsync(callback));
        }

        static IEnumerator AcceptGiftsAsync(Action<bool> callback)
        {
            // The token is read when the coroutine starts, before the request is sent. A token
            // that changes while the request is in flight does not affect this call.
            string url = GetAcceptGiftsUrl() + "token=" + GetFBToken();
            WWW www = new WWW(url);
            yield return www;
            Answer answer;
            if (!TryParseAnswer(www, out answer, false, false))
            {
                callback(false);
                yield break;
            }
            // A reply that parses but carries a server error is still a failure. This check is
            // separate from parsing, and the same pattern appears in every method below.
            if (answer.m_error != Error.None)
            {
                callback(false);
                yield break;
            }
            callback(true);
        }

        /// <summary>
        /// initiate get busy gifts
        /// </summary>
        public static void GetBusyGifts(Action<bool, int> callback)
        {
            StartCoroutine(GetBusyGiftsAsync(callback));
        }

        /// <summary>
        /// Busy gifts, the gift list, friends info, new friends, server time and send gift are
        /// parsed with TryParseAnswerSign. The remaining endpoints use TryParseAnswer with both
        /// flags false.
        /// </summary>
        static IEnumerator GetBusyGiftsAsync(Action<bool, int> callback)
        {
            string url = GetBusyGiftsUrl() + "token=" + GetFBToken();
            WWW www = new WWW(url);
            yield return www;

            // -1 is reported for failures that happen before GetInt runs. Because busyGifts is
            // passed as an out argument, a failed GetInt leaves whatever value GetInt assigned.
            int busyGifts = -1;

            Answer answer;
            if (!TryParseAnswerSign(www, out answer))
            {
                callback(false, busyGifts);
                yield break;
            }
            if (answer.m_error != Error.None)
            {
                callback(false, busyGifts);
                yield break;
            }
            
            // Only this method rejects an explicitly null "data" entry before calling GetInt. The
            // timer methods rely on GetInt alone.
            if (answer.m_data["data"] == null)
            {
                callback(false, busyGifts);
                yield break;
            }

            if (!answer.m_data.GetInt("data", out busyGifts))
            {
                callback(false, busyGifts);
                yield break;
            }
            callback(true, busyGifts);
        }

        /// <summary>
        /// initiate get friend timer
        /// </summary>
        public static void GetFriendTimer(string friend, Action<bool, int> callback)
        {
            StartCoroutine(GetFriendTimerAsync(friend, callback));
        }

        static IEnumerator GetFriendTimerAsync(string friend, Action<bool, int> callback)
        {
            // The friend id is appended verbatim after "&to=". For example, friend "42" gives
            // "...get_friend_timer.php?token=<token>&to=42".
            string url = GetFriendTimerUrl() + "token=" + GetFBToken() + "&to=" + friend;
            WWW www = new WWW(url);
            yield return www;

            // Same rule as busyGifts: -1 is guaranteed only for the parse and error failures, not
            // after GetInt has written the out argument.
            int timer = -1;

            Answer answer;
            if (!TryParseAnswer(www, out answer, false, false))
            {
                callback(false, timer);
                yield break;
            }
            if (answer.m_error != Error.None)
            {
                callback(false, timer);
                yield break;
            }
            if (!answer.m_data.GetInt("data", out timer))
            {
                callback(false, timer);
                yield break;
            }
            callback(true, timer);
        }

        /// <summary>
        /// initiate get gifts
        /// </summary>
        public static void GetGifts(Action<bool, IList> callback)
        {
            StartCoroutine(GetGiftsAsync(callback));
        }

        static IEnumerator GetGiftsAsync(Action<bool, IList> callback)
        {
            string url = GetGiftsUrl() + "token=" + GetFBToken();
            WWW www = new WWW(url);
            yield return www;
            Answer answer;
            if (!TryParseAnswerSign(www, out answer))
            {
                // Failures pass a null list, so callbacks must test the bool before touching the
                // list.
                callback(false, null);
                yield break;
            }
            if (answer.m_error != Error.None)
            {
                callback(false, null);
                yield break;
            }
            IList uids;
            if (!answer.m_data.GetList("data", out uids))
            {
                callback(false, null);
                yield break;
            }
            callback(true, uids);
        }

        /// <summary>
        /// initiate get gifts timer
        /// </summary>
        public static void GetGiftTimer(string friend, Action<bool, int> callback)
        {
            StartCoroutine(GetGiftTimerAsync(friend, callback));
        }

        /// <summary>
        /// This mirrors GetFriendTimerAsync line for line, differing only in the endpoint it calls.
        /// </summary>
        static IEnumerator GetGiftTimerAsync(string friend, Action<bool, int> callback)
        {
            string url = GetGiftTimerUrl() + "token=" + GetFBToken() + "&to=" + friend;
            WWW www = new WWW(url);
            yield return www;

            int timer = -1;

            Answer answer;
            if (!TryParseAnswer(www, out answer, false, false))
            {
                callback(false, timer);
                yield break;
            }
            if (answer.m_error != Error.None)
            {
                callback(false, timer);
                yield break;
            }
            if (!answer.m_data.GetInt("data", out timer))
            {
                callback(false, timer);
                yield break;
            }
            callback(true, timer);
        }

        /// <summary>
        /// initiate get friends info
        /// </summary>
        public static void GetFriendsInfo(bool isAppUser, int fill, Action<bool, FriendsInfoParsingItem> callback)
        {
            StartCoroutine(GetFriendsInfoAsync(isAppUser, fill, callback));
        }

        static IEnumerator GetFriendsInfoAsync(bool isAppUser, int fill, Action<bool, FriendsInfoParsingItem> callback)
        {
            // The bool is encoded as 1 or 0. For example, isAppUser true and fill 20 produce
            // "...get_friends_info.php?token=<token>&is_app_user=1&fill=20".
            string url = GetFriendsInfoUrl() + "token=" + GetFBToken() + "&is_app_user=" + (isAppUser ? 1 : 0) + "&fill=" + fill;
            WWW www = new WWW(url);
            yield return www;

            Answer answer;
            if (!TryParseAnswerSign(www, out answer))
            {
                callback(false, null);
                yield break;
            }
            if (answer.m_error != Error.None)
            {
                callback(false, null);
                yield break;
            }
            // The whole m_data dictionary is handed to the parser, not its "data" entry. A null
            // result from the parser is reported as a failure.
            var res = FriendsInfoParsingItem.CreateFromDictionary(answer.m_data);
            if (res != null)
            {
                callback(true, res);
            }
            else
            {
                callback(false, null);
            }
        }

        /// <summary>
        /// initiate get new friends
        /// </summary>
        public static void GetNewFriends(Action<bool, Dictionary<string, string>> callback)
        {
            StartCoroutine(GetNewFriendsAsync(callback));
        }

        static IEnumerator GetNewFriendsAsync(Action<bool, Dictionary<string, string>> callback)
        {
            string url = GetNewFriendsUrl() + "token=" + GetFBToken();
            WWW www = new WWW(url);
            yield return www;

            Answer answer;
            if (!TryParseAnswerSign(www, out answer))
            {
                callback(false, null);
                yield break;
            }
            if (answer.m_error != Error.None)
            {
                callback(false, null);
                yield break;
            }
            // Unlike the other collection endpoints, this one returns a freshly built typed
            // dictionary rather than the parsed object itself.
            var friends = new Dictionary<string, string>();
            IDictionary data;
            if (!answer.m_data.GetDictionary("data", out data))
            {
                callback(false, null);
                yield break;
            }
            foreach (DictionaryEntry entry in data)
            {
                // Entries with a null key or value are skipped instead of failing the whole
                // request.
                if (entry.Key == null || entry.Value == null)
                    continue;
                // Keys and values are converted with ToString, and values are lower-cased. For
                // example, {123: "True"} becomes {"123": "true"}. If two keys produce the same
                // string, the later entry overwrites the earlier one.
                friends[entry.Key.ToString()] = entry.Value.ToString().ToLower();
            }
            callback(true, friends);
        }

        /// <summary>
        /// initiate get server time
        /// </summary>
        public static void GetServerTime(Action<bool, ServerTimeParsingItem> callback)
        {
            StartCoroutine(GetServerTimeAsync(callback));
        }

        static IEnumerator GetServerTimeAsync(Action<bool, ServerTimeParsingItem> callback)
        {
            // This is the only request that sends no token, so it can run before a Facebook token
            // exists.
            string url = GetServerTimeUrl();
            WWW www = new WWW(url);
            yield return www;

            Answer answer;
            if (!TryParseAnswerSign(www, out answer))
            {
                callback(false, null);
                yield break;
            }
            if (answer.m_error != Error.None)
            {
                callback(false, null);
                yield break;
            }
            var res = ServerTimeParsingItem.CreateFromDictionary(answer.m_data);
            if (res != null)
            {
                callback(true, res);
            }
            else
            {
                callback(false, null);
            }
        }

        /// <summary>
        /// initiate send gift
        /// </summary>
        public static void SendGift(string friend, Action<bool, string> callback)
        {
            StartCoroutine(SendGiftAsync(friend, callback));
        }

        static IEnumerator SendGiftAsync(string friend, Action<bool, string> callback)
        {
            // The outer table holds a single field, "send_json". Its value is a JSON string of the
            // inner table with "token" and "to", for example {"token":"<token>","to":"42"}, which
            // is then packed and signed as client-to-server data.
            var data = new Hashtable();
            var send = new Hashtable();
            send.Add("token", GetFBToken());
            send.Add("to", friend);
            string sendJson = send.ToJson();
            data.Add("send_json", sendJson);
            WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            // Passing a WWWForm makes this a POST, whereas the query-string requests above are
            // GETs.
            WWW www = new WWW(GetSendGiftUrl(), form);
            yield return www;

            Answer answer;
            if (!TryParseAnswerSign(www, out answer))
            {
                // The friend id is echoed back on both outcomes, so one callback shared by several
                // concurrent gifts can tell which request finished.
                callback(false, friend);
                yield break;
            }
            if (answer.m_error != Error.None)
            {
                callback(false, friend);
                yield break;
            }
            callback(true, friend);
        }

        /// <summary>
        /// initiate send statistic
        /// </summary>
        public static void SendStatistic(IDictionary stats, Action<bool> callback)
        {
            StartCoroutine(SendStatisticAsync(stats, callback));
        }

        /// <summary>
        /// The stats dictionary is serialized whole into "statistic_json" and posted signed. The
        /// reply is read with the plain parser, and only success or failure is reported.
        /// </summary>
        static IEnumerator SendStatisticAsync(IDictionary stats, Action<bool> callback)
        {
            var data = new Hashtable();
            string statisticJson = stats.ToJson();
            data.Add("statistic_json", statisticJson);
            WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            WWW www = new WWW(GetSendStatisticUrl(), form);
            yield return www;

            Answer answer;
            if (!TryParseAnswer(www, out answer, false, false))
            {
                callback(false);
                yield break;
            }
            if (answer.m_error != Error.None)
            {
                callback(false);
                yield break;
            }
            callback(true);
        }

        /// <summary>
        /// initiate set friends invited
        /// </summary>
        public static void SetFriendsInvited(string friends, Action<string, bool> callback)
        {
            // The callback's parameter order is (string, bool), the reverse of SendGift's (bool,
            // string).
            StartCoroutine(SetFriendsInvitedAsync(friends, callback));
        }

        static IEnumerator SetFriendsInvitedAsync(string friends, Action<string, bool> callback)
        {
            // The body is built exactly as in SendGiftAsync, with the friends string placed under
            // "to" unchanged.
            var data = new Hashtable();
            var send = new Hashtable();
            send.Add("token", GetFBToken());
            send.Add("to", friends);
            string sendJson = send.ToJson();
            data.Add("send_json", sendJson);
            WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            WWW www = new WWW(GetFriendsInvitedUrl(), form);
            yield return www;

            Answer answer;
            if (!TryParseAnswer(www, out answer, false, false))
            {
                // As with SendGift, the original friends string is returned on failure so the
                // caller can retry or match the request.
                callback(friends, false);
                yield break;
            }
            if (answer.m_error != Error.None)
            {
                callback(friends, false);
                yield break;
            }
            callback(friends, true);
        }
        #endregion
    }
}
