/*
 * Parses a hall-of-fame response into the player's fame points, the hall's level fields from
 * "aof", and one progress record per trophy, each holding its per-mode score entries. Parsing runs
 * in three guarded stages: fetch the top-level pieces, walk the trophy list, then read the hall
 * fields. An exception in any stage goes through Assert.Throw and the method returns null, so a
 * caller gets either every stage parsed or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class HallOfFameParsingItem
{
    /// <summary>
    /// Level fields are copied from the server, while m_totalScore and the three win fields are
    /// sums built from the m_currentProgress entries while parsing.
    /// </summary>
    public class TrophyProgress
    {
        public Trophy.Trophies m_type;
        public int m_totalScore;
        public int m_currentLevel;
        public int m_maxLevel;
        public int m_nextLevel;
        public int m_neededCurrentLevelProgress;
        public int m_neededNextLevelProgress;
        public int m_winDefensoris;
        public int m_winTriumphales;
        public int m_winPVP;

        public List<ScoresProgress> m_currentProgress = new List<ScoresProgress>();
    }

    public class ScoresProgress
    {
        public int m_mode;
        public int m_mode_type;
        public int m_score;
    }

    public int m_currentHallLevel;
    public int m_maxHallLevel;
    public int m_neededCurrentHallLevelProgress;
    public int m_neededNextHallLevelProgress;
    public int m_currentHallProgress;
    public int m_nextHallLevel;
    public int m_famePoints;

    public List<TrophyProgress> m_tropheis = new List<TrophyProgress>();

    public static HallOfFameParsingItem CreateFromDictionary(IDictionary ht)
    {
        HallOfFameParsingItem obj = new HallOfFameParsingItem();
        IDictionary dictHall;
        IList list;
        try
        {
            // The "aof" dictionary is fetched here but only read after the trophy loop, so a
            // missing "aof" fails before any trophy is parsed.
            dictHall = ht.GetDictionary("aof");
            list = ht.GetList("trophies");
            obj.m_famePoints = ht.GetInt("fame_points");
        }
        catch (Exception ex1)
        {
            Assert.Throw("HallOfFameParsingItem.CreateFromDictionary. Exception: " + ex1.Message);
            return null;
        }
        try
        {
            // The foreach casts each element to IDictionary, so a non-dictionary element throws
            // and the whole result is discarded.
            foreach (IDictionary troph in list)
            {
                TrophyProgress tr = new TrophyProgress();
                tr.m_type = (Trophy.Trophies)troph.GetInt("id");
                tr.m_currentLevel = troph.GetInt("cur_level");
                tr.m_neededCurrentLevelProgress = troph.GetInt("cur_level_score");
                tr.m_neededNextLevelProgress = troph.GetInt("next_level_score");
                tr.m_nextLevel = troph.GetInt("next_level");
                tr.m_maxLevel = troph.GetInt("max_level");

                IList arr = troph.GetList("cur_score");
                foreach (IDictionary str in arr)
                {
                    ScoresProgress scores = new ScoresProgress();
                    scores.m_mode = str.GetInt("mode");
                    scores.m_mode_type = str.GetInt("mode_type");
                    scores.m_score = str.GetInt("score");
                    tr.m_currentProgress.Add(scores);

                    // Every entry counts toward the total, whatever its mode_type. For example,
                    // entries (mode_type 1, score 5) and (mode_type 4, score 3) give total 8 and
                    // m_winPVP 5, and leave the other win fields at 0.
                    tr.m_totalScore += scores.m_score;

                    if (scores.m_mode_type == 1)
                    {
                        tr.m_winPVP += scores.m_score;
                    }
                    else if (scores.m_mode_type == 2)
                    {
                        tr.m_winDefensoris += scores.m_score;
                    }
                    else if (scores.m_mode_type == 3)
                    {
                        tr.m_winTriumphales += scores.m_score;
                    }
                }


                obj.m_tropheis.Add(tr);
            }
        }
        catch (Exception ex2)
        {
            Assert.Throw("HallOfFameParsingItem parsing aof Exception: " + ex2.Message);
            return null;
        }
        try
        {
            obj.m_currentHallLevel = dictHall.GetInt("cur_level");
            obj.m_currentHallProgress = dictHall.GetInt("cur_score");
            obj.m_neededCurrentHallLevelProgress = dictHall.GetInt("cur_level_score");
            obj.m_neededNextHallLevelProgress = dictHall.GetInt("next_level_score");
            obj.m_nextHallLevel = dictHall.GetInt("next_level");
            obj.m_maxHallLevel = dictHall.GetInt("max_level");
        }
        catch (Exception ex3)
        {
            Assert.Throw("HallOfFameParsingItem parsing trophies Exception: " + ex3.Message);
            return null;
        }
        return obj;
    }
}
