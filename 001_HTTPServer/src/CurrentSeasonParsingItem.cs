/*
 * Turns a season-status dictionary from the server into one object: the season number and time
 * left, the best-shot and marathon leaders for world and region in the previous and current
 * season, and the player's arena scores and past placings. CreateFromDictionary reads the full
 * answer, while CreateFromFreeDictionary reads only the season timing and one list of world
 * placings. Both build a new instance and return null if any read throws. Anything they do not
 * read keeps the default set by the field initialisers.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class CurrentSeasonParsingItem
{
    /// <summary>
    /// Leaders of one season scope. Clear sets the winner names to empty strings, whereas a fresh
    /// instance leaves them null.
    /// </summary>
    public class SeasonProgress
    {
        public string m_bestShotWinner;
        public int m_bestShotResult = 0;
        public string m_marathonWinner;
        public int m_marathonResult = 0;

        public void Clear()
        {
            m_bestShotWinner = string.Empty;
            m_bestShotResult = 0;
            m_marathonWinner = string.Empty;
            m_marathonResult = 0;
        }
    };
    public int m_currentSeasonNumber = 0;
    /// <summary>
    /// Time until the season view should refresh; both factories set it to at least 60 seconds.
    /// </summary>
    public TimeSpan m_currentSeasonTimeLeft;
    /// <summary>
    /// Four separate leader sets: world and region, each for the previous and the current season.
    /// </summary>
    public SeasonProgress m_worldPrevSeason = new SeasonProgress();
    public SeasonProgress m_worldCurSeason = new SeasonProgress();
    public SeasonProgress m_regionPrevSeason = new SeasonProgress();
    public SeasonProgress m_regionCurSeason = new SeasonProgress();

    /// <summary>
    /// Per-player results for four arenas. m_bestShotResult is derived from the four best scores
    /// rather than read.
    /// </summary>
    public class PlayerProgress
    {
        public int m_bestShotResult = 0;
        public int m_marathonResult = 0;
        public int m_arena01BestScore = 0;
        public int m_arena01CurScore = 0;
        public int m_arena01CheckPoint = 0;
        public int m_arena02BestScore = 0;
        public int m_arena02CurScore = 0;
        public int m_arena02CheckPoint = 0;
        public int m_arena03BestScore = 0;
        public int m_arena03CurScore = 0;
        public int m_arena03CheckPoint = 0;
        public int m_arena04BestScore = 0;
        public int m_arena04CurScore = 0;
        public int m_arena04CheckPoint = 0;
    }
    public PlayerProgress m_player = new PlayerProgress();

    /// <summary>
    /// One past placing: the season, the rank reached, and whether it was a marathon or a best-shot
    /// result.
    /// </summary>
    public class PlayerWinProgress
    {
        public bool m_isMarathon = false;
        public int m_season = 0;
        public int m_place = 0;
    }
    /// <summary>
    /// Past placings of the player, kept apart for region and world. Each list mixes marathon and
    /// best-shot entries, told apart by m_isMarathon.
    /// </summary>
    public List<PlayerWinProgress> m_regionPrevSeasonsSelfWin = new List<PlayerWinProgress>();
    public List<PlayerWinProgress> m_worldPrevSeasonsSelfWin = new List<PlayerWinProgress>();

    public CurrentSeasonParsingItem () {}

    public static CurrentSeasonParsingItem CreateFromDictionary(IDictionary ht)
    {
        CurrentSeasonParsingItem info = new CurrentSeasonParsingItem();
        try
        {
            // В специально оговорённых случаях ответ сервера не содержит эти данные.
            // В этом случае, поля остаются по-умолчанию.

            if (ht ["wps_bss"] != null)
            {
                // A non-null wps_bss is taken to mean the whole block is present, so the other
                // three wps keys are read without their own check.
                info.m_worldPrevSeason.m_bestShotResult = ht.GetInt ("wps_bss");
                info.m_worldPrevSeason.m_bestShotWinner = ht.GetString ("wps_bsw");
                info.m_worldPrevSeason.m_marathonResult = ht.GetInt ("wps_ms");
                info.m_worldPrevSeason.m_marathonWinner = ht.GetString ("wps_mw");
            }
            else
            {
                info.m_worldPrevSeason.Clear();
            }

            if (ht ["rps_bss"] != null)
            {
                info.m_regionPrevSeason.m_bestShotResult = ht.GetInt ("rps_bss");
                // Region and current-season winner names are lowercased, while the world
                // previous-season names above are kept as sent. If GetString yields null here,
                // ToLower throws and the whole parse returns null.
                info.m_regionPrevSeason.m_bestShotWinner = ht.GetString ("rps_bsw").ToLower ();
                info.m_regionPrevSeason.m_marathonResult = ht.GetInt ("rps_ms");
                info.m_regionPrevSeason.m_marathonWinner = ht.GetString ("rps_mw").ToLower ();
            }
            else
            {
                info.m_regionPrevSeason.Clear();
            }

            if (ht ["wcs_bss"] != null)
            {
                info.m_worldCurSeason.m_bestShotResult = ht.GetInt ("wcs_bss");
                info.m_worldCurSeason.m_bestShotWinner = ht.GetString ("wcs_bsw").ToLower ();
                info.m_worldCurSeason.m_marathonResult = ht.GetInt ("wcs_ms");
                info.m_worldCurSeason.m_marathonWinner = ht.GetString ("wcs_mw").ToLower ();
            }
            else
            {
                info.m_worldCurSeason.Clear();
            }

            if (ht ["rcs_bss"] != null)
            {
                info.m_regionCurSeason.m_bestShotResult = ht.GetInt ("rcs_bss");
                info.m_regionCurSeason.m_bestShotWinner = ht.GetString ("rcs_bsw").ToLower ();
                info.m_regionCurSeason.m_marathonResult = ht.GetInt ("rcs_ms");
                info.m_regionCurSeason.m_marathonWinner = ht.GetString ("rcs_mw").ToLower ();
            }
            else
            {
                info.m_regionCurSeason.Clear();
            }

            info.m_currentSeasonNumber = ht.GetInt("season_id");

            // season_delta is used as seconds and raised to at least 60: 30 gives 60 seconds,
            // while 3600 stays 3600.
            int days = ht.GetInt("season_delta");
            // Время обновления не влияет на сервер, только на GUI.
            // Указываем 60 секунд, чтобы периодически вызывались обновления.
            info.m_currentSeasonTimeLeft = TimeSpan.FromSeconds(days > 60 ? days : 60);

            // Если пользователь оффлайн, то таких данных не будет
            // и останутся дефолтные нули

            info.m_player.m_arena01BestScore = ht.GetInt("a01_best");
            info.m_player.m_arena02BestScore = ht.GetInt("a02_best");
            info.m_player.m_arena03BestScore = ht.GetInt("a03_best");
            info.m_player.m_arena04BestScore = ht.GetInt("a04_best");

            info.m_player.m_arena01CurScore = ht.GetInt("a01_score");
            info.m_player.m_arena02CurScore = ht.GetInt("a02_score");
            info.m_player.m_arena03CurScore = ht.GetInt("a03_score");
            info.m_player.m_arena04CurScore = ht.GetInt("a04_score");

            info.m_player.m_arena01CheckPoint = ht.GetInt("a01_cp");
            info.m_player.m_arena02CheckPoint = ht.GetInt("a02_cp");
            info.m_player.m_arena03CheckPoint = ht.GetInt("a03_cp");
            info.m_player.m_arena04CheckPoint = ht.GetInt("a04_cp");

            info.m_player.m_marathonResult = ht.GetInt ("marathon");
            // The best-shot total is the sum of the four arena best scores, e.g. 120 + 80 + 0 + 45
            // = 245.
            info.m_player.m_bestShotResult =
                info.m_player.m_arena01BestScore +
                info.m_player.m_arena02BestScore +
                info.m_player.m_arena03BestScore +
                info.m_player.m_arena04BestScore;

            info.m_regionPrevSeasonsSelfWin.Clear();
            info.m_worldPrevSeasonsSelfWin.Clear();
            // wmch and wbch fill the world list, and rmch and rbch fill the region list. Within
            // each list the marathon placings come first, then the best-shot ones, each in the
            // order the server sent them.
            IList list = ht.GetList("wmch");
            // The foreach casts each list element to IDictionary, so any other element type throws
            // InvalidCastException and the method returns null.
            foreach (IDictionary item in list)
            {
                var progress = new PlayerWinProgress();
                progress.m_isMarathon = true;
                progress.m_place = item.GetInt("rank");
                progress.m_season = item.GetInt("season");
                info.m_worldPrevSeasonsSelfWin.Add(progress);
            }
            list = ht.GetList("wbch");
            foreach (IDictionary item in list)
            {
                var progress = new PlayerWinProgress();
                progress.m_isMarathon = false;
                progress.m_place = item.GetInt("rank");
                progress.m_season = item.GetInt("season");
                info.m_worldPrevSeasonsSelfWin.Add(progress);
            }
            list = ht.GetList("rmch");
            foreach (IDictionary item in list)
            {
                var progress = new PlayerWinProgress();
                progress.m_isMarathon = true;
                progress.m_place = item.GetInt("rank");
                progress.m_season = item.GetInt("season");
                info.m_regionPrevSeasonsSelfWin.Add(progress);
            }
            list = ht.GetList("rbch");
            foreach (IDictionary item in list)
            {
                var progress = new PlayerWinProgress();
                progress.m_isMarathon = false;
                progress.m_place = item.GetInt("rank");
                progress.m_season = item.GetInt("season");
                info.m_regionPrevSeasonsSelfWin.Add(progress);
            }
        }
        catch
        {
            // Any missing or malformed value anywhere discards the partly filled object and yields
            // null.
            return null;
        }

        return info;
    }
    /// <summary>
    /// Reads only season_delta, season_id and the wch list, treating every wch entry as a marathon
    /// placing in the world list. Leader and player fields keep their defaults, so the winner names
    /// stay null rather than empty.
    /// </summary>
    public static CurrentSeasonParsingItem CreateFromFreeDictionary(IDictionary ht)
    {
        CurrentSeasonParsingItem info = new CurrentSeasonParsingItem();
        try
        {
            int days = ht.GetInt("season_delta");
            // Время обновления не влияет на сервер, только на GUI.
            // Указываем 60 секунд, чтобы периодически вызывались обновления.
            info.m_currentSeasonTimeLeft = TimeSpan.FromSeconds(days > 60 ? days : 60);
            info.m_currentSeasonNumber = ht.GetInt("season_id");
            IList list = ht.GetList("wch");
            foreach (IDictionary item in list)
            {
                var progress = new PlayerWinProgress();
                progress.m_isMarathon = true;
                progress.m_place = item.GetInt("rank");
                progress.m_season = item.GetInt("season");
                info.m_worldPrevSeasonsSelfWin.Add(progress);
            }
        }
        catch
        {
            return null;
        }

        return info;
    }
}
