/*
 * Shows in-game HUD notices for a PvP match and grants the local player's match rewards as they
 * happen. Init binds the serialized label templates and subscribes to the PvP lobby and session
 * events. Each event handler may add denarii or experience to the profile, then calls ShowMessage,
 * which builds MessageItem copies of a template and files them in one of two lists. The centre
 * list holds one group of notices at a time; the player feed stacks entries and shifts older ones
 * upward. Tick and Draw must run every frame: Tick ages items and removes finished ones, and Draw
 * renders both lists. DeInit undoes the subscriptions.
 */
using System;
using LORROTEC.MultiplayerCommands;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class HUDMessages
{
    /// <summary>
    /// Pairs a win label with its own shadow colour and offset position; every entry becomes a
    /// separate WinsUpdated item.
    /// </summary>
    [Serializable]
    private class LabelWithShadow
    {
        [SerializeField]
        private HUDLabel m_label;
        [SerializeField]
        private ShadowSetup m_shadowSetup;

        public void Init()
        {
            m_label.Init();
        }

        public HUDLabel Label
        {
            get { return m_label; }
        }

        public ShadowSetup ShadowSetup
        {
            get { return m_shadowSetup; }
        }
    }

    /// <summary>
    /// Colour and position for a drawn shadow, with the position given as fractions of screen width
    /// and height, as MessageItem.Draw scales it.
    /// </summary>
    [Serializable]
    private class ShadowSetup
    {
        [SerializeField]
        private Color m_shadowColor;
        [SerializeField]
        private Vector2 m_shadowPosition;

        public Color ShadowColor
        {
            get { return m_shadowColor; }
            set { m_shadowColor = value; }
        }

        public Vector2 ShadowPosition
        {
            get { return m_shadowPosition; }
            set { m_shadowPosition = value; }
        }
    }

    /// <summary>
    /// Types are split into centre notices (BecomeLeader, LostLead, LeftKill, WinsUpdated,
    /// LostStar) and player-feed notices (the rest); Number has no case in ShowMessage and falls to
    /// its default assertion.
    /// </summary>
    private enum MessageType
    {
        AddPlayer,
        RemovePlayer,
        BecomeLeader,
        LostLead,
        WinsUpdated,
        LeftKill,
        LostStar,
        OpponentWin,
        GainBooster,
        DenariiForKill,
        DenariiForStar,
        GoldForWin,
        ExpForKill,
        ExpForStar,
        ExpForWin,
        DenariiAndExpForKill,
        DenariiAndExpForStar,
        Number,
    }

    #region Fields

    private LobbyPvP m_lobby;
    private Atlas m_atlas;

    /// <summary>
    /// Booster entries from the multiplayer shop, used to map booster ids received on a win to
    /// their icons.
    /// </summary>
    private List<ShopItemBooster> m_shopItemBoosters;

    /// <summary>
    /// Set when the latest local win came with boosters; Draw then adds the booster icons and award
    /// texts beside the WinsUpdated labels.
    /// </summary>
    private bool m_showWinBoosters;
    /// <summary>
    /// Current story level, read once in Init; every reward amount in this class is looked up for
    /// this level.
    /// </summary>
    private int m_singleLevel;

    [SerializeField]
    private HUDLabel m_becomeLeaderLabel = new HUDLabel();

    [SerializeField]
    private float m_becomeLeaderTime = 10f;

    [SerializeField]
    private HUDLabel m_lostLeadLabel = new HUDLabel();

    [SerializeField]
    private float m_lostLeadTime = 5f;

    /// <summary>
    /// Needs at least two entries, because Init positions the award texts relative to the second
    /// label's rect.
    /// </summary>
    [SerializeField]
    private List<LabelWithShadow> m_playerWinLabels = new List<LabelWithShadow>();

    [SerializeField]
    private HUDLabelWithShadow m_playerWinAwardText = new HUDLabelWithShadow();

    /// <summary>
    /// Each position gets one booster texture in Init, and OnWinsUpdated reads that many ids from
    /// its booster list.
    /// </summary>
    [SerializeField]
    private List<Vector3> m_playerWinBoosterPositions = new List<Vector3>();

    [SerializeField]
    private HUDLabelWithShadow m_playerWinAwardGold = new HUDLabelWithShadow();

    [SerializeField]
    private HUDTexture m_playerWinAwardGoldTexture = new HUDTexture();

    [SerializeField]
    private float m_winTime = 12f;

    [SerializeField]
    private HUDLabel m_leftKillLabel = new HUDLabel();

    [SerializeField]
    private float m_leftKillTime = 4f;

    [SerializeField]
    private HUDLabel m_lostStarLabel = new HUDLabel();

    [SerializeField]
    private float m_lostStarTime = 5f;

    [SerializeField]
    private HUDLabel m_playerConnectedLabel = new HUDLabel();

    [SerializeField]
    private float m_playerConnectedTime = 5f;

    [SerializeField]
    private HUDLabel m_playerDisconnectedLabel = new HUDLabel();

    [SerializeField]
    private float m_playerDisconnectedTime = 5f;

    [SerializeField]
    private HUDLabel m_opponentWinLabel = new HUDLabel();

    [SerializeField]
    private float m_opponentWinTime = 5f;

    [SerializeField]
    private HUDLabel m_takeBoosterLabel = new HUDLabel();

    [SerializeField]
    private float m_takeBoosterTime = 5f;

    [SerializeField]
    private HUDLabel m_denariiForKillLabel = new HUDLabel();

    [SerializeField]
    private float m_denariiForKillTime = 5f;

    [SerializeField]
    private HUDLabel m_denariiForStarLabel = new HUDLabel();

    [SerializeField]
    private float m_denariiForStarTime = 5f;

    [SerializeField]
    private HUDLabel m_goldForWinLabel = new HUDLabel();

    [SerializeField]
    private float m_goldForWinTime = 5f;

    [SerializeField]
    private HUDLabel m_expForKillLabel = new HUDLabel();

    [SerializeField]
    private float m_expForKillTime = 5f;

    [SerializeField]
    private HUDLabel m_expForStarLabel = new HUDLabel();

    [SerializeField]
    private float m_expForStarTime = 5f;

    [SerializeField]
    private HUDLabel m_expForWinLabel = new HUDLabel();

    [SerializeField]
    private float m_expForWinTime = 5f;

    /// <summary>
    /// Translation key formatted with the denarii amount as {0} and the experience amount as {1}.
    /// </summary>
    [SerializeField] 
    private string m_denariiAndExpForKillAwardString = string.Empty;

    [SerializeField]
    private HUDLabel m_denariiAndExpForKillLabel = new HUDLabel();

    [SerializeField]
    private float m_denariiAndExpForKillTime = 5f;

    [SerializeField]
    private string m_denariiAndExpForStarAwardString = string.Empty;

    [SerializeField]
    private HUDLabel m_denariiAndExpForStarLabel = new HUDLabel();

    [SerializeField]
    private float m_denariiAndExpForStarTime = 5f;

    /// <summary>
    /// Amount by which older player-feed entries move up each time a new feed entry arrives.
    /// </summary>
    [SerializeField]
    private float m_messageUpDistance = 0.05f;

    /// <summary>
    /// Largest number of player-feed entries kept before the oldest ones are ended.
    /// </summary>
    [SerializeField]
    private int m_maxMessagesCount = 9;

    /// <summary>
    /// Centre notices; a new centre notice ends every item here, so only the newest group stays on
    /// screen.
    /// </summary>
    private List<MessageItem> m_currentMessages = new List<MessageItem>();
    /// <summary>
    /// Player feed, oldest first; new entries are appended at the end.
    /// </summary>
    private List<MessageItem> m_playersMessages = new List<MessageItem>();
    /// <summary>
    /// Items that reported completion; Tick removes them from the other lists, so neither list
    /// changes while ForEach or foreach is walking it.
    /// </summary>
    private List<MessageItem> m_completed = new List<MessageItem>();

    private List<HUDTexture> m_playerWinBoosters = new List<HUDTexture>(3);

    #endregion

    #region Init and DeInit

    /// <summary>
    /// The atlas must be set before the award gold texture is initialised here, and the lobby must
    /// be a LobbyPvP or no events are subscribed at all.
    /// </summary>
    public void Init(Atlas atlas)
    {
        m_atlas = atlas;

        m_becomeLeaderLabel.Init();
        m_lostLeadLabel.Init();
        m_playerWinLabels.ForEach(label => label.Init());
        m_leftKillLabel.Init();
        m_playerConnectedLabel.Init();
        m_playerDisconnectedLabel.Init();

        m_playerWinAwardText.Init();
        // The award text rect is computed relative to the second win label, so it moves with that
        // label.
        var awardRect = m_playerWinAwardText.GetRelativeRect(m_playerWinLabels[1].Label.GetRect());
        m_playerWinAwardText.SetRect(awardRect);

        foreach (Vector3 boosterPosition in m_playerWinBoosterPositions)
        {
            var boosterHUD = new HUDTexture();
            boosterHUD.SetPos(boosterPosition);
            m_playerWinBoosters.Add(boosterHUD);
        }

        m_singleLevel = SingletonGameObject<Profile>.Instance.GetStoryProgress().GetCurrentLevel();

        m_playerWinAwardGold.Init();
        awardRect = m_playerWinAwardGold.GetRelativeRect(m_playerWinLabels[1].Label.GetRect());
        m_playerWinAwardGold.SetRect(awardRect);
        // Gold for a win depends on the story level, so the gold text is fixed once here and not
        // rebuilt later in the match.
        var goldForWinInPvP = SingletonGameObject<Profile>.Instance.GetMoney().GetGoldForWinInPvp(m_singleLevel);
        var winAwardGoldFormat = string.Format(StringExt.Translate("lbl_realtime_gold_steam"), goldForWinInPvP);
        m_playerWinAwardGold.SetText(winAwardGoldFormat);

        m_playerWinAwardGoldTexture.Init(atlas);
        awardRect = m_playerWinAwardGoldTexture.GetRelativeRect(m_playerWinAwardGold.GetRect());
        m_playerWinAwardGoldTexture.SetRect(awardRect);

        // Only Booster-group items are kept, and they are cast to ShopItemBooster so OnWinsUpdated
        // can read their icons.
        var shopItemBoosterses = Singleton<ShopManager>.Instance.GetMultiplayerShopItems(false).FindAll(item => item.m_group == ShopItem.Group.Booster);
        m_shopItemBoosters = shopItemBoosterses.Cast<ShopItemBooster>().ToList();

        MultiPlayerSessionBase curSession = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();
        m_lobby = curSession.GetLobby() as LobbyPvP;

        // Outside PvP the lobby cast gives null; after the assertion the method returns before
        // subscribing, and DeInit checks for that null.
        if (m_lobby == null)
        {
            Assert.Throw("HUDMessages now works only in PvP mode");
            return;
        }

        m_lobby.EventLeaderUpdated += OnLeaderUpdated;
        m_lobby.EventWinsUpdated += OnWinsUpdated;
        m_lobby.EventStarsUpdated += OnStarsUpdated;
        m_lobby.EventScoresUpdated += OnScoresUpdated;
        m_lobby.EventPlayerAdded += OnAddPlayer;
        m_lobby.EventPlayerRemoved += OnRemovePlayer;

        curSession.EventHumanGainedBooster += OnHumanGainedBooster;
    }

    /// <summary>
    /// Clears the cached lists first, so they are reset even when Init never subscribed.
    /// </summary>
    public void DeInit()
    {
        m_shopItemBoosters.Clear();
        m_playerWinBoosters.Clear();
        m_atlas = null;

        if (m_lobby == null)
        {
            return;
        }

        // The booster handler is removed from whatever session is current now, and the lobby
        // handlers from the lobby stored by Init.
        MultiPlayerSessionBase curSession = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();
        curSession.EventHumanGainedBooster -= OnHumanGainedBooster;

        m_lobby.EventLeaderUpdated -= OnLeaderUpdated;
        m_lobby.EventWinsUpdated -= OnWinsUpdated;
        m_lobby.EventScoresUpdated -= OnScoresUpdated;
        m_lobby.EventStarsUpdated -= OnStarsUpdated;
        m_lobby.EventPlayerAdded -= OnAddPlayer;
        m_lobby.EventPlayerRemoved -= OnRemovePlayer;
    }

    #endregion

    #region Events

    /// <summary>
    /// Only the local player's leadership changes produce a notice.
    /// </summary>
    private void OnLeaderUpdated(int playerID, bool isLeader)
    {
        if (m_lobby.GetLocalPlayer().Id != playerID)
        {
            return;
        }

        if (isLeader)
        {
            ShowMessage(MessageType.BecomeLeader);
        }
        else
        {
            ShowMessage(MessageType.LostLead);
        }
    }

    /// <summary>
    /// An opponent's win shows only their name in the feed; the local player gets experience for
    /// the increase and the centre win banner. A decrease for the local player skips the award but
    /// still shows the banner.
    /// </summary>
    private void OnWinsUpdated(int playerID, int oldWinsCount, int newWinsCount, List<int> boosterIds)
    {
        if (oldWinsCount == newWinsCount)
        {
            return;
        }

        if (m_lobby.GetLocalPlayer().Id != playerID)
        {
            PlayerInfo info = m_lobby.GetPlayerInfo(playerID);
            ShowMessage(MessageType.OpponentWin, info.Name);
            return;
        }

        if (oldWinsCount < newWinsCount)
        {
            AddAwardForWin(newWinsCount - oldWinsCount);
        }

        // Reads one id per booster texture, so boosterIds needs at least that many entries; First
        // throws if an id has no matching shop booster.
        m_showWinBoosters = boosterIds.Count != 0;
        if (m_showWinBoosters)
        {
            for (int i = 0; i < m_playerWinBoosters.Count; i++)
            {
                HUDTexture boosterHUD = m_playerWinBoosters[i];
                int boosterId = boosterIds[i];
                ShopItemBooster boosterItem = m_shopItemBoosters.First(t => t.m_id == boosterId);

                boosterHUD.ReInit(m_atlas, boosterItem.FrontendIcon);
                // Each booster icon is placed relative to the award text, which was itself placed
                // relative to the second win label in Init.
                var awardRect = boosterHUD.GetRelativeRect(m_playerWinAwardText.GetRect());
                boosterHUD.SetRect(awardRect);
            }
        }

        ShowMessage(MessageType.WinsUpdated);
    }

    /// <summary>
    /// Only an increase for the local player pays out, scaled by how many scores were gained.
    /// </summary>
    private void OnScoresUpdated(int playerId, int oldScores, int newScores)
    {
        if (m_lobby.GetLocalPlayer().Id != playerId)
        {
            return;
        }

        if (oldScores < newScores)
        {
            AddAwardForScore(newScores - oldScores);
        }
    }

    /// <summary>
    /// The argument is the number of scores gained, not a total; for example 2 new scores at 10
    /// denarii and 5 experience per kill adds 20 and 10 and shows both in one feed entry.
    /// </summary>
    private void AddAwardForScore(int newScores)
    {
        Money money = SingletonGameObject<Profile>.Instance.GetMoney();
        int addedDenarii = money.GetDenariiForKillInPvp(m_singleLevel) * newScores;
        money.AddDenarius(addedDenarii);

        Experience experience = SingletonGameObject<Profile>.Instance.GetExperience();
        int addedExp = experience.GetExperienceForKillInPvp(m_singleLevel) * newScores;
        experience.AddExperience(addedExp);

        string message = string.Format(StringExt.Translate(m_denariiAndExpForKillAwardString), addedDenarii, addedExp);
        ShowMessage(MessageType.DenariiAndExpForKill, message);
    }

    /// <summary>
    /// Pays the fixed per-star amounts once per call, however many stars the update added.
    /// </summary>
    private void AddAwardForStar()
    {
        Money money = SingletonGameObject<Profile>.Instance.GetMoney();
        int addedDenarii = money.GetDenariiForStarInPvp(m_singleLevel);
        money.AddDenarius(addedDenarii);

        Experience experience = SingletonGameObject<Profile>.Instance.GetExperience();
        int addedExp = experience.GetExperienceForStarInPvp(m_singleLevel);
        experience.AddExperience(addedExp);

        string message = string.Format(StringExt.Translate(m_denariiAndExpForStarAwardString), addedDenarii, addedExp);
        ShowMessage(MessageType.DenariiAndExpForStar, message);
    }

    /// <summary>
    /// Experience per win times the number of wins gained; for example 2 wins at 50 each adds 100.
    /// </summary>
    private void AddAwardForWin(int newWins)
    {
        Experience experience = SingletonGameObject<Profile>.Instance.GetExperience();
        int addedExp = experience.GetExperienceForWinInPvp(m_singleLevel) * newWins;
        experience.AddExperience(addedExp);

        ShowMessage(MessageType.ExpForWin, addedExp.ToString());
    }

    /// <summary>
    /// The new count arrives before the old one in this signature; only the local player's changes
    /// matter, with a gain paying a star award and a loss showing LostStar.
    /// </summary>
    private void OnStarsUpdated(int playerID, int starsCount, int oldStars)
    {
        if (oldStars == starsCount)
        {
            return;
        }

        if (m_lobby.GetLocalPlayer().Id == playerID)
        {
            if (oldStars < starsCount)
            {
                AddAwardForStar();
                // Stars still needed to win; for example a target of 5 with 3 held gives 2, shown
                // as the LeftKill notice, while 0 or less shows nothing.
                int remainStars = SingletonGameObject<MultiPlayerManager>.Instance.PvPDesc.GetWinStarsCount() - starsCount;
                if (remainStars <= 0 || starsCount == 0)
                {
                    return;
                }

                m_leftKillLabel.SetText(string.Format(StringExt.Translate(m_leftKillLabel.GetID()), remainStars));
                ShowMessage(MessageType.LeftKill, remainStars.ToString());
            }
            else
            {
                ShowMessage(MessageType.LostStar);
            }
        }
    }

    private void OnAddPlayer(PlayerInfo info)
    {
        ShowMessage(MessageType.AddPlayer, info.Name);
    }

    /// <summary>
    /// The leaving player's name is passed as obj, which becomes {0} when MessageItem formats the
    /// label text.
    /// </summary>
    private void OnRemovePlayer(PlayerInfo info)
    {
        m_playerDisconnectedLabel.SetText(string.Format(StringExt.Translate(m_playerDisconnectedLabel.GetID()), info.Name));
        ShowMessage(MessageType.RemovePlayer, info.Name);
    }

    private CharacterHuman LocalHuman
    {
        get
        {
            return SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetHumanById(SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().LocalPlayerId);
        }
    }

    /// <summary>
    /// Only boosters picked up by the local player are announced, using the translated shop name;
    /// First throws if the id is not in the multiplayer shop.
    /// </summary>
    private void OnHumanGainedBooster(CharacterHuman human, int boosterShopId)
    {
        PlayerInfo playerInfo = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetPlayerInfo(human);
        if (MultiplayerHelper.IsLocal(playerInfo))
        {
            ShopItem shopItem =
                Singleton<ShopManager>.Instance.GetMultiplayerShopItems(false).First(t => t.m_id == boosterShopId);
            ShowMessage(MessageType.GainBooster, StringExt.Translate(shopItem.m_name));
        }
    }

    #endregion

    #region Message temple

    /// <summary>
    /// obj is substituted as {0} into the translated label text when the item is built.
    /// </summary>
    private void ShowMessage(MessageType type, string obj = "")
    {
        // This type list must match MessageItem.IsPlayerMessage, since Tick uses that method to
        // pick the list an ended item is removed from.
        if (type == MessageType.AddPlayer || type == MessageType.RemovePlayer || type == MessageType.OpponentWin
            || type == MessageType.GainBooster || type == MessageType.DenariiForKill 
            || type == MessageType.DenariiForStar || type == MessageType.GoldForWin || type == MessageType.ExpForKill
            || type == MessageType.ExpForStar || type == MessageType.ExpForWin || type == MessageType.DenariiAndExpForKill 
            || type == MessageType.DenariiAndExpForStar)
        {
            m_playersMessages.ForEach(m => m.MessageUp(m_messageUpDistance));
        }
        else
        {
            // Ending the old centre items only queues them in m_completed, so they are still drawn
            // until the next Tick removes them.
            m_currentMessages.ForEach(item => item.MessageComplited());
        }

        switch (type)
        {
            case MessageType.AddPlayer:
                m_playersMessages.Add(new MessageItem(m_playerConnectedLabel, m_playerConnectedTime,
                    MessageType.AddPlayer, OnMessageComplited, obj));
                break;
            case MessageType.RemovePlayer:
                m_playersMessages.Add(new MessageItem(m_playerDisconnectedLabel, m_playerDisconnectedTime,
                    MessageType.RemovePlayer, OnMessageComplited, obj));
                break;
            case MessageType.BecomeLeader:
                m_currentMessages.Add(new MessageItem(m_becomeLeaderLabel, m_becomeLeaderTime,
                    MessageType.BecomeLeader, OnMessageComplited));
                break;
            case MessageType.LostLead:
                m_currentMessages.Add(new MessageItem(m_lostLeadLabel, m_lostLeadTime, MessageType.LostLead,
                    OnMessageComplited));
                break;
            case MessageType.LeftKill:
                m_currentMessages.Add(new MessageItem(m_leftKillLabel, m_leftKillTime, MessageType.LeftKill,
                    OnMessageComplited, obj));
                break;
            case MessageType.WinsUpdated:
                // One item per win label, each with its own shadow, all sharing the win duration.
                foreach (LabelWithShadow label in m_playerWinLabels)
                {
                    m_currentMessages.Add(new MessageItem(label.Label, label.ShadowSetup, 
                        m_winTime, MessageType.WinsUpdated, OnMessageComplited));
                }
                break;
            case MessageType.LostStar:
                m_currentMessages.Add(new MessageItem(m_lostStarLabel, m_lostStarTime, MessageType.LostStar,
                    OnMessageComplited));
                break;
            case MessageType.OpponentWin:
                m_playersMessages.Add(new MessageItem(m_opponentWinLabel, m_opponentWinTime, MessageType.OpponentWin,
                    OnMessageComplited, obj));
                break;
            case MessageType.GainBooster:
                m_playersMessages.Add(new MessageItem(m_takeBoosterLabel, m_takeBoosterTime, MessageType.GainBooster,
                    OnMessageComplited, obj));
                break;
            case MessageType.DenariiForKill:
                m_playersMessages.Add(new MessageItem(m_denariiForKillLabel, m_denariiForKillTime, type,
                    OnMessageComplited, obj));
                break;
            case MessageType.DenariiForStar:
                m_playersMessages.Add(new MessageItem(m_denariiForStarLabel, m_denariiForStarTime, type,
                    OnMessageComplited, obj));
                break;
            case MessageType.GoldForWin:
                m_playersMessages.Add(new MessageItem(m_goldForWinLabel, m_goldForWinTime, type, OnMessageComplited, obj));
                break;
            case MessageType.ExpForKill:
                m_playersMessages.Add(new MessageItem(m_expForKillLabel, m_expForKillTime, type, OnMessageComplited, obj));
                break;
            case MessageType.ExpForStar:
                m_playersMessages.Add(new MessageItem(m_expForStarLabel, m_expForStarTime, type, OnMessageComplited, obj));
                break;
            case MessageType.ExpForWin:
                m_playersMessages.Add(new MessageItem(m_expForWinLabel, m_expForWinTime, type, OnMessageComplited, obj));
                break;
            case MessageType.DenariiAndExpForKill:
                m_playersMessages.Add(new MessageItem(m_denariiAndExpForKillLabel, m_denariiAndExpForKillTime, type,
                    OnMessageComplited, obj));
                break;
            case MessageType.DenariiAndExpForStar:
                m_playersMessages.Add(new MessageItem(m_denariiAndExpForStarLabel, m_denariiAndExpForStarTime, type,
                    OnMessageComplited, obj));
                break;
            default:
                Assert.Throw("Unknown HUD message type : " + type);
                break;
        }

        // For example, with 11 entries and a limit of 9 the loop runs i = 2, 1, 0, so the three
        // oldest entries are ended at the next Tick.
        if (m_playersMessages.Count > m_maxMessagesCount)
        {
            for (int i = m_playersMessages.Count - m_maxMessagesCount; i >= 0; --i)
            {
                m_playersMessages[i].MessageComplited();
            }
        }
    }

    #endregion

    #region It's a pair of theKEKs

    /// <summary>
    /// Removes the items that ended since the last call, then ages the rest; an item that ends
    /// during this call stays listed until the next one.
    /// </summary>
    public void Tick(float delta)
    {
        if (m_completed.Count > 0)
        {
            foreach (MessageItem comp in m_completed)
            {
                if (comp.IsPlayerMessage())
                {
                    m_playersMessages.Remove(comp);
                }
                else
                {
                    m_currentMessages.Remove(comp);
                }
            }
            m_completed.Clear();
        }

        m_currentMessages.ForEach(m => m.Tick(delta));
        m_playersMessages.ForEach(m => m.Tick(delta));
    }

    /// <summary>
    /// Booster icons and award texts are drawn only right after a WinsUpdated item and while
    /// m_showWinBoosters is set, so with two win labels they are drawn twice.
    /// </summary>
    public void Draw()
    {
        foreach (MessageItem currentMessage in m_currentMessages)
        {
            currentMessage.Draw();
            if (!m_showWinBoosters)
            {
                continue;
            }

            if (currentMessage.MessageType != MessageType.WinsUpdated)
            {
                continue;
            }

            foreach (HUDTexture boosterHUD in m_playerWinBoosters)
            {
                boosterHUD.Draw();
            }

            m_playerWinAwardText.Draw();
            m_playerWinAwardGold.Draw();
            m_playerWinAwardGoldTexture.Draw();
        }
        m_playersMessages.ForEach(t => t.Draw());
    }

    #endregion

    /// <summary>
    /// Unsubscribing first means later MessageComplited calls on the same item do nothing, so it is
    /// queued only once.
    /// </summary>
    private void OnMessageComplited(MessageItem message)
    {
        message.EventMessageCompleted -= OnMessageComplited;
        m_completed.Add(message);
    }

    #region Nested MessageItem

    /// <summary>
    /// One shown notice: a private copy of a template label with its own timer, shadow and
    /// position.
    /// </summary>
    private class MessageItem
    {
        #region Fields

        private HUDLabel m_label;
        private float m_time;
        private float m_curTime;
        private MessageType m_type;
        private Color m_normalColor;
        private Vector2 m_normalPosition;

        private ShadowSetup m_shadowSetup = new ShadowSetup();

        public event Action<MessageItem> EventMessageCompleted;
        #endregion

        public MessageItem(HUDLabel label, ShadowSetup shadowSetup, float time, MessageType type,
             Action<MessageItem> act, string obj = "")
        {
            // Working on a copy lets MessageUp and SetText change this notice without changing the
            // shared template.
            m_label = new HUDLabel(label);
            m_label.Init();
            m_label.SetText(string.Format(StringExt.Translate(m_label.GetID()), obj));
            m_time = time;
            m_curTime = 0;
            m_type = type;
            EventMessageCompleted += act;

            m_shadowSetup = shadowSetup;
            // The GUI colour at creation is the colour restored after drawing the shadow.
            m_normalColor = GUI.color;
            // Taken from the template before any move, as fractions of the screen, and used only
            // for the WinsUpdated two-pass draw.
            m_normalPosition = label.GetPos();
        }

        public MessageItem(HUDLabel label, float time, MessageType type, Action<MessageItem> act, string obj = "")
        {
            m_label = new HUDLabel(label);
            m_label.Init();
            m_label.SetText(string.Format(StringExt.Translate(m_label.GetID()), obj));
            m_time = time;
            m_curTime = 0;
            m_type = type;
            EventMessageCompleted += act;
            
            // Any type except WinsUpdated gets an empty shadow, which Draw never reads for that
            // type.
            m_shadowSetup = new ShadowSetup();
            m_normalColor = GUI.color;
            m_normalPosition = label.GetPos();
        }

        #region Draw and Update methods

        /// <summary>
        /// Time is summed from zero; once it reaches m_time the item signals completion, and later
        /// calls repeat that signal harmlessly.
        /// </summary>
        public void Tick(float delta)
        {
            m_curTime += delta;
            if (m_curTime >= m_time)
            {
                MessageComplited();
            }
        }

        /// <summary>
        /// WinsUpdated is drawn twice, first in the shadow colour at the shadow position and then
        /// at its normal position; positions are screen fractions, so 0.5 on a 1920-pixel-wide
        /// screen gives x = 960.
        /// </summary>
        public void Draw()
        {
            if (m_type == MessageType.WinsUpdated)
            {
                GUI.color = m_shadowSetup.ShadowColor;
                Vector2 shadowPositions = m_shadowSetup.ShadowPosition;
                m_label.SetPos(shadowPositions.x * Screen.width, shadowPositions.y * Screen.height);
                m_label.Draw();

                GUI.color = m_normalColor;
                m_label.SetPos(m_normalPosition.x * Screen.width, m_normalPosition.y * Screen.height);
                m_label.Draw();
            }
            else
            {
                m_label.Draw();
            }
        }

        #endregion

        public void MessageComplited()
        {
            if (EventMessageCompleted != null)
            {
                EventMessageCompleted.SafeInvoke(this);
            }
        }

        /// <summary>
        /// Lowers the stored y by distance in the same screen-fraction units that GetPos returns,
        /// which moves the label up the screen.
        /// </summary>
        public void MessageUp(float distance)
        {
            Vector2 pos = m_label.GetPos();
            pos.y -= distance;
            m_label.SetPosCoord(pos);
        }

        /// <summary>
        /// Must stay in step with the type list in ShowMessage.
        /// </summary>
        public bool IsPlayerMessage()
        {
            return m_type == MessageType.AddPlayer || m_type == MessageType.RemovePlayer
                   || m_type == MessageType.OpponentWin || m_type == MessageType.GainBooster
                   || m_type == MessageType.DenariiForKill || m_type == MessageType.DenariiForStar
                   || m_type == MessageType.GoldForWin || m_type == MessageType.ExpForKill
                   || m_type == MessageType.ExpForStar || m_type == MessageType.ExpForWin
                   || m_type == MessageType.DenariiAndExpForKill || m_type == MessageType.DenariiAndExpForStar;
        }

        #region Accessors

        public MessageType MessageType
        {
            get { return m_type; }
        }

        #endregion
    }

    #endregion
}

