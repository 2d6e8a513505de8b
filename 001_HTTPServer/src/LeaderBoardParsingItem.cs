/*
 * Parses a seasonal leaderboard into four player lists: bestshot and marathon, each for world and
 * region. "columns" maps a mode key to a dictionary of region keys, where "00" selects the world
 * list and any other key the region list. Each leaf holds a leaders_count and a "players" array.
 * Rows are added through an index into a local list of the four lists, so the order of the Add
 * calls must match the index values set in the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderBoardParsingItem
{
    public class SeasonData
    {
        public int m_rank;
        public int m_score;
        public bool m_isUser;
        public bool m_isFriend;
        public string m_name = string.Empty;
        public int m_uid = -1;
        public string m_fbID = string.Empty;
        public string m_steamId = string.Empty;
    }

    public int m_season;
    public int m_worldBestshotLeadersCount;
    public int m_worldMarathonLeadersCount;
    public int m_regionMarathonLeadersCount;
    public int m_regionBestshotLeadersCount;

    public List<SeasonData> m_worldBestshot = new List<SeasonData>();
    public List<SeasonData> m_worldMarathon = new List<SeasonData>();
    public List<SeasonData> m_regionMarathon = new List<SeasonData>();
    public List<SeasonData> m_regionBestshot = new List<SeasonData>();

    public static LeaderBoardParsingItem CreateFromDictionary(IDictionary parameters)
    {
        var obj = new LeaderBoardParsingItem();

        // Index order: 0 world bestshot, 1 region bestshot, 2 world marathon, 3 region marathon.
        var lists = new List<List<SeasonData>>();
        lists.Add(obj.m_worldBestshot);
        lists.Add(obj.m_regionBestshot);
        lists.Add(obj.m_worldMarathon);
        lists.Add(obj.m_regionMarathon);

        IDictionary columnsData;
        try
        {
            obj.m_season = parameters.GetInt("season_id");
            columnsData = parameters.GetDictionary("columns");
        }
        catch (Exception ex1)
        {
            Assert.Throw("LeaderBoardParsingItem.CreateFromDictionary. Exception: " + ex1.Message);
            return null;
        }
        // index is not reset per column. A mode key other than "bestshot" or "marathon" keeps the
        // previous value, which is 0 (world bestshot) if no earlier column set it.
        int index = 0;
        foreach (DictionaryEntry entry in columnsData)
        {
            var im = entry.Value as IDictionary;
            foreach (DictionaryEntry entry1 in im)
            {
                var dict = entry1.Value as IDictionary;
                try
                {
                    if (entry.Key.ToString() == "bestshot")
                    {
                        // Every region key other than "00" feeds the same region list, and each
                        // one overwrites the region leaders count, so the last one read sets it.
                        if (entry1.Key.ToString() == "00")
                        {
                            index = 0;
                            obj.m_worldBestshotLeadersCount = dict.GetInt("leaders_count");
                        }
                        else
                        {
                            index = 1;
                            obj.m_regionBestshotLeadersCount = dict.GetInt("leaders_count");
                        }
                    }
                    else if (entry.Key.ToString() == "marathon")
                    {
                        if (entry1.Key.ToString() == "00")
                        {
                            index = 2;
                            obj.m_worldMarathonLeadersCount = dict.GetInt("leaders_count");
                        }
                        else
                        {
                            index = 3;
                            obj.m_regionMarathonLeadersCount = dict.GetInt("leaders_count");
                        }
                    }


                    var list = dict.GetList("players");
                    foreach (IDictionary item in list)
                    {
                        var sdata = new SeasonData();

                        // Each player row needs all eight fields; a failed read throws and is
                        // caught below.
                        sdata.m_rank = item.GetInt("rank");
                        sdata.m_score = item.GetInt("score");
                        sdata.m_name = item.GetString("name");
                        sdata.m_uid = item.GetInt("uid");
                        sdata.m_fbID = item.GetString("fb_id");
                        sdata.m_steamId = item.GetString("steam_id");
                        sdata.m_isUser = item.GetBool("is_user");
                        sdata.m_isFriend = item.GetBool("is_friend");

                        lists[index].Add(sdata);
                    }
                }
                catch (Exception ex2)
                {
                    // A failure in any leaf discards all lists parsed so far.
                    Assert.Throw("LeaderBoardParsingItem.CreateFromDictionary. Exception: " + ex2.Message);
                    return null;
                }
            }
        }
        return obj;
    }
}
