/*
 * Keeps, for each survival checkpoint and each glory level, a list of recorded opponents (id,
 * nickname, total score, raw timeline bytes), and picks one for a run. Init first parses the
 * binary table shipped in Resources, then, if a save file exists, decrypts it and parses it with
 * the same Load, so saved opponents are appended after the shipped ones in each list. Queries go
 * through GetTimeLineType, which turns a game mode, level and checkpoint into a key of m_db.
 * FindOpponent then scans that list in stored order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

/*
 * A time shift database contains opponents ID, name total score and respective timeline.
 * */
public class TimeShiftOfflineDB
{
    /// <summary>
    /// Survival keys are level group then checkpoint (0–3), Glory keys only level group. Number
    /// equals the count of real keys (20) and is not a timeline itself.
    /// </summary>
    public enum TimeLineType
    {
        Survival_01_01 = 0,
        Survival_01_02,
        Survival_01_03,
        Survival_01_04,

        Survival_02_01,
        Survival_02_02,
        Survival_02_03,
        Survival_02_04,

        Survival_03_01,
        Survival_03_02,
        Survival_03_03,
        Survival_03_04,

        Survival_04_01,
        Survival_04_02,
        Survival_04_03,
        Survival_04_04,

        Glory_01,
        Glory_02,
        Glory_03,
        Glory_04,

        Number,
    }

    public class OpponentInfo
    {
        public int m_id;
        public int m_totalScore;
        public string m_nickName = String.Empty;
        public byte[] m_timeLine;
        public bool m_isFriend;

        public OpponentInfo()
        {
        }

        /// <summary>
        /// Any failure while reading a field discards the whole entry and returns null. A positive
        /// is_friend means friend.
        /// </summary>
        public static OpponentInfo CreateFromDictionary(IDictionary ht)
        {
            OpponentInfo info = new OpponentInfo();
            try
            {
                info.m_id = ht.GetInt("id");
                info.m_nickName = ht.GetString("nickname");
                info.m_totalScore = ht.GetInt("total_score");
                info.m_timeLine = ht.GetBytes("timeline");

                info.m_isFriend = ht.GetInt("is_friend") > 0;
            }
            catch
            {
                info = null;
            }

            return info;
        }
    }

       


    /// <summary>
    /// One list per timeline key. Load appends to these lists and never clears them, so calling it
    /// twice duplicates entries.
    /// </summary>
    public Dictionary<TimeLineType, List<OpponentInfo>> m_db;

	public TimeShiftOfflineDB()
	{
        m_db = new Dictionary<TimeLineType, List<OpponentInfo>>();

        // Initializing all tiemlines
        for (TimeLineType tl = 0; tl < TimeLineType.Number; tl++)
        {
            // Keys run from 0 up to but not including Number, so no list exists for Number itself.
            m_db.Add(tl, new List<OpponentInfo>(10));
        }
	}

    public void Init()
    {
        // Loading resources data
        TextAsset file = ResourcesProvider.LoadSync(GetResourcesPath()) as TextAsset;
        // Shipped data is loaded before the save file so that saved opponents come later in each
        // list.
        Load(file.bytes);

        if (!File.Exists(GetSavePath()))
            return;

        // Loading save data
        try
        {
            byte[] bytes = null;
            var stream = File.OpenRead(GetSavePath());
            bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            stream.Close();

            // The save file is stored encrypted and must be decrypted before Load can parse it.
            bytes = IGCryptoUtils.Decrypt(bytes, IGCryptoUtils.DataType.SaveFile, null, null);

            Load(bytes);
        }
        catch (Exception ex)
        {
            // Any read or decrypt failure keeps whatever the resource load already added.
            Assert.Throw("Error while loading offline DB " + ex, null);
        }
    }

    public void DeInit()
    {
        
    }

    public static void ClearSaveData()
    {
        // After this, the next Init loads only the shipped resource data.
        File.Delete(GetSavePath());
    }

    public static string GetResourcesPath()
    {
        return "Config/MultiPlayer/ts_offline_db";
    }

    public static string GetSavePath()
    {
        return StringUtils.SavePath() + "ts_offline_db.dat";
    }