/// <summary>
/// A label drawn twice, first as an offset shadow in its own colour and then normally; positions
/// are kept as screen fractions so they scale with the window.
/// </summary>
[Serializable]
public class HUDLabelWithShadow : IDrawable
{
    [SerializeField]
    private HUDLabel m_label;

    [SerializeField]
    private Color m_shadowColor;

    [SerializeField]
    private Vector2 m_shadowOffset;

    /// <summary>
    /// Label and shadow positions as fractions of screen size; the shadow is always the label
    /// position plus m_shadowOffset.
    /// </summary>
    private Vector2 m_labelPositions;
    private Vector2 m_shadowPositions;

    private Color m_normalColor;


    public HUDLabelWithShadow()
    {
    }

    /// <summary>
    /// Only the serialized fields are copied, so Init must run before the copy is drawn or
    /// positioned.
    /// </summary>
    public HUDLabelWithShadow(HUDLabelWithShadow copy)
    {
        this.m_label = new HUDLabel(copy.m_label);
        this.m_shadowColor = copy.m_shadowColor;
        this.m_shadowOffset = copy.m_shadowOffset;
    }

    /// <summary>
    /// Takes the label's start position from the label itself and derives the shadow from it.
    /// </summary>
    public void Init()
    {
        m_labelPositions = m_label.GetPos();

        m_shadowPositions = m_labelPositions;
        m_shadowPositions.x += m_shadowOffset.x;
        m_shadowPositions.y += m_shadowOffset.y;

        m_label.Init();
        m_label.CalcFixedFont("8");
    }

