using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boards about the shop, the awards and the timeshift seasons.
/// </summary>
public partial class MessageBoardManager
{
    private readonly HashSet<int> m_shownVictorySeasons = new HashSet<int>();

    public void SetActive(Messages type, ShopItem item, Action<Messages, MessageBoardState> callback)
    {
        SetActive(type, item, item.DiscountedGoldPrice, item.DiscountedDenariusPrice, callback);
    }

    /// <summary>
    /// The item's name goes into the text as {0}, the prices as {1} (gold) and {2} (denarii).
    /// </summary>
    public void SetActive(Messages type, ShopItem item, int goldPrice, int denariusPrice, Action<Messages, MessageBoardState> callback)
    {
        Show(type, callback, new object[] { item.GetName(), goldPrice, denariusPrice }, false);
    }

    /// <summary>
    /// The award's gold, denarii and item count go into the text as {0}, {1} and {2}.
    /// </summary>
    public void SetActive(Messages type, AwardSingleParsingItem award)
    {
        Show(type, null, new object[] { award.m_goldCount, award.m_dinariusCount, award.m_shopItems.Count }, false);
    }

    /// <summary>
    /// Shows the award board for the first season the player won a place in and has not been told
    /// of yet (or again, when forced). Only the timeshift menu shows these boards.
    /// </summary>
    public bool TryShowVictoryMessageBoard(CurrentSeasonParsingItem seasonsInfo, GameManager.State gameState, TimeShiftManager.GameMode tsMode, MultiPlayerManager.GameMode rtMode, Atlas atlas, bool isForce)
    {
        if (seasonsInfo == null || gameState != GameManager.State.MPTimeShiftMode || (IsActive() && !isForce))
        {
            return false;
        }
        List<CurrentSeasonParsingItem.PlayerWinProgress> wins = new List<CurrentSeasonParsingItem.PlayerWinProgress>(seasonsInfo.m_worldPrevSeasonsSelfWin);
        wins.AddRange(seasonsInfo.m_regionPrevSeasonsSelfWin);
        foreach (CurrentSeasonParsingItem.PlayerWinProgress win in wins)
        {
            if (m_shownVictorySeasons.Contains(win.m_season))
            {
                continue;
            }
            m_shownVictorySeasons.Add(win.m_season);
            string mode = (win.m_isMarathon ? "marathon" : "best_shot").Translate();
            Show(Messages.TimeshiftGetAward, null, new object[] { win.m_season, win.m_place, mode }, isForce);
            return true;
        }
        return false;
    }
}