    private static TimeLineType GetTimeLineType(TimeShiftManager.GameMode mode, GameManager.LevelType levelType, int checkPoint)
    {
        // Example: a survival mode on Desert at checkpoint 2 gives Survival_02_03, ordinal 6.
        // Glory modes ignore checkpoint.
        if (EnumHelpers.IsSurvival(mode))
            switch (levelType)
            {
                case GameManager.LevelType.Forest:
                    switch (checkPoint)
                    {
                        case 0: return TimeLineType.Survival_01_01;
                        case 1: return TimeLineType.Survival_01_02;
                        case 2: return TimeLineType.Survival_01_03;
                        case 3: return TimeLineType.Survival_01_04;
                        default:
                            Assert.Throw("unknown checkpoint " + checkPoint, null);
                            // Number has no list in m_db, so if Assert.Throw returns, the lookup
                            // in GetList throws a missing-key exception.
                            return TimeLineType.Number;
                    }

                case GameManager.LevelType.Desert:
                    switch (checkPoint)
                    {
                        case 0: return TimeLineType.Survival_02_01;
                        case 1: return TimeLineType.Survival_02_02;
                        case 2: return TimeLineType.Survival_02_03;
                        case 3: return TimeLineType.Survival_02_04;
                        default:
                            Assert.Throw("unknown checkpoint " + checkPoint, null);
                            return TimeLineType.Number;
                    }

                case GameManager.LevelType.Mountain:
                    switch (checkPoint)
                    {
                        case 0: return TimeLineType.Survival_03_01;
                        case 1: return TimeLineType.Survival_03_02;
                        case 2: return TimeLineType.Survival_03_03;
                        case 3: return TimeLineType.Survival_03_04;
                        default:
                            Assert.Throw("unknown checkpoint " + checkPoint, null);
                            return TimeLineType.Number;
                    }

                case GameManager.LevelType.City:
                    switch (checkPoint)
                    {
                        case 0: return TimeLineType.Survival_04_01;
                        case 1: return TimeLineType.Survival_04_02;
                        case 2: return TimeLineType.Survival_04_03;
                        case 3: return TimeLineType.Survival_04_04;
                        default:
                            Assert.Throw("unknown checkpoint " + checkPoint, null);
                            return TimeLineType.Number;
                    }

                default:
                    Assert.Throw("unknown level type " + levelType, null);
                    return TimeLineType.Number;
            }
        else if (EnumHelpers.IsGlory(mode))
        {
            switch (levelType)
            {
                case GameManager.LevelType.Forest:
                    return TimeLineType.Glory_01;

                case GameManager.LevelType.Desert:
                    return TimeLineType.Glory_02;

                case GameManager.LevelType.Mountain:
                    return TimeLineType.Glory_03;

                case GameManager.LevelType.City:
                    return TimeLineType.Glory_04;

                default:
                    Assert.Throw("unknown level type " + levelType, null);
                    return TimeLineType.Number;
            }
        }

        Assert.Throw("unknown game mode " + mode, null);
        return TimeLineType.Number;
    }

    public List<OpponentInfo> GetList(TimeShiftManager.GameMode mode, GameManager.LevelType levelType, int checkPoint)
    {
        var timeLineType = GetTimeLineType(mode, levelType, checkPoint);
        // The indexer throws if the key is absent, which is the case for Number unless Load added
        // it.
        var result = m_db[timeLineType];

        return result;
    }

    /// <summary>
    /// Find first opponent with score greater than distance.
    /// </summary>
    /// <returns>First opponent with score greater than distance; If none found, return opponent with the max score.</returns>
    /// <param name="score">distance in the current timeline</param>
    public OpponentInfo FindOpponent(TimeShiftManager.GameMode mode, GameManager.LevelType levelType, int checkPoint, int score)
    {
        var results = GetList(mode, levelType, checkPoint);
        if (results.Count == 0)
        {
            // This fallback also indexes element 0, which throws if the Survival_01_01 list is
            // empty too.
            Assert.Throw("opponents timeline list was not founded. First opponent from Survival 01_01 was used", null);
            return m_db[TimeLineType.Survival_01_01][0];
        }

        // The comparison is strict and follows list order. With scores 100, 250, 400 and score
        // 250, it returns the 400 entry.
        foreach (var opponent in results)
        {
            if (opponent.m_totalScore > score)
                return opponent;
        }

        // No entry beat the score, so the last entry in list order is returned. With score 500 in
        // the example above, that is the 400 entry.
        return results[results.Count - 1];
    }

