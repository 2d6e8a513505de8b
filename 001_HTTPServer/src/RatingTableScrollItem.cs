/*
 * Builds and draws one row of the PvP rating table from five labels. The Set methods keep the
 * value and write its text into the matching label at once, so a row shows new data without a
 * separate refresh. The connection type decides whether the fame points label is visible;
 * SetConnectionType applies it, and Tick applies it again on every call. Draw renders all five
 * labels moved by the same offset, so the scrolling list can shift the row as a whole.
 */
using System;
using UnityEngine;

/// <summary>
/// A row of the PvP rating table: name (with the player's platform), level, fame points, score
/// and wins. Over the internet the fame points show; over a local (Chord) connection they do not.
/// </summary>
[Serializable]
public class RatingTableScrollItem
{
    [SerializeField]
    private HUDLabel m_nameLabel = new HUDLabel();
    [SerializeField]
    private HUDLabel m_levelLabel = new HUDLabel();
    [SerializeField]
    private HUDLabel m_famePointsLabel = new HUDLabel();
    [SerializeField]
    private HUDLabel m_scoreLabel = new HUDLabel();
    [SerializeField]
    private HUDLabel m_winsLabel = new HUDLabel();

    /// <summary>
    /// -1 means no player has been assigned to this row yet.
    /// </summary>
    private int m_uniqueId = -1;
    private int m_mpuId = -1;
    private int m_score = 0;
    private int m_famePoints = 0;
    private int m_level = 0;
    private string m_name = string.Empty;
    private string m_platform = string.Empty;
    private bool m_isUser = false;
    private RatingTable.ConnectionTableType m_connectionType = RatingTable.ConnectionTableType.Internet;

    public RatingTableScrollItem()
    {
    }

    /// <summary>
    /// Only the five labels are copied, so the new row gets the same layout, while ids, name,
    /// platform, score and connection type start again at their defaults.
    /// </summary>
    public RatingTableScrollItem(RatingTableScrollItem item)
    {
        m_nameLabel = new HUDLabel(item.m_nameLabel);
        m_levelLabel = new HUDLabel(item.m_levelLabel);
        m_famePointsLabel = new HUDLabel(item.m_famePointsLabel);
        m_scoreLabel = new HUDLabel(item.m_scoreLabel);
        m_winsLabel = new HUDLabel(item.m_winsLabel);
    }

    /// <summary>
    /// Each label is initialised here, so a row built by either constructor needs Init before the
    /// first draw.
    /// </summary>
    public void Init()
    {
        m_nameLabel.Init();
        m_levelLabel.Init();
        m_famePointsLabel.Init();
        m_scoreLabel.Init();
        m_winsLabel.Init();
    }

    public int GetUniqueID() { return m_uniqueId; }
    public void SetUniqueID(int id) { m_uniqueId = id; }
    public void SetMpuID(int id) { m_mpuId = id; }
    public int GetScore() { return m_score; }
    public void SetUser(bool isUser) { m_isUser = isUser; }

    public void SetName(string name)
    {
        m_name = name != null ? name : string.Empty;
        UpdateName();
    }

    public void SetPlatform(string platform)
    {
        m_platform = platform != null ? platform : string.Empty;
        UpdateName();
    }

    /// <summary>
    /// The platform is added in brackets only when one is known: name "Player1" with platform
    /// "Android" shows "Player1 (Android)", and with no platform just "Player1". Both setters call
    /// this, so the order of SetName and SetPlatform does not matter.
    /// </summary>
    private void UpdateName()
    {
        m_nameLabel.SetText(string.IsNullOrEmpty(m_platform) ? m_name : m_name + " (" + m_platform + ")");
    }

    public void SetNameColor(Color color)
    {
        m_nameLabel.SetColor(color);
    }

    public void SetLevel(int level)
    {
        m_level = level;
        m_levelLabel.SetText(level.ToString());
    }

    public void SetFamePoints(int famePoints)
    {
        m_famePoints = famePoints;
        m_famePointsLabel.SetText(famePoints.ToString());
    }

    public void SetScore(int score)
    {
        m_score = score;
        m_scoreLabel.SetText(score.ToString());
    }

    public void SetWins(int wins)
    {
        m_winsLabel.SetText(wins.ToString());
    }

    public void SetConnectionType(RatingTable.ConnectionTableType connectionType)
    {
        m_connectionType = connectionType;
        m_famePointsLabel.SetVisible(connectionType == RatingTable.ConnectionTableType.Internet);
    }

    /// <summary>
    /// The offset is not used here; only the fame points visibility is set again from the stored
    /// connection type.
    /// </summary>
    public void Tick(Vector2 offset)
    {
        m_famePointsLabel.SetVisible(m_connectionType == RatingTable.ConnectionTableType.Internet);
    }

    public void Draw(Vector2 offset)
    {
        m_nameLabel.DrawShifted(offset);
        m_levelLabel.DrawShifted(offset);
        m_famePointsLabel.DrawShifted(offset);
        m_scoreLabel.DrawShifted(offset);
        m_winsLabel.DrawShifted(offset);
    }
}
