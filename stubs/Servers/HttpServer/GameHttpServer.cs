// Stand-in for the game's HTTP server: a plain local server (HttpListener on 127.0.0.1, a free
// port) answering each endpoint the client calls, computed from the request. It holds none of the
// maker's private keys: it cannot read requests encrypted for the maker's key, and answers that
// the client checks against the maker's signature go out with an empty signature, so the client
// ends them in its own signature error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers.Http
{
    /// <summary>
    /// Start binds an HttpListener to a loopback port found by probing, retrying up to ten times,
    /// and a background thread hands each accepted request to the thread pool until Stop clears and
    /// closes the listener. Each request is logged as path?mode; two paths get fixed bodies, and
    /// the rest are dispatched, while the store's lock is held, to the handler registered under
    /// path?mode, else under the path alone, else to an unknown-request error. JSON for paths
    /// registered as signed is wrapped by PackUnsigned, and any exception becomes a 500 carrying
    /// its message. Player-specific handlers find the player in the shared store from the request's
    /// id and token.
    /// </summary>
    public class GameHttpServer : IDisposable
    {
        private delegate JObject Handler(GameHttpRequest request);

        private HttpListener m_listener;
        private Thread m_thread;
        private readonly GameHttpStore m_store = new GameHttpStore();
        private readonly Dictionary<string, Handler> m_handlers = new Dictionary<string, Handler>();
        private readonly HashSet<string> m_signedAnswers = new HashSet<string>();
        private readonly List<string> m_log = new List<string>();

        /// <summary> Base address for HTTPServer.Utils.ServerUrl, ending in '/'. </summary>
        public string Url { get; private set; }

        public int Port { get; private set; }

        public GameHttpStore Store { get { return m_store; } }

        /// <summary> The lowest timeshift protocol version accepted. </summary>
        public int MinProtocolVersion { get; set; }

        /// <summary> "path?mode" of each request served, in order. </summary>
        public List<string> RequestLog
        {
            get { lock (m_log) { return new List<string>(m_log); } }
        }

        public GameHttpServer()
        {
            MinProtocolVersion = 1;
            RegisterHandlers();
        }

        public void Start()
        {
            for (int attempt = 0; attempt < 10 && m_listener == null; attempt++)
            {
                int port = FreePort();
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    listener.Start();
                    m_listener = listener;
                    Port = port;
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                }
            }
            if (m_listener == null)
            {
                throw new InvalidOperationException("GameHttpServer: no free port");
            }
            Url = "http://127.0.0.1:" + Port + "/";
            m_thread = new Thread(Serve);
            m_thread.IsBackground = true;
            m_thread.Name = "GameHttpServer";
            m_thread.Start();
        }

        public void Stop()
        {
            HttpListener listener = m_listener;
            m_listener = null;
            if (listener != null)
            {
                listener.Close();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (true)
            {
                HttpListener listener = m_listener;
                if (listener == null)
                {
                    return;
                }
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                GameHttpRequest request = GameHttpRequest.Read(context.Request);
                lock (m_log)
                {
                    m_log.Add(request.Path + "?" + request.Mode);
                }

                byte[] body;
                if (request.Path == "misc/status.php")
                {
                    // The status page answers the JSON string "ok", not an object.
                    body = Encoding.UTF8.GetBytes("\"ok\"");
                }
                else if (request.Path == "misc/offer.php")
                {
                    // "0" would mean a free game; the offer stays paid.
                    body = Encoding.UTF8.GetBytes("1");
                }
                else
                {
                    JObject answer;
                    lock (m_store.Lock)
                    {
                        answer = Dispatch(request);
                    }
                    byte[] json = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                    body = IsSignedAnswer(request) ? PackUnsigned(json) : json;
                }

                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/octet-stream";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception e)
            {
                try
                {
                    context.Response.StatusCode = 500;
                    byte[] text = Encoding.UTF8.GetBytes(e.Message);
                    context.Response.OutputStream.Write(text, 0, text.Length);
                    context.Response.OutputStream.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The layout of a signed answer: int32 size of the signature block, int32 size of the data
        /// block, then both blocks. The signature block stays empty: the stand-in signs nothing.
        /// </summary>
        private static byte[] PackUnsigned(byte[] json)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(0);
                writer.Write(json.Length);
                writer.Write(json);
                writer.Flush();
                return stream.ToArray();
            }
        }

        private bool IsSignedAnswer(GameHttpRequest request)
        {
            return m_signedAnswers.Contains(request.Path) || m_signedAnswers.Contains(request.Path + "?" + request.Mode);
        }

        private JObject Dispatch(GameHttpRequest request)
        {
            Handler handler;
            if (m_handlers.TryGetValue(request.Path + "?" + request.Mode, out handler) || m_handlers.TryGetValue(request.Path, out handler))
            {
                return handler(request);
            }
            return Error(ErrorCodes.UnknownRequest, "Unknown request " + request.Path);
        }

        private void On(string path, Handler handler, bool signedAnswer)
        {
            m_handlers[path] = handler;
            if (signedAnswer)
            {
                m_signedAnswers.Add(path);
            }
        }

        private void RegisterHandlers()
        {
            // Account (multiplayer/mp_user.php); its secret-bearing requests are encrypted for the maker's key.
            string user = "multiplayer/mp_user.php?";
            foreach (string mode in new[] { "login", "login_email", "register", "rename" })
            {
                On(user + mode, Encrypted, true);
            }
            foreach (string mode in new[] { "bind_and_confirm", "change_password", "restore", "confirm_mail", "resend_confirm_mail" })
            {
                On(user + mode, Encrypted, false);
            }
            On(user + "fbid", SocialIds, false);
            On(user + "fbinfo", SetSocialId, false);
            On(user + "get_skip_advertisement", SkipAdvertisement, false);

            // Leaderboards and timeshift records.
            On("multiplayer/get_leaderboard.php", LeaderBoard, false);
            On("multiplayer/get_progress.php", SeasonProgress, false);
            On("multiplayer/add_timeline.php", AddTimeline, false);
            On("multiplayer/lite_leaders_progress.php?update_with_seasons", LiteUpdate, false);
            On("multiplayer/lite_leaders_progress.php?get_season", LiteSeason, false);
            On("multiplayer/lite_leaders_progress.php?get_with_friends", LiteLeaderBoard, false);
            On("multiplayer/lite_leaders_progress.php?get_neighbor", LiteNeighbors, false);
            On("multiplayer/get_rivals.php", Rivals, false);
            On("timeshift/validate_protocol_version.php", ValidateProtocol, false);
            On("timeshift/get_offline_db.php", OfflineDB, false);
            On("timeshift/find_opponent.php", FindOpponent, false);
            On("timeshift/surv_reset_stage.php", ResetStage, false);

            // Hall of fame.
            On("aof/get_progress.php", HallOfFame, false);
            On("aof/level_up.php", HallLevelUp, false);
            On("aof/reset_progress.php", HallReset, false);
            On("aof/unlock_mode.php", Encrypted, true);

            // Facebook calls carry a Facebook token that only Facebook could check.
            foreach (string path in new[] { "accept_gifts", "get_friend_timer", "get_gift_timer", "send_stats", "set_friends_invited" })
            {
                On("facebook/" + path + ".php", FacebookToken, false);
            }
            foreach (string path in new[] { "get_busy_gifts", "get_gifts", "get_friends_info", "get_new_friends", "get_server_time", "send_gift" })
            {
                On("facebook/" + path + ".php", FacebookToken, true);
            }
            foreach (string path in new[] { "send_tg_info", "get_tg_gifts", "confirm_tg_gifts", "get_tg_invite_timers", "send_tg_invite_timers", "get_tg_friends_info", "send_tg_gift" })
            {
                On("tango/" + path + ".php", Tango, true);
            }

            // Transactions, balance and promotions: requests and answers under the maker's keys.
            foreach (string path in new[] { "check_transactions", "add_transaction", "confirm_transaction", "cancel_transaction" })
            {
                On("transaction/" + path + ".php", Encrypted, true);
            }
            foreach (string path in new[] { "experience", "money", "shop" })
            {
                On("balance/" + path + ".php", BalanceVersion, true);
            }
            On("promotion/promotions.php", Promotions, true);
            On("promotion/award.php", Award, true);
            On("promotion/advertisement.php", Promotions, true);

            // Misc.
            On("misc/debug_menu.php", DebugSign, false);
            On("misc/server_url.php", ServerUrl, true);
            foreach (string path in new[] { "storekit_checker", "samsungapps_checker", "google_checker", "amazon_checker", "chinatelecom_checker",
                                            "tstore_checker", "wp8_checker", "win_metro_checker", "chinatelecom_real_checker", "steam_transaction",
                                            "thumzap_purchase_request_sent" })
            {
                On("misc/" + path + ".php", Purchase, true);
            }
            On("misc/get_obb_info.php", ObbInfo, true);
            On("misc/updater_loader.php", UpdaterLoader, true);
            On("misc/save_file_loader.php", SaveFile, true);
            On("misc/logger_log.php", Logged, true);
            On("misc/save_file_log.php", StorageLog, false);
            On("misc/save_crash_log.php", CrashLog, false);
            On("misc/advirtesment_bunner.php", NoAdvertisement, false);
            On("misc/advertisement_usage.php", AdvertisementUsage, false);
            On("statistics/user_stats.php", Logged, false);
        }

        // ---------------------------------------------------------------- helpers

        private static JObject Ok()
        {
            JObject answer = new JObject();
            answer["error"] = ErrorCodes.None;
            return answer;
        }

        private static JObject Error(int code, string text)
        {
            JObject answer = new JObject();
            answer["error"] = code;
            answer["error_text"] = text;
            answer["stack_trace"] = string.Empty;
            return answer;
        }

        /// <summary> The player named by uid/mpu_id/id and token in the request, or an error answer. </summary>
        private GameHttpStore.Player Player(GameHttpRequest request, out JObject error)
        {
            error = null;
            if (request.DataEncrypted)
            {
                error = Error(ErrorCodes.DecryptingError, "The data is encrypted for a key this server does not hold");
                return null;
            }
            int id;
            if (!request.TryInt("uid", out id) && !request.TryInt("mpu_id", out id) && !request.TryInt("id", out id))
            {
                error = Error(ErrorCodes.MissingField, "uid");
                return null;
            }
            int code;
            GameHttpStore.Player player = m_store.Identify(id, request.Field("token") ?? request.Field("mpu_token"), out code);
            if (player == null)
            {
                error = Error(code, code == ErrorCodes.InvalidToken ? "Invalid token" : "Invalid user id");
            }
            return player;
        }

        private static JObject UserEntry(GameHttpStore.Player player, int rank, int score)
        {
            JObject entry = new JObject();
            entry["rank"] = rank;
            entry["score"] = score;
            entry["name"] = player.m_name;
            entry["uid"] = player.m_id;
            return entry;
        }

        private JArray LiteEntries(IEnumerable<GameHttpStore.Player> players)
        {
            List<GameHttpStore.Player> ranking = m_store.LiteRanking();
            JArray list = new JArray();
            foreach (GameHttpStore.Player player in players)
            {
                list.Add(UserEntry(player, ranking.IndexOf(player) + 1, Math.Max(player.m_liteScore, 0)));
            }
            return list;
        }

        // ---------------------------------------------------------------- handlers

        private JObject Encrypted(GameHttpRequest request)
        {
            if (request.DataEncrypted)
            {
                return Error(ErrorCodes.DecryptingError, "The data is encrypted for a key this server does not hold");
            }
            if (request.Data == null)
            {
                return Error(ErrorCodes.MissingField, "data");
            }
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            return player == null ? error : Ok();
        }

        private JObject SocialIds(GameHttpRequest request)
        {
            int id;
            if (!request.TryInt("mpu_id", out id))
            {
                return Error(ErrorCodes.MissingField, "mpu_id");
            }
            GameHttpStore.Player player = m_store.Find(id);
            if (player == null)
            {
                return Error(ErrorCodes.UserNotFound, "No user " + id);
            }
            JObject answer = Ok();
            answer["mpu_fbid"] = player.m_fbId;
            answer["mpu_steam_id"] = player.m_steamId;
            return answer;
        }

        private JObject SetSocialId(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            player.m_fbId = request.Field("fbid") ?? string.Empty;
            return Ok();
        }

        private JObject SkipAdvertisement(GameHttpRequest request)
        {
            int id;
            if (!request.TryInt("mpu_id", out id))
            {
                return Error(ErrorCodes.MissingField, "mpu_id");
            }
            // Skipping advertisements is something bought; nobody here has bought it.
            JObject answer = Ok();
            answer["skip_ads"] = false;
            return answer;
        }

        private JObject LeaderBoard(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player asking = Player(request, out error);
            if (asking == null)
            {
                return error;
            }
            string modeType = request.Field("mode_type");
            List<GameHttpStore.TimelineRecord> records = m_store.Records(modeType).ToList();

            // Best shot: the sum of the best score of each arena; marathon: the sum of the current scores.
            Dictionary<int, int> bestShot = records.GroupBy(r => r.m_playerId).ToDictionary(g => g.Key, g => g.Sum(r => Math.Max(r.m_bestScore, 0)));
            Dictionary<int, int> marathon = records.GroupBy(r => r.m_playerId).ToDictionary(g => g.Key, g => g.Sum(r => r.m_score));

            JObject columns = new JObject();
            columns["bestshot"] = Columns(bestShot, asking);
            columns["marathon"] = Columns(marathon, asking);

            JObject answer = Ok();
            answer["season_id"] = m_store.SeasonId;
            answer["columns"] = columns;
            return answer;
        }

        /// <summary> World column "00" and the asking player's region column. </summary>
        private JObject Columns(Dictionary<int, int> scores, GameHttpStore.Player asking)
        {
            JObject columns = new JObject();
            columns["00"] = Column(scores, asking, null);
            columns[asking.m_region] = Column(scores, asking, asking.m_region);
            return columns;
        }

        private JObject Column(Dictionary<int, int> scores, GameHttpStore.Player asking, string region)
        {
            List<KeyValuePair<int, int>> ordered = scores
                .Where(s => region == null || m_store.Find(s.Key).m_region == region)
                .OrderByDescending(s => s.Value).ThenBy(s => s.Key).ToList();
            JArray players = new JArray();
            for (int i = 0; i < ordered.Count; i++)
            {
                GameHttpStore.Player player = m_store.Find(ordered[i].Key);
                JObject entry = UserEntry(player, i + 1, ordered[i].Value);
                entry["fb_id"] = player.m_fbId;
                entry["steam_id"] = player.m_steamId;
                entry["is_user"] = player == asking;
                entry["is_friend"] = false;
                players.Add(entry);
            }
            JObject column = new JObject();
            column["leaders_count"] = ordered.Count;
            column["players"] = players;
            return column;
        }

        private JObject SeasonAnswer(GameHttpStore.Player player, string modeType)
        {
            JObject answer = Ok();
            answer["season_id"] = m_store.SeasonId;
            answer["season_delta"] = m_store.SecondsLeftInSeason();
            for (int arena = 0; arena < 4; arena++)
            {
                GameHttpStore.TimelineRecord record = player.m_records.FirstOrDefault(r => r.m_modeType == modeType && r.m_arena == arena);
                string prefix = "a0" + (arena + 1);
                answer[prefix + "_best"] = record == null ? 0 : Math.Max(record.m_bestScore, 0);
                answer[prefix + "_score"] = record == null ? 0 : record.m_score;
                answer[prefix + "_cp"] = record == null ? 0 : record.m_checkPoint;
            }
            answer["marathon"] = player.m_records.Where(r => r.m_modeType == modeType).Sum(r => r.m_score);
            // Champions of past seasons: the stand-in starts at its first season.
            foreach (string key in new[] { "wmch", "wbch", "rmch", "rbch", "wch" })
            {
                answer[key] = new JArray();
            }
            return answer;
        }

        private JObject SeasonProgress(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            return player == null ? error : SeasonAnswer(player, request.Field("mode_type"));
        }

        private JObject AddTimeline(GameHttpRequest request)
        {
            if (request.Mode != "client" && request.Mode != "host")
            {
                return Error(ErrorCodes.InvalidMode, "mode " + request.Mode);
            }
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            int arena;
            int checkPoint;
            JToken score = request.Token("score");
            if (!request.TryInt("arena_type", out arena) || !request.TryInt("check_point", out checkPoint) || score == null || score["score"] == null)
            {
                return Error(ErrorCodes.MissingField, "arena_type, check_point or score");
            }
            if (arena < 0 || arena > 3 || checkPoint < 0 || checkPoint > 3)
            {
                return Error(ErrorCodes.InvalidCheckpoint, "arena " + arena + ", check point " + checkPoint);
            }
            byte[] timeline;
            try
            {
                timeline = Convert.FromBase64String(request.Field("timeline") ?? string.Empty);
            }
            catch (FormatException)
            {
                return Error(ErrorCodes.MissingField, "timeline");
            }
            bool isNewBest = m_store.AddResult(player, request.Field("mp_mode_type"), arena, checkPoint, (int)score["score"], timeline);
            JObject answer = Ok();
            answer["is_new_best_score"] = isNewBest;
            return answer;
        }

        private JObject LiteUpdate(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            int score;
            if (!request.TryInt("score", out score))
            {
                return Error(ErrorCodes.MissingField, "score");
            }
            if (score > player.m_liteScore)
            {
                player.m_liteScore = score;
                try
                {
                    player.m_liteTimeline = Convert.FromBase64String(request.Field("timeline") ?? string.Empty);
                }
                catch (FormatException)
                {
                    return Error(ErrorCodes.MissingField, "timeline");
                }
            }
            return Ok();
        }

        private JObject LiteSeason(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            JObject answer = Ok();
            answer["season_id"] = m_store.SeasonId;
            answer["season_delta"] = m_store.SecondsLeftInSeason();
            answer["wch"] = new JArray();
            return answer;
        }

        private JObject LiteLeaderBoard(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            // Friends are Tango ids the stand-in cannot map, so the list holds the player alone.
            List<GameHttpStore.Player> friends = new List<GameHttpStore.Player>();
            if (player.m_liteScore >= 0)
            {
                friends.Add(player);
            }
            JObject answer = Ok();
            answer["season"] = m_store.SeasonId;
            answer["season_delta"] = m_store.SecondsLeftInSeason();
            answer["players"] = LiteEntries(m_store.LiteRanking().Take(10));
            answer["friends"] = LiteEntries(friends);
            return answer;
        }

        private JObject LiteNeighbors(GameHttpRequest request)
        {
            int uid;
            int score;
            if (!request.TryInt("uid", out uid) || !request.TryInt("score", out score))
            {
                return Error(ErrorCodes.MissingField, "uid or score");
            }
            bool isUnder = string.Equals(request.Field("is_under"), "true", StringComparison.OrdinalIgnoreCase);
            IEnumerable<GameHttpStore.Player> others = m_store.LiteRanking().Where(p => p.m_id != uid);
            IEnumerable<GameHttpStore.Player> neighbors = isUnder
                ? others.Where(p => p.m_liteScore <= score).Take(3)
                : others.Where(p => p.m_liteScore > score).Reverse().Take(3).Reverse();
            JObject answer = Ok();
            answer["neighbors"] = LiteEntries(neighbors);
            return answer;
        }

        private JObject Rivals(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            List<GameHttpStore.Player> rivals = new List<GameHttpStore.Player>();
            foreach (string id in (request.Field("rival_uids") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int rivalId;
                GameHttpStore.Player rival = int.TryParse(id, out rivalId) ? m_store.Find(rivalId) : null;
                if (rival != null)
                {
                    rivals.Add(rival);
                }
            }
            JObject answer = Ok();
            answer["players"] = LiteEntries(rivals);
            answer["friends"] = new JArray();
            return answer;
        }

        private JObject ValidateProtocol(GameHttpRequest request)
        {
            int version;
            if (!request.TryInt("version", out version))
            {
                return Error(ErrorCodes.MissingField, "version");
            }
            return version < MinProtocolVersion ? Error(ErrorCodes.TSOldProtocolVersion, "Protocol " + version + " is older than " + MinProtocolVersion) : Ok();
        }

        /// <summary> Type of the timeline block: survival arena * 4 + check point, glory 16 + arena. </summary>
        private static int TimeLineType(string modeType, int arena, int checkPoint)
        {
            return modeType == "Glory" ? 16 + arena : arena * 4 + checkPoint;
        }

        private JObject OfflineDB(GameHttpRequest request)
        {
            int clientVersion;
            if (!request.TryInt("client_version", out clientVersion))
            {
                return Error(ErrorCodes.MissingField, "client_version");
            }
            if (clientVersion >= m_store.OfflineDBVersion)
            {
                return Error(ErrorCodes.ActualOfflineDB, "The client's offline base is actual");
            }
            var groups = m_store.Players.SelectMany(p => p.m_records)
                .Where(r => r.m_timeline != null && (r.m_modeType == "Survival" || r.m_modeType == "Glory"))
                .GroupBy(r => TimeLineType(r.m_modeType, r.m_arena, r.m_checkPoint));
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                foreach (var group in groups)
                {
                    List<GameHttpStore.TimelineRecord> records = group.Take(255).ToList();
                    writer.Write((byte)group.Key);
                    writer.Write((byte)records.Count);
                    foreach (GameHttpStore.TimelineRecord record in records)
                    {
                        byte[] nick = Encoding.UTF8.GetBytes(m_store.Find(record.m_playerId).m_name);
                        writer.Write((short)nick.Length);
                        writer.Write((short)record.m_timeline.Length);
                        writer.Write(record.m_playerId);
                        writer.Write(record.m_bestScore);
                        writer.Write(nick);
                        writer.Write(record.m_timeline);
                    }
                }
                writer.Flush();
                JObject answer = Ok();
                answer["version"] = m_store.OfflineDBVersion;
                answer["db"] = Convert.ToBase64String(stream.ToArray());
                return answer;
            }
        }

        private static JObject Opponent(GameHttpStore.Player player, int score, byte[] timeline)
        {
            JObject answer = Ok();
            answer["id"] = player.m_id;
            answer["nickname"] = player.m_name;
            answer["total_score"] = score;
            answer["timeline"] = Convert.ToBase64String(timeline ?? new byte[0]);
            answer["is_friend"] = 0;
            return answer;
        }

        private JObject FindOpponent(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            if (request.Mode == "lite_with_friends")
            {
                int rivalId;
                GameHttpStore.Player rival = request.TryInt("rival_id", out rivalId) ? m_store.Find(rivalId) : null;
                if (rival == null || rival.m_liteScore < 0)
                {
                    return Error(ErrorCodes.RowNotExist, "No rival " + request.Field("rival_id"));
                }
                return Opponent(rival, rival.m_liteScore, rival.m_liteTimeline);
            }
            if (request.Mode != "Survival" && request.Mode != "Glory")
            {
                return Error(ErrorCodes.UnknownMode, "mode " + request.Mode);
            }
            int arena;
            int checkPoint;
            if (!request.TryInt("arena_type", out arena) || !request.TryInt("check_point", out checkPoint))
            {
                return Error(ErrorCodes.MissingField, "arena_type or check_point");
            }
            // The opponent whose best score is nearest to the player's own.
            GameHttpStore.TimelineRecord own = player.m_records.FirstOrDefault(r => r.m_modeType == request.Mode && r.m_arena == arena);
            int ownScore = own == null ? 0 : own.m_bestScore;
            GameHttpStore.TimelineRecord found = m_store.Records(request.Mode)
                .Where(r => r.m_playerId != player.m_id && r.m_arena == arena && r.m_timeline != null && (request.Mode == "Glory" || r.m_checkPoint == checkPoint))
                .OrderBy(r => Math.Abs(r.m_bestScore - ownScore)).FirstOrDefault();
            if (found == null)
            {
                return Error(ErrorCodes.NoPlayersNewSeason, "No opponents in this season");
            }
            return Opponent(m_store.Find(found.m_playerId), found.m_bestScore, found.m_timeline);
        }

        private JObject ResetStage(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            int arena;
            if (!request.TryInt("arena_type", out arena))
            {
                return Error(ErrorCodes.MissingField, "arena_type");
            }
            GameHttpStore.TimelineRecord record = player.m_records.FirstOrDefault(r => r.m_modeType == "Survival" && r.m_arena == arena);
            if (record != null)
            {
                record.m_checkPoint = 0;
                record.m_score = 0;
            }
            return SeasonAnswer(player, "Survival");
        }

        private const int HALL_LEVEL_STEP = 1000;
        private const int HALL_MAX_LEVEL = 10;

        private JObject HallAnswer(GameHttpStore.Player player)
        {
            JObject hall = new JObject();
            hall["cur_level"] = player.m_hallLevel;
            hall["cur_score"] = player.m_hallScore;
            hall["cur_level_score"] = player.m_hallLevel * HALL_LEVEL_STEP;
            hall["next_level_score"] = (player.m_hallLevel + 1) * HALL_LEVEL_STEP;
            hall["next_level"] = Math.Min(player.m_hallLevel + 1, HALL_MAX_LEVEL);
            hall["max_level"] = HALL_MAX_LEVEL;
            JObject answer = Ok();
            answer["aof"] = hall;
            answer["trophies"] = new JArray();
            answer["fame_points"] = player.m_famePoints;
            return answer;
        }

        private JObject HallOfFame(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            // The hall's score is the sum of the player's best results.
            player.m_hallScore = player.m_records.Sum(r => Math.Max(r.m_bestScore, 0));
            return HallAnswer(player);
        }

        private JObject HallLevelUp(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            player.m_hallScore = player.m_records.Sum(r => Math.Max(r.m_bestScore, 0));
            if (player.m_hallLevel >= HALL_MAX_LEVEL || player.m_hallScore < (player.m_hallLevel + 1) * HALL_LEVEL_STEP)
            {
                return Error(ErrorCodes.InvalidMode, "Not enough score for the next level");
            }
            player.m_hallLevel++;
            player.m_famePoints++;
            return HallAnswer(player);
        }

        private JObject HallReset(GameHttpRequest request)
        {
            JObject error;
            GameHttpStore.Player player = Player(request, out error);
            if (player == null)
            {
                return error;
            }
            if (player.m_famePoints <= 0)
            {
                return Error(ErrorCodes.InvalidMode, "No fame points");
            }
            player.m_famePoints--;
            player.m_hallLevel = 0;
            return HallAnswer(player);
        }

        private JObject FacebookToken(GameHttpRequest request)
        {
            return Error(ErrorCodes.FacebookTokenDebugError, "Facebook tokens cannot be checked here");
        }

        private JObject Tango(GameHttpRequest request)
        {
            return Error(ErrorCodes.NoTangoID, "No Tango account");
        }

        private JObject BalanceVersion(GameHttpRequest request)
        {
            if (request.Mode == "get_next_version")
            {
                JObject answer = Ok();
                answer["next_version"] = 1;
                return answer;
            }
            return Error(ErrorCodes.InvalidSignature, "Balance data must carry the maker's signature");
        }

        private JObject Promotions(GameHttpRequest request)
        {
            return Error(ErrorCodes.NoActualPromotions, "No promotions");
        }

        private JObject Award(GameHttpRequest request)
        {
            if (request.Mode == "get_new_request")
            {
                JObject answer = Ok();
                answer["new_request"] = Guid.NewGuid().ToString("N");
                return answer;
            }
            return Error(ErrorCodes.InvalidSignature, "Awards must carry the maker's signature");
        }

        private JObject DebugSign(GameHttpRequest request)
        {
            return Error(ErrorCodes.PrivateKeyNotLoaded, "Debug signatures need the maker's key");
        }

        private JObject ServerUrl(GameHttpRequest request)
        {
            return Error(ErrorCodes.NoNewURL, "No new URL");
        }

        private JObject Purchase(GameHttpRequest request)
        {
            // No store stands behind the stand-in: nothing is paid.
            return Error(ErrorCodes.RowNotExist, "No paid purchase");
        }

        private JObject ObbInfo(GameHttpRequest request)
        {
            return Error(ErrorCodes.OBBLicenseInvalid, "No licence");
        }

        private JObject UpdaterLoader(GameHttpRequest request)
        {
            return Error(ErrorCodes.NoBalance, "No balance updates");
        }

        private JObject SaveFile(GameHttpRequest request)
        {
            return request.DataEncrypted ? Error(ErrorCodes.DecryptingError, "Encrypted") : Error(ErrorCodes.NoSaveData, "No save data");
        }

        private JObject Logged(GameHttpRequest request)
        {
            return Ok();
        }

        private JObject StorageLog(GameHttpRequest request)
        {
            string uid = request.Field("uid");
            if (string.IsNullOrEmpty(uid))
            {
                return Error(ErrorCodes.MissingField, "uid");
            }
            // The client names itself by its device id, registered or not.
            List<string> logs;
            if (!m_store.StorageLogs.TryGetValue(uid, out logs))
            {
                logs = new List<string>();
                m_store.StorageLogs[uid] = logs;
            }
            logs.Add(request.Field("message_array") ?? string.Empty);
            return Ok();
        }

        private JObject CrashLog(GameHttpRequest request)
        {
            if (request.DataEncrypted)
            {
                return Error(ErrorCodes.DecryptingError, "The data is encrypted for a key this server does not hold");
            }
            string message = request.Field("message");
            if (string.IsNullOrEmpty(message))
            {
                return Error(ErrorCodes.MissingField, "message");
            }
            // A crash may come before the player is known (uid -1), so reports are kept apart.
            m_store.CrashLogs.Add(message);
            return Ok();
        }

        private JObject NoAdvertisement(GameHttpRequest request)
        {
            return Error(ErrorCodes.RowNotExist, "No advertisement");
        }

        private JObject AdvertisementUsage(GameHttpRequest request)
        {
            JObject answer = Ok();
            answer["use_plugin"] = false;
            return answer;
        }
    }
}