    private static int ScoreComparer(OpponentInfo item1, OpponentInfo item2)
    {
        // Orders ascending by total score, for use as a Comparison delegate.
        if (item1.m_totalScore > item2.m_totalScore)
            return 1;
        else if (item1.m_totalScore < item2.m_totalScore)
            return -1;
        else
            return 0;
    }


    /// <summary>
    /// Load the specified binary data
    /// </summary>
    public bool Load(byte[] db)
    {
        try
        {
            var dbStream = new MemoryStream(db);
            var reader = new BinaryReader(dbStream);

            // Blocks repeat until the stream ends. Each block is a timeline key byte, then an
            // opponent count byte, so a block holds at most 255 opponents.
            while (reader.PeekChar() != -1)
            {
                var tlType = (TimeLineType)reader.ReadByte();
                var nOppenents = (int)reader.ReadByte();

                List<OpponentInfo> opponents;
                // A key byte outside the enum's range is not rejected: it gets a new list of its
                // own.
                if (m_db.TryGetValue(tlType, out opponents))
                {
                    // Grows capacity once to fit the incoming block before the adds below.
                    opponents.Capacity = opponents.Count + nOppenents;
                }
                else
                {
                    opponents = new List<OpponentInfo>(nOppenents);
                    m_db.Add(tlType, opponents);
                }

                for (int i = 0; i < nOppenents; i++)
                {
                    var info = new OpponentInfo();
                    // Each record is: an Int16 nickname length, an Int16 timeline length, an Int32
                    // id and an Int32 score (all little-endian), then the nickname bytes and the
                    // timeline bytes. The two lengths come first, before the fixed fields they
                    // size.
                    var nickLen = (int)reader.ReadInt16();
                    var tlDataLen = (int)reader.ReadInt16();

                    info.m_id = reader.ReadInt32();
                    info.m_totalScore = reader.ReadInt32();
                    // Nickname bytes are decoded as UTF-8. m_isFriend is not part of this format
                    // and stays false.
                    info.m_nickName = reader.ReadBytes(nickLen).ToUTF8String();
                    info.m_timeLine = reader.ReadBytes(tlDataLen);

                    opponents.Add(info);
                }
            }

            reader.Close();
            dbStream.Close();

            return true;
        }
        catch (Exception ex)
        {
            // Entries read before the failure stay in m_db, so a partly read block can leave lists
            // half filled.
            Assert.Throw("Error while loading OfflineDB from byte array. Exception: " + ex.Message, null);
            return false;
        }
    }

    public override string ToString()
    {
        var sb = new StringBuilder(1000);
        sb.AppendLine("TimeShiftOfflineDB:");

        // Walk through all time lines
        foreach (var tlType in m_db)
        {
            sb.Append("  ").Append(tlType.Key).AppendLine(": ");

            // Walk through all opponents
            for (int i = 0; i < tlType.Value.Count; i++)
            {
                sb.Append("    Opponent #").AppendLine(i.ToString());

                var op = tlType.Value[i];
                sb.Append("    ID: ").AppendLine(op.m_id.ToString());
                sb.Append("    NickName: ").AppendLine(op.m_nickName);
                sb.Append("    TotalScore: ").AppendLine(op.m_totalScore.ToString());
                sb.Append("    TimeLine: (");

                // The timeline is shown as 32-bit integers, one for every 4 bytes. For example, 12
                // bytes print as three values, in the platform's byte order.
                var timeLine = new int[op.m_timeLine.Length / 4];
                // simple deserialization
                Buffer.BlockCopy(op.m_timeLine, 0, timeLine, 0, op.m_timeLine.Length);

                for (int j = 0; j < timeLine.Length; j++)
                {
                    if (j != 0) sb.Append(", ");
                    sb.Append(timeLine[j]);
                }
                sb.AppendLine(")");

                sb.AppendLine(String.Empty);
            }
        }

        return sb.ToString();
    }
}
