/*
 * Shows PvP lobby statistics as a scrollable list of player rows sorted by score, with fixed
 * labels for the local player and prev, next and rate buttons. Init subscribes to the current
 * lobby's statistic events, and DeInit unsubscribes from whatever lobby is current when it runs.
 * OnStart rebuilds every row from the lobby. Each event after that adds, updates or removes one
 * row by player id. Draw and Tick walk the same list and skip rows whose rect lies outside the
 * scroll frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORROTEC.MultiplayerCommands;
using UnityEngine;

/// <summary>
/// Рейтинговая таблица
///</summary>
[Serializable]
public class RatingTable : FrontendPanel
{
    /// <summary>
    /// Тип таблицы. 
    /// 
    /// Определяет, что можно, а что нельзя делать в таблице.
    /// </summary>
    public enum ConnectionTableType { Internet, Chord, };

    #region content

    [SerializeField]
    private ButtonOneState m_buttonPrev;

    [SerializeField]
    private ButtonOneState m_buttonNext;

    [SerializeField]
    private HUDLabel m_nameLabel;

    [SerializeField]
    private HUDLabel m_descLabel;

    [SerializeField]
    private HUDLabel m_scoreLabel;

    [SerializeField]
    private HUDLabel m_playerNameLabel;
    [SerializeField] HUDLabel m_levelLabel;
    [SerializeField] HUDLabel m_winsLabel;

    [SerializeField]
    private HUDFrame m_bodyFrame;

    [SerializeField]
    private Color m_playerNameColor;

    [SerializeField]
    private ButtonTwoStateWithText m_rateUsButton;

    [SerializeField]
    private UniversalScrollList m_playersScrollList = new UniversalScrollList();

    /// <summary>
    /// The m_player item prototype.
    /// Дефолтный элемент игрока.
    /// </summary>
    [SerializeField]
    private RatingTableScrollItem m_playerItemPrototype = new RatingTableScrollItem();

    /// <summary>
    /// The m_cur players items.
    /// Список элементов игроков.
    /// </summary>
    private List<RatingTableScrollItem> m_curPlayersItems = new List<RatingTableScrollItem>();

    private Rect m_curRect = new Rect();

    /// <summary>
    /// The m_cur offset.
    /// Отступ текущего элемента.
    /// </summary>
    private Vector2 m_curOffset = new Vector2();

    #endregion

    private ConnectionTableType m_connectionType;

    public override void DeInit()
    {
        // The lobby is looked up again here, so the handlers are removed only if the same session
        // is still current.
        LobbyPvP lobby = (LobbyPvP)SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby();
        lobby.EventStatisticUpdated -= OnUpdateStatistic;
        lobby.EventPlayerRemovedFromStatistic -= OnUpdateStatistic;

        base.DeInit();
    }

    // Draw.
    public override void Draw()
    {
        if (!m_active)
        {
            return;
        }

        GUI.BeginGroup(m_playersScrollList.GetFrame());
        for (int i = 0; i < m_curPlayersItems.Count; i++)
        {
            m_curRect = m_playersScrollList.GetRect(i);

            // Inside the group, coordinates are relative to the scroll frame. In a vertical list
            // with frame height 300, a row at y 320 is skipped. So is a 40-high row at y -50,
            // whose bottom is at -10.
            if ((m_playersScrollList.IsHorisontal() && m_curRect.xMin + m_curRect.width <= 0.0f) ||
                    (m_playersScrollList.IsHorisontal() && m_curRect.xMin > m_playersScrollList.GetFrame().width) ||
                    (!m_playersScrollList.IsHorisontal() && m_curRect.yMin + m_curRect.height <= 0.0f) ||
                    (!m_playersScrollList.IsHorisontal() && m_curRect.yMin > m_playersScrollList.GetFrame().height))
            {
                // Пропускаем элемент, который не попадает в фрейм.
                continue;
            }

            m_curOffset.x = m_curRect.xMin;
            m_curOffset.y = m_curRect.yMin;

            m_curPlayersItems[i].Draw(m_curOffset);
        }
        GUI.EndGroup();

        m_buttonPrev.Draw();
        m_buttonNext.Draw();

        // A press on the rate button opens the store page in the same frame the button is drawn.
        if (m_rateUsButton.DrawWithText())
        {
            StoreManager.OpenLikeAppStorePage();
        }
        m_bodyFrame.Draw();

        m_nameLabel.Draw();
        m_descLabel.Draw();
        m_scoreLabel.Draw();

        m_playerNameLabel.Draw();
        m_winsLabel.Draw();
        // The level label is drawn only for Internet tables.
        if (m_connectionType == ConnectionTableType.Internet)
        {
            m_levelLabel.Draw();
        }

        m_joystickKeyboardHelpButton.DrawWithText();
    }

    // Get inputable gamepad items.
    public override List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        List<IInputableGamepadItem> retList = base.GetInputableGamepadItems();

        retList.Add(m_playersScrollList);

        return retList;
    }

    // Get selectable items.
    public override List<ISelectableItem> GetSelectableItems()
    {
        List<ISelectableItem> retList = base.GetSelectableItems();

        retList.Add(m_buttonPrev);
        retList.Add(m_buttonNext);
        retList.Add(m_rateUsButton);

        return retList;
    }

    // Get start selectable item.
    public override ISelectableItem GetStartSelectableItem()
    {
        // The initial selection comes from the owning panel, not from this table's own items.
        return m_owner.GetStartSelectableItem();
    }

    // Init.
    public override void Init(Atlas atlas)
    {
        m_buttonPrev.Init(atlas);
        m_buttonNext.Init(atlas);
        m_rateUsButton.Init(atlas);
        // The page buttons start hidden; Tick shows them once rows exist.
        m_buttonPrev.SetVisible(false);
        m_buttonNext.SetVisible(false);

        m_bodyFrame.Init(atlas);

        m_nameLabel.Init();
        m_descLabel.Init();
        m_scoreLabel.Init();

        m_playerNameLabel.Init();
        m_levelLabel.Init();
        m_winsLabel.Init();

        // The list starts with zero items; OnUpdateStatistic re-initialises it with the row count
        // each time a row is added.
        m_playersScrollList.Init(0, 1, null);
        m_playersScrollList.SetCurItem(0);

        // If neither check passes, m_connectionType keeps its previous value, which is Internet
        // (the enum's zero value) unless it was set before.
        if (SingletonGameObject<MultiPlayerManager>.Instance.IsUnityConnection())
        {
            m_connectionType = ConnectionTableType.Internet;
        }
        else if (SingletonGameObject<MultiPlayerManager>.Instance.IsChordConnection())
        {
            m_connectionType = ConnectionTableType.Chord;
        }

        LobbyPvP lobby = (LobbyPvP)SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby();
        lobby.EventPlayerRemovedFromStatistic += OnUpdateStatistic;
        lobby.EventStatisticUpdated += OnUpdateStatistic;
    }

    public bool IsVisible()
    {
        return m_active;
    }

    // On start.
    public override void OnStart()
    {
        // Rows are rebuilt from the lobby on every start, and the rate button is made visible
        // again.
        base.OnStart();
        UpdateStatistic();
        m_rateUsButton.SetVisible(true);
    }

    // Tick.
    public override void Tick(float delta)
    {
        if (!m_active)
        {
            return;
        }

        // While a message board is open, it takes this tick and the table, its buttons and
        // base.Tick are frozen. An active waiting screen freezes them as well.
        if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
            return;
        }

        if (SingletonGameObject<WaitingManager>.Instance.IsActive())
        {
            return;
        }

        m_rateUsButton.Tick();
        m_playersScrollList.Tick(delta);

        // Таблица рекордов.
        m_curOffset.x = m_playersScrollList.GetFrame().xMin;
        m_curOffset.y = m_playersScrollList.GetFrame().yMin;

        for (int i = 0; i < m_curPlayersItems.Count; i++)
        {
            m_curRect = m_playersScrollList.GetRect(i);

            if ((m_playersScrollList.IsHorisontal() && m_curRect.xMin + m_curRect.width <= 0.0f) ||
                    (m_playersScrollList.IsHorisontal() &&
                    m_curRect.xMin > m_playersScrollList.GetFrame().width) ||
                    (!m_playersScrollList.IsHorisontal() && m_curRect.yMin + m_curRect.height <= 0.0f) ||
                    (!m_playersScrollList.IsHorisontal() && m_curRect.yMin > m_playersScrollList.GetFrame().height)
            )
            {
                // Пропускаем элемент, который не попадает в фрейм.
                continue;
            }

            m_curPlayersItems[i].Tick(m_curOffset);

        }

        // Next is hidden while the list is at its first item, and Prev while it is at its last.
        // With no rows, both stay hidden.
        if (m_curPlayersItems.Count > 0)
        {
            // Кнопка далее.
            if (m_playersScrollList.IsTheFirst())
            {
                m_buttonNext.SetVisible(false);
            }
            else
            {
                m_buttonNext.SetVisible(true);
            }

            // Кнопка Назад.
            if (m_playersScrollList.IsTheLast())
            {
                m_buttonPrev.SetVisible(false);
            }
            else
            {
                m_buttonPrev.SetVisible(true);
            }
        }
        else
        {
            m_buttonPrev.SetVisible(false);
            m_buttonNext.SetVisible(false);
        }

        m_buttonPrev.Tick();
        m_buttonNext.Tick();

        base.Tick(delta);
    }

    /// <summary>
    /// Brings the row for playerId in line with the lobby: a null record removes the row, an
    /// unknown id adds one cloned from the prototype, and a known id gets a new score and wins
    /// count. Name, level, fame points and platform keep the values set when the row was created.
    /// After an add or update, the list is replaced by a copy ordered by score, highest first.
    /// OrderByDescending is stable, so equal scores keep their current order.
    /// </summary>
    private void OnUpdateStatistic(int playerId)
    {
        LobbyPvP session = (LobbyPvP)SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby();
        PlayerStatisticPVP newPlayerData = session.GetPlayerStatistic(playerId);

        RatingTableScrollItem oldPlayerItem = m_curPlayersItems.Find(c => c.GetUniqueID() == playerId);

        if (SingletonGameObject<MultiPlayerManager>.Instance.Connection.ServerId == playerId &&
            SingletonGameObject<MultiPlayerManager>.Instance.IsUnityConnection())
        {
            // Внутри UI есть уже заготовлен дизайн для локального игрока. Поэтому он активно исключается из списка.
            return;
        }

        //Если игрок вышел из игры
        if (newPlayerData == null)
        {
            // Remove leaves the list unchanged if no row had this id.
            m_curPlayersItems.Remove(oldPlayerItem);
            return;
        }

        //Если игрока нет - добавляем
        if (oldPlayerItem == null)
        {
            oldPlayerItem = new RatingTableScrollItem(m_playerItemPrototype);
            oldPlayerItem.Init();

            if (SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().LocalPlayerId == playerId)
            {
                // Это мы.
                oldPlayerItem.SetNameColor(m_playerNameColor);
            }

            oldPlayerItem.SetUniqueID(newPlayerData.Id);
            oldPlayerItem.SetMpuID(newPlayerData.MpuId);
            oldPlayerItem.SetFamePoints(newPlayerData.FamePoints);

            oldPlayerItem.SetLevel(newPlayerData.AOFLevel);

            oldPlayerItem.SetName(newPlayerData.Name);
            oldPlayerItem.SetPlatform(newPlayerData.Platform);
            oldPlayerItem.SetScore(newPlayerData.Score);
            oldPlayerItem.SetWins(newPlayerData.Wins);
            oldPlayerItem.SetUser(false);

            oldPlayerItem.SetConnectionType(m_connectionType);

            m_curPlayersItems.Add(oldPlayerItem);

            // The scroll list is re-initialised with the new row count, moved back to the first
            // item and ticked once with a delta of 1.0.
            m_playersScrollList.Init(m_curPlayersItems.Count, 1, null);
            m_playersScrollList.SetCurItem(0);
            m_playersScrollList.Tick(1.0f);

            //Ставим отсортированный список
            m_curPlayersItems = m_curPlayersItems.OrderByDescending(x => x.GetScore()).ToList();
            return;
        }

        //Если есть - обновляем информацию
        oldPlayerItem.SetScore(newPlayerData.Score);
        oldPlayerItem.SetWins(newPlayerData.Wins);

        //Ставим отсортированный список
        m_curPlayersItems = m_curPlayersItems.OrderByDescending(x => x.GetScore()).ToList();
    }

    /// <summary>
    /// Update the statistic from input data.
    /// Обновляет данные таблицы.
    /// </summary>
    private void UpdateStatistic()
    {
        LobbyPvP lobby = (LobbyPvP)SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby();
        // Drops all items, so the loop below rebuilds fresh those whose ids are in the lobby
        // statistic; items for ids no longer there are not rebuilt.
        m_curPlayersItems.Clear();

        foreach (var elem in lobby.Statistic)
        {
            // With the list just emptied, each id goes through the add path. The scroll list is
            // therefore re-initialised and the rows re-sorted once per entry, and the Unity host's
            // own id is still skipped.
            OnUpdateStatistic(elem.Id);
        }
    }
}