    /// <summary>
    /// GUI.color is saved and restored, so the shadow colour does not carry over into other GUI
    /// drawing.
    /// </summary>
    public void Draw()
    {
        m_normalColor = GUI.color;
        //draw shadow
        GUI.color = m_shadowColor;
        m_label.SetPos(m_shadowPositions.x * Screen.width, m_shadowPositions.y * Screen.height);
        m_label.Draw();

        //draw label
        GUI.color = m_normalColor;
        m_label.SetPos(m_labelPositions.x * Screen.width, m_labelPositions.y * Screen.height);
        m_label.Draw();
    }

    public void SetText(string text, bool useSetFont = true)
    {
        m_label.SetText(text, useSetFont);
    }

    #region IDrawable

    public Vector2 GetPos()
    {
        return m_labelPositions;
    }

    public Rect GetRect()
    {
        return m_label.GetRect();
    }

    public Rect GetRelativeRect(Rect screenRect)
    {
        return m_label.GetRelativeRect(screenRect);
    }

    public void SetVisible(bool isVisible)
    {
        m_label.SetVisible(isVisible);
    }

    /// <summary>
    /// Takes pixels and stores fractions; for example x = 960 on a 1920-pixel-wide screen stores
    /// 0.5, and the shadow then sits at 0.5 plus the x offset.
    /// </summary>
    public void SetPos(float x, float y)
    {
        m_labelPositions.x = x / Screen.width;
        m_labelPositions.y = y / Screen.height;

        m_shadowPositions.x = m_labelPositions.x + m_shadowOffset.x;
        m_shadowPositions.y = m_labelPositions.y + m_shadowOffset.y;
    }

    /// <summary>
    /// Positions both the label and its shadow from the rect's top-left corner.
    /// </summary>
    public void SetRect(Rect rect)
    {
        m_label.SetRect(rect);
        SetPos(rect.xMin, rect.yMin);
    }

    #endregion

    public void CalcFixedFont()
    {
        m_label.CalcFixedFont("8");
    }

    public string GetID()
    {
        return m_label.GetID();
    }
}
