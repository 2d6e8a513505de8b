/*
 * Builds a compact leaderboard with a top list and a friends list, adjusts friend ranks to
 * continue from the top list, and adds a placeholder row for the local player when neither list
 * has one. For non-rival boards of the profile's current or a newer season, it also keeps a JSON
 * snapshot in PlayerPrefs. A newer season first clears stored snapshots. The previous snapshot is
 * reparsed and compared, and when friends were added or reordered, that previous snapshot is
 * copied under a second key, which GetLastRankLeaderBoard reads. Reparsing always passes
 * withCheckPrev false, so it never compares or writes again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderBoardLiteParsingItem
{
    /// <summary>
    /// ToHashtable writes the same four keys FromJson reads, so a row built locally can go into the
    /// saved snapshot and parse back the same way.
    /// </summary>
    public class UserData
    {
        public UserData() { }

        public int m_rank;
        public int m_score;
        public string m_name = string.Empty;
        public int m_uid = -1;

        public Hashtable ToHashtable()
        {
            var res = new Hashtable();
            res.Add("rank", m_rank);
            res.Add("score", m_score);
            res.Add("name", m_name);
            res.Add("uid", m_uid);
            return res;
        }

        public void FromJson(IDictionary dict)
        {
            m_rank = dict.GetInt("rank");
            m_score = dict.GetInt("score");
            m_name = dict.GetString("name");
            m_uid = dict.GetInt("uid");
        }
    }

    public int m_season = -1;
    public TimeSpan m_currentSeasonTimeLeft;

    public List<UserData> m_top10 = new List<UserData>();
    public List<UserData> m_friends = new List<UserData>();

    /// <summary>
    /// Key for the latest saved snapshot; sm_offlineDBForRanks holds the snapshot that preceded the
    /// last detected rank change.
    /// </summary>
    private static string sm_offlineDB = "friendsOfflineDBSeason";
    private static string sm_offlineDBForRanks = "rankFriendsOfflineDB";
    public static LeaderBoardLiteParsingItem CreateFromDictionary(IDictionary parameters, bool withCheckPrev = true, bool isRivals = false)
    {
        var obj = new LeaderBoardLiteParsingItem();
        try
        {
            int delta = 0;
            if (!isRivals)
            {
                obj.m_season = parameters.GetInt("season");
                delta = parameters.GetInt("season_delta");
                // season_delta is seconds remaining, floored at 60: a delta of 30 or -5 gives 60
                // seconds, and 3600 gives one hour.
                obj.m_currentSeasonTimeLeft = TimeSpan.FromSeconds(delta > 60 ? delta : 60);	
            }
            // The local uid is checked against every row in both lists; a friend match is found
            // later, so it replaces a top-list match.
            int localPlayerUid = SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId;

            UserData localPlayerData = null;
            var top10 = parameters.GetList("players");

            UserData lastUserData = null;

            foreach (IDictionary item in top10)
            {
                var userData = new UserData();
                userData.FromJson(item);
                obj.m_top10.Add(userData);
                if (localPlayerUid == userData.m_uid)
                {
                    localPlayerData = userData;
                }
                lastUserData = userData;
            }
            // Friends outside the top list get ranks fixed up relative to the previous row: a tie
            // with the previous score shares its rank, a lower score takes rank + 1. With an empty
            // "players" list the first friend keeps its own rank, as lastUserData starts as the
            // last top entry.
            int currRank = obj.m_top10.Count;

            // Collects the raw friend dictionaries, not the rank-adjusted UserData, because this
            // list is what gets saved as the snapshot's "friends".
            List<object> currParsedPlayers = new List<object>();

            var friendsItems = parameters.GetList("friends");
            foreach (IDictionary item in friendsItems)
            {
                var userData = new UserData();
                userData.FromJson(item);

                if (localPlayerUid == userData.m_uid)
                {
                    localPlayerData = userData;
                }

                // A friend already in the top list is replaced by that same top-list object, so
                // both lists share it and the friend row's own rank is not used.
                UserData existNeighbor = obj.m_top10.Find(i => i.m_uid == userData.m_uid);
                if (existNeighbor != null)
                {
                    userData = existNeighbor;
                }
                else if (lastUserData != null && userData.m_rank <= currRank)
                {
                    if (lastUserData.m_score > userData.m_score)
                    {
                        userData.m_rank = currRank + 1;
                    }
                    else
                    {
                        userData.m_rank = currRank;

                    }
                }

                lastUserData = userData;
                // The next friend is compared against this row's final rank and score.
                currRank = userData.m_rank;
                currParsedPlayers.Add(item);
                obj.m_friends.Add(userData);
            }

            // The placeholder uses rank -1 and score 0, with the name and id taken from the
            // profile's online settings.
            if (!isRivals && localPlayerData == null)
            {
                localPlayerData = new UserData();
                localPlayerData.m_rank = -1;
                localPlayerData.m_score = 0;
                localPlayerData.m_name = SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetPlayerNameForLeaderboard();
                localPlayerData.m_uid = SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId;
                
                bool isAdded = false;
                for (int i = 0; i < obj.m_friends.Count; i++)
                {
                    if (!isAdded && localPlayerData.m_score > obj.m_friends[i].m_score)
                    {
                        currParsedPlayers.Insert(i, localPlayerData.ToHashtable());
                        isAdded = true;
                        break;
                    }
                }
                // With no earlier insert, the placeholder is appended to both the snapshot list
                // and m_friends, so the local player shows last.
                if (!isAdded)
                {
                    isAdded = true;
                    currParsedPlayers.Add(localPlayerData.ToHashtable());
                    obj.m_friends.Add(localPlayerData);
                }
            }

            // Boards for a season older than the profile's current season skip snapshot handling
            // entirely.
            if (!isRivals && obj.m_season >= SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().CurrentSeasonNumber)
            {
                // A newer season deletes both keys, so prevLB below reads empty and no comparison
                // is made.
                if (withCheckPrev && obj.m_season > SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().CurrentSeasonNumber)
                {
                    ResetOffline();
                }

                bool isRanksChanged = false;

                string prevLB = PlayerPrefs.GetString(sm_offlineDB, string.Empty);
                LeaderBoardLiteParsingItem prevLBObject = null;
                if (withCheckPrev && !string.IsNullOrEmpty(prevLB))
                {
                    // withCheckPrev false keeps the reparse from comparing or saving again.
                    prevLBObject = CreateFromDictionary(prevLB.DictionaryFromJson(), false, false);
                }
                if (prevLBObject != null)
                {
                    isRanksChanged = CheckRanksChanged(obj, prevLBObject);
                }
                if (isRanksChanged)
                {
                    // The previous snapshot, not the current one, is stored under the rank key, so
                    // it can later be shown as the ranks before the change.
                    PlayerPrefs.SetString(sm_offlineDBForRanks, prevLB);
                }

                if (withCheckPrev)
                {
                    // The saved snapshot keeps the original season_delta seconds and the raw top
                    // list, so reparsing it rebuilds the same season fields and top rows.
                    Hashtable saveHash = new Hashtable();
                    saveHash.Add("season", obj.m_season);
                    saveHash.Add("season_delta", delta);
                    saveHash.Add("players", top10);
                    saveHash.Add("friends", currParsedPlayers);
                    PlayerPrefs.SetString(sm_offlineDB, saveHash.ToJson());
                }
            }
        }
        catch (Exception ex2)
        {
            // Any exception, including one while reading or writing the snapshot, makes the whole
            // result null.
            Assert.Throw("LeaderBoardParsingItem.CreateFromDictionary. Exception: " + ex2.Message);
            return null;
        }
        return obj;
    }

    /// <summary>
    /// Reads the "neighbors" list as it stands, with no rank adjustment and no local-player
    /// handling.
    /// </summary>
    public static List<UserData> ReadNeighbors(IDictionary parameters)
    {
        var res = new List<UserData>();
        var items = parameters.GetList("neighbors");
        foreach (IDictionary item in items)
        {
            var userData = new UserData();
            userData.FromJson(item);
            res.Add(userData);
        }
        return res;
    }

    /// <summary>
    /// Example traces: prev [A,B] and cur [A,B,C] gives true, because C is new. Prev [A,B] and cur
    /// [B,A] gives true, because the index of A changed. Prev [A,B,C] and cur [A,B] gives true,
    /// because C's index is -1. Prev [A,B] and cur [A,B] gives false.
    /// </summary>
    static bool CheckRanksChanged(LeaderBoardLiteParsingItem cur, LeaderBoardLiteParsingItem prev)
    {
        List<UserData> newFriends = cur.m_friends.FindAll(i => (prev.m_friends.Find(fr => fr.m_uid == i.m_uid) == null));
        if (newFriends.Count > 0)
        {
            return true;
        }

        for (int i = 0; i < prev.m_friends.Count; i++)
        {
            int curIndex = cur.m_friends.FindIndex(0, cur.m_friends.Count, item => item.m_uid == prev.m_friends[i].m_uid);
            if (curIndex != i)
            {
                return true;
            }
        }

        return false;
    }

    public static LeaderBoardLiteParsingItem GetDefaultLeaderBoard()
    {
        string data = PlayerPrefs.GetString(sm_offlineDB, string.Empty);
        if (string.IsNullOrEmpty(data))
        {
            LeaderBoardLiteParsingItem lb = new LeaderBoardLiteParsingItem();
            TimeShiftOfflineDB tsdb = SingletonGameObject<TimeShiftManager>.Instance.OfflineDB;
            // Without a snapshot, a top list is built from the offline time-shift database's
            // Glory/Forest entries.
            var items = tsdb.GetList(TimeShiftManager.GameMode.Glory, GameManager.LevelType.Forest, 0);
            foreach (var item in items)
            {
                UserData userData = new UserData();
                userData.m_rank = -1;
                userData.m_score = item.m_totalScore;
                userData.m_name = item.m_nickName;
                userData.m_uid = item.m_id;

                lb.m_top10.Add(userData);
            }
            // Sorts by score, highest first; List.Sort is not stable, so tied scores may come out
            // in any order.
            lb.m_top10.Sort(ScoreComparer);
            if (lb.m_top10.Count > 10)
            {
                lb.m_top10.RemoveRange(10, lb.m_top10.Count - 10);
            }
            for (int i = 0; i < lb.m_top10.Count; i++)
            {
                // Ranks follow position, 1 to n, so tied scores still get distinct ranks here.
                lb.m_top10[i].m_rank = i + 1;
            }
            return lb;
            
        }
        // A stored snapshot is reparsed without the check, so reading it never writes PlayerPrefs.
        return CreateFromDictionary(data.DictionaryFromJson(), false, false);
    }

    /// <summary>
    /// Walks the list in order, carrying the previous row's rank and score. Example: start at
    /// minRank 10, maxScores 500. (rank 5, 500) becomes 10. (rank 7, 300) becomes 11. (rank 20,
    /// 300) becomes 11 because its score ties. (rank 25, 200) keeps 25.
    /// </summary>
    public static void NormalizeRanks(List<UserData> players, int minRank, int maxScores)
    {
        foreach (UserData userData in players)
        {
            if (userData.m_rank <= minRank)
            {
                if (maxScores > userData.m_score)
                {
                    userData.m_rank = minRank + 1;
                }
                else
                {
                    userData.m_rank = minRank;
                }
            }
            else if (userData.m_score == maxScores)
            {
                userData.m_rank = minRank;
            }
            minRank = userData.m_rank;
            maxScores = userData.m_score;
        }
    }

    public static LeaderBoardLiteParsingItem GetLastRankLeaderBoard()
    {
        // Returns null until a rank change has been recorded.
        string data = PlayerPrefs.GetString(sm_offlineDBForRanks, string.Empty);
        if (string.IsNullOrEmpty(data))
        {
            return null;
        }
        return CreateFromDictionary(data.DictionaryFromJson(), false, false);
    }

    static void ResetOffline()
    {
        PlayerPrefs.DeleteKey(sm_offlineDB);
        PlayerPrefs.DeleteKey(sm_offlineDBForRanks);
    }

    /// <summary>
    /// Returns a negative value when item1 scores higher, which gives a descending sort.
    /// </summary>
    static int ScoreComparer(UserData item1, UserData item2)
    {
        if (item1.m_score < item2.m_score)
            return 1;
        else if (item1.m_score > item2.m_score)
            return -1;
        return 0;
    }
}
