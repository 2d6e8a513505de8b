// Stand-in for the game's HTTP server (plain, local): what the server keeps, in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Servers.Http
{
    public class GameHttpStore
    {
        public class TimelineRecord
        {
            public int m_playerId;
            public string m_modeType;
            public int m_arena;
            public int m_checkPoint;
            public int m_score;
            public int m_bestScore;
            public byte[] m_timeline;
        }

        public class Player
        {
            public int m_id;
            public string m_token;
            public string m_name;
            public string m_region = "01";
            public string m_fbId = string.Empty;
            public string m_steamId = string.Empty;
            public int m_liteScore = -1;
            public byte[] m_liteTimeline = new byte[0];
            public int m_hallLevel;
            public int m_hallScore;
            public int m_famePoints;
            public readonly List<TimelineRecord> m_records = new List<TimelineRecord>();
        }

        private readonly object m_lock = new object();
        private readonly Dictionary<int, Player> m_players = new Dictionary<int, Player>();
        private int m_offlineDBVersion = 1;
        private readonly DateTime m_seasonStart = DateTime.UtcNow;
        private readonly List<string> m_crashLogs = new List<string>();
        private readonly Dictionary<string, List<string>> m_storageLogs = new Dictionary<string, List<string>>();

        public int SeasonId { get; set; }

        public TimeSpan SeasonLength { get; set; }

        public object Lock { get { return m_lock; } }

        public List<string> CrashLogs { get { return m_crashLogs; } }

        public Dictionary<string, List<string>> StorageLogs { get { return m_storageLogs; } }

        public int OfflineDBVersion { get { return m_offlineDBVersion; } }

        public GameHttpStore()
        {
            SeasonId = 1;
            SeasonLength = TimeSpan.FromDays(7);
        }

        public int SecondsLeftInSeason()
        {
            double left = (m_seasonStart + SeasonLength - DateTime.UtcNow).TotalSeconds;
            return left > 0 ? (int)left : 0;
        }

        public Player Find(int id)
        {
            Player player;
            return m_players.TryGetValue(id, out player) ? player : null;
        }

        public IEnumerable<Player> Players { get { return m_players.Values; } }

        /// <summary>
        /// Login goes through encrypted requests the stand-in cannot read, so a player is known from
        /// the first request that names it: its id and token are kept, and later requests must bring
        /// the same token.
        /// </summary>
        public Player Identify(int id, string token, out int error)
        {
            error = 0;
            if (id <= 0)
            {
                error = ErrorCodes.InvalidUserID;
                return null;
            }
            Player player = Find(id);
            if (player == null)
            {
                player = new Player();
                player.m_id = id;
                player.m_token = token ?? string.Empty;
                player.m_name = "Player" + id;
                m_players.Add(id, player);
                return player;
            }
            if (token != null && player.m_token != token)
            {
                error = ErrorCodes.InvalidToken;
                return null;
            }
            return player;
        }

        /// <summary> Keeps the result; true when it beats the player's best for that mode and arena. </summary>
        public bool AddResult(Player player, string modeType, int arena, int checkPoint, int score, byte[] timeline)
        {
            TimelineRecord record = player.m_records.FirstOrDefault(r => r.m_modeType == modeType && r.m_arena == arena);
            bool isNewBest = false;
            if (record == null)
            {
                record = new TimelineRecord();
                record.m_playerId = player.m_id;
                record.m_modeType = modeType;
                record.m_arena = arena;
                record.m_bestScore = -1;
                player.m_records.Add(record);
            }
            record.m_checkPoint = checkPoint;
            record.m_score = score;
            if (score > record.m_bestScore)
            {
                record.m_bestScore = score;
                record.m_timeline = timeline;
                isNewBest = true;
            }
            m_offlineDBVersion++;
            return isNewBest;
        }

        public IEnumerable<TimelineRecord> Records(string modeType)
        {
            return m_players.Values.SelectMany(p => p.m_records).Where(r => r.m_modeType == modeType);
        }

        public List<Player> LiteRanking()
        {
            return m_players.Values.Where(p => p.m_liteScore >= 0)
                .OrderByDescending(p => p.m_liteScore).ThenBy(p => p.m_id).ToList();
        }
    }
}
