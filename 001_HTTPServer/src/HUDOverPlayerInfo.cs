/*
 * Draws a name tag with level, a fame wreath and leader stars above each living human in a PvP
 * match, offset according to distance from the camera. Init caches the lobby statistics and the
 * human list, then hooks lobby, character and lock events that keep a parallel list of per-human
 * entries up to date; DeInit removes those hooks. Draw and Tick walk the humans by index and read
 * the entry, the statistic and the size factor at that same index, so all four lists must stay
 * aligned in lobby order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LORROTEC.MultiplayerCommands;

[System.Serializable]
public class HUDOverPlayerInfo
{
    /// <summary>
    /// Must run before Draw or Tick. It needs a current session whose lobby is a LobbyPvP and an
    /// existing local player, because CalcSizeCoefs reads that player's position.
    /// </summary>
    public void Init(Atlas atlas)
    {
        m_groupRect = new Rect(0, 0, 0, 0);
        m_atlas = atlas;
        m_sizeCoefsList = new List<float>();
        m_wreathTexture.Init(atlas);
        m_famePointsLabel.Init();
        m_informationLabel.Init();
        // Cached format string: for the name "Archer" and level 7 it yields "Archer (", then the
        // translated "lvl" key, then " 7)".
        m_infoLabelText = "{0} (" + "lvl".Translate() + " {1})";
        m_rect = OnGUIUtils.ConvertToScreenRect(m_rect);
        m_recalcHUDElementRect = new Rect();
        m_infoLaberRect = m_informationLabel.GetRect();
        m_HUDStars.Init(atlas);
        m_lobbyPvP = MultiPlayerManager.Instance.GetCurSession().GetLobby() as LobbyPvP;
        // Draw and Tick index this list with the same position as m_charactersList.
        m_playersStatisticList = m_lobbyPvP.Statistic;
        m_charactersList = CharacterManager.Instance.GetHumans();
        CalcSizeCoefs();

        // The registration callback builds entries as humans arrive. The deregistration callback
        // is empty, so entries are removed only through OnPlayerRemovedFromStatistic.
        CharacterManager.Instance.StartCharacterCollection(OnCharacterRegistred, OnCharacterDeregistred);
        m_lobbyPvP.EventPlayerRemovedFromStatistic += OnPlayerRemovedFromStatistic;
        m_lobbyPvP.EventStatisticUpdated += OnStatisticUpdated;
        m_lobbyPvP.EventLeaderUpdated += OnLeaderUpdate;
        m_lobbyPvP.EventStarsUpdated += OnStarsUpdated;

        LockManager.Instance.EventMPOnLock += OnPlayerLock;
        LockManager.Instance.EventMPOnUnlock += OnPlayerUnlock;
    }

    /// <summary>
    /// Only a lock made by the local player counts, and the locked human is kept so that
    /// CalcSizeCoefs sizes every tag at 1 while the lock lasts. A lock where either side is not a
    /// human is ignored.
    /// </summary>
    public void OnPlayerLock(Character character, global::Target target)
    {
        CharacterHuman localCharacter = character as CharacterHuman;
        CharacterHuman remoteCharacter = target.GetCharacter() as CharacterHuman;

        if (!localCharacter || !remoteCharacter)
        {
            return;
        }

        if (IsPlayer(localCharacter))
        {
            m_lokedHuman = remoteCharacter;
        }
    }

    /// <summary>
    /// Clears the lock only when the local player releases another human; distance-based sizes
    /// return on the next CalcSizeCoefs.
    /// </summary>
    public void OnPlayerUnlock(Character character, global::Target target)
    {
        CharacterHuman localCharacter = character as CharacterHuman;
        CharacterHuman remoteCharacter = target.GetCharacter() as CharacterHuman;

        if (!localCharacter || !remoteCharacter)
        {
            return;
        }

        if (IsPlayer(localCharacter))
        {
            m_lokedHuman = null;
        }
    }

    /// <summary>
    /// Removes each handler that Init added, from the same lobby and managers.
    /// </summary>
    public void DeInit()
    {
        m_lobbyPvP.EventStarsUpdated -= OnStarsUpdated;
        m_lobbyPvP.EventLeaderUpdated -= OnLeaderUpdate;
        m_lobbyPvP.EventStatisticUpdated -= OnStatisticUpdated;
        m_lobbyPvP.EventPlayerRemovedFromStatistic -= OnPlayerRemovedFromStatistic;
        CharacterManager.Instance.StopCharacterCollection(OnCharacterRegistred, OnCharacterDeregistred);

        LockManager.Instance.EventMPOnLock -= OnPlayerLock;
        LockManager.Instance.EventMPOnUnlock -= OnPlayerUnlock;
    }

    /// <summary>
    /// Removes the entry at the leaving player's lobby index so that the entries stay aligned with
    /// the statistics. It does nothing when no scenario manager exists.
    /// </summary>
    public void OnPlayerRemovedFromStatistic(int characterID)
    {
        if (ScenarioManager.TryInstance == null)
        {
            return;
        }
  
        int playerIndex = MultiPlayerManager.Instance.GetCurSession().GetLobby().GetPlayerIndex(characterID);
        m_humanInformationList.RemoveAt(playerIndex);
    }

    /// <summary>
    /// Rewrites only the text of the changed player's entry, using that player's statistic at the
    /// same lobby index.
    /// </summary>
    public void OnStatisticUpdated(int characterID)
    {
        if (ScenarioManager.TryInstance == null)
        {
            return;
        }

        int playerIndex = MultiPlayerManager.Instance.GetCurSession().GetLobby().GetPlayerIndex(characterID);
        string informationText = FormatInfoString(m_playersStatisticList[playerIndex]);
        m_humanInformationList[playerIndex].TextInfo = informationText;
    }

    /// <summary>
    /// Shows the bare name on a chord connection or when the level is 0. Otherwise the name and
    /// level are put into m_infoLabelText.
    /// </summary>
    private string FormatInfoString(PlayerStatisticPVP statistic)
    {
        string formatedStatisticString = string.Empty;
        if (MultiPlayerManager.Instance.IsChordConnection() || statistic.AOFLevel == 0)
        {
            formatedStatisticString = statistic.Name;
        }
        else
        {
            formatedStatisticString = string.Format(m_infoLabelText, statistic.Name, statistic.AOFLevel);
        }
        return formatedStatisticString;
    }

    /// <summary>
    /// Discards all entries and rebuilds one per statistic, in statistic order. Each entry gets its
    /// own copy of the template stars, so star animations run separately per player. Every
    /// statistic's Id must resolve to a human in the session.
    /// </summary>
    public void SyncPlayerStatisticWithInfoList()
    {
        m_humanInformationList.Clear();
        foreach (var playerStatistic in m_playersStatisticList)
        {
            string userInfo = FormatInfoString(playerStatistic);
            HUDStars hudStarsCopy = new HUDStars(m_HUDStars);
            hudStarsCopy.Init(m_atlas);
            CharacterHuman human = MultiPlayerManager.Instance.GetCurSession().GetHumanById(playerStatistic.Id);
            Transform humanHeadTransform = human.TagHead;
            HumanInformation humaninformation = new HumanInformation(humanHeadTransform, hudStarsCopy, userInfo);
            m_humanInformationList.Add(humaninformation);
        }
    }

    /// <summary>
    /// Inserts the new entry at the human's session index, which shifts later entries and keeps
    /// them aligned. Its text starts empty and is filled in by the next OnStatisticUpdated.
    /// </summary>
    public void OnCharacterRegistred(Character character)
    {
        CharacterHuman human = character as CharacterHuman;
        int indexOfHumanStatistic = MultiPlayerManager.Instance.GetCurSession().GetHumanIndex(human);
        string informationText = string.Empty;
        // On a client, the local player's arrival triggers a full resync, which already builds
        // every entry, so no insert follows it.
        if (IsPlayer(human) && MultiPlayerManager.Instance.IsClient())
        {
            informationText = FormatInfoString(m_playersStatisticList[indexOfHumanStatistic]);
            SyncPlayerStatisticWithInfoList();
            CalcSizeCoefs();
            return;
        }

        HUDStars hudStarsCopy = new HUDStars(m_HUDStars);
        hudStarsCopy.Init(m_atlas);

        Transform headTransform = human.TagHead;
        HumanInformation humanInformation = new HumanInformation(headTransform, hudStarsCopy, informationText);
        m_humanInformationList.Insert(indexOfHumanStatistic, humanInformation);
        CalcSizeCoefs();
    }
    
    public void OnCharacterDeregistred(Character character)
    {
    }

    /// <summary>
    /// Sets the leader flag on the entry at the lobby index, which makes Draw and Tick process that
    /// entry's stars.
    /// </summary>
    private void OnLeaderUpdate(int characterID, bool isLeader)
    {
        int playerIndex = MultiPlayerManager.Instance.GetCurSession().GetLobby().GetPlayerIndex(characterID);
        HumanInformation humanInformation = m_humanInformationList[playerIndex];
        humanInformation.IsLeader = isLeader;
        if (!IsLocal(characterID))
        {
            return;
        }
    }

    /// <summary>
    /// When the count reaches the total number of star slots, the entry is flagged as the winner
    /// and listens for the end of the win animation. Example: with 3 slots, a starsCount of 3 sets
    /// IsWin, so the stars show even if that player is not the leader.
    /// </summary>
    private void OnStarsUpdated(int playerID, int starsCount, int oldStars)
    {
        int playerIndex = MultiPlayerManager.Instance.GetCurSession().GetLobby().GetPlayerIndex(playerID);
        var playerStars = m_humanInformationList[playerIndex].Stars;
        playerStars.UpdateStars(starsCount);
        if (starsCount == m_HUDStars.QuantityStars)
        {
            m_humanInformationList[playerIndex].Stars.EventWinAnimationEnded += OnWinAnimationEnded;
            m_humanInformationList[playerIndex].IsWin = true;
        }
    }

    /// <summary>
    /// Unsubscribes and clears the win flag on the winning entry, the one whose win animation ended.
    /// </summary>
    private void OnWinAnimationEnded()
    {
        // The event carries no index, so the entry is found by its flag; FindIndex returns the
        // first flagged entry.
        int winnerIndex = m_humanInformationList.FindIndex(info => info.IsWin);
        m_humanInformationList[winnerIndex].Stars.EventWinAnimationEnded -= OnWinAnimationEnded;
        m_humanInformationList[winnerIndex].IsWin = false;
    }

    private bool IsLocal(int playerId)
    {
        return MultiPlayerManager.Instance.Connection.LocalId == playerId;
    }

    /// <summary>
    /// Compares by reference with the manager's current player.
    /// </summary>
    private bool IsPlayer(CharacterHuman human)
    {
        return CharacterManager.Instance.GetPlayer() == human;
    }

    /// <summary>
    /// For each living human whose head is on screen, a GUI group is opened at the head. The local
    /// player gets only the stars; other humans also get the wreath and the info label.
    /// </summary>
    public void Draw()
    {
        for (int i = 0; i < m_charactersList.Count; ++i)
        {
            CharacterHuman human = m_charactersList[i];
            if (human.GetHealth().IsDead())
            {
                continue;
            }

            Transform headTransform = m_humanInformationList[i].HeadTransform;
            if(headTransform == null)
            {
                // The next line falls back to the head tag on the human itself.
                Assert.Throw("Invalid getting head transform!");
                headTransform = human.TagHead;
            }
            Vector2 screenPoint = CameraManager.Instance.GetMainCamera().WorldToScreenPoint(headTransform.position);
            if (CameraManager.Instance.ObjectIsInvisible(headTransform.position))
            {
                continue;
            }
            float sizeCoef = m_sizeCoefsList[i];
            // Unity screen y grows upward and GUI y grows downward, hence Screen.height minus the
            // point. The vertical offset depends on the factor: with m_rect.y of -40, a height of
            // 60 and a factor of 0.5 it is -20 - 30 = -50, while a factor of 1 gives just -40.
            m_groupRect.Set(screenPoint.x + m_rect.x, Screen.height - screenPoint.y + m_rect.y * sizeCoef - m_rect.height * (1.0f - sizeCoef), m_rect.width, m_rect.height);
            GUI.BeginGroup(m_groupRect);

            PlayerStatisticPVP humanStatistic = m_playersStatisticList[i];
            HumanInformation humanInformation = m_humanInformationList[i];
            if (humanInformation.IsLeader || humanInformation.IsWin)
            {
                humanInformation.Stars.Draw();
            }

            if (IsPlayer(human))
            {
                GUI.EndGroup();
                continue;
            }

            // The wreath and the number appear only from 2 fame points upward.
            if (humanStatistic.FamePoints > 1)
            {
                m_famePointsLabel.SetText(humanStatistic.FamePoints.ToString());
                m_wreathTexture.Draw();
                m_famePointsLabel.Draw();
            }

            m_informationLabel.SetText(humanInformation.TextInfo);
            m_informationLabel.Draw();
            
            GUI.EndGroup();
        }
    }

    /// <summary>
    /// Outside real-time multiplayer mode nothing ticks, and the size factors keep their last
    /// values.
    /// </summary>
    public void Tick()
    {
        if (!GameManager.Instance.IsMPRealTimeMode())
        {
            return;
        }

        for (int i = 0; i < m_charactersList.Count; ++i)
        {
            CharacterHuman human = m_charactersList[i];
            HumanInformation humanInformation = m_humanInformationList[i];
            if (human.GetHealth().IsDead())
            {
                continue;
            }
            
            if (humanInformation.IsLeader || humanInformation.IsWin)
            {
                humanInformation.Stars.Tick();
            }
        }
        // Recomputed every tick so that the offsets follow camera and character movement.
        CalcSizeCoefs();
    }

    /// <summary>
    /// Each factor is the player's camera distance divided by the human's camera distance, both
    /// reduced by the near clip distance. Example: player 10, human 20 and near clip 0.3 give 9.7 /
    /// 19.7 ≈ 0.49, so farther humans get a smaller factor.
    /// </summary>
    private void CalcSizeCoefs()
    {
        Camera camera = CameraManager.Instance.GetMainCamera();
        Vector3 playerPosition = CharacterManager.Instance.GetPlayer().GetTransform().position;
        float playerDist = (camera.transform.position - playerPosition).magnitude;
        playerDist -= camera.nearClipPlane;

        m_sizeCoefsList.Clear();
        foreach (CharacterHuman human in m_charactersList)
        {
            float sizeCoef;
            // While the local player has another human locked, every factor is 1.
            if (m_lokedHuman)
            {
                sizeCoef = 1.0f;
            }
            else
            {
                float humanDist = (camera.transform.position - human.GetPosition()).magnitude;
                humanDist -= camera.nearClipPlane;
                sizeCoef = playerDist / humanDist;
            }
            m_sizeCoefsList.Add(sizeCoef);
        }
    }

    private void ChangeHUDElementsRectsRevealHeadPos(float sizeCoef, Vector2 headScreenPoint)
    {
        m_recalcHUDElementRect = m_informationLabel.GetRect();

        m_infoLaberRect.width *= sizeCoef;
        m_infoLaberRect.height *= sizeCoef;
        m_informationLabel.SetRect(m_recalcHUDElementRect);
        m_informationLabel.CalcFixedFont();
    }

    #region HumanInformation

    /// <summary>
    /// Display state for one human: the head anchor, a private HUDStars copy, the label text, and
    /// the leader and winner flags that decide whether its stars are drawn and ticked.
    /// </summary>
    private class HumanInformation
    {
        public HumanInformation(Transform headTransform, HUDStars hudStars, string infoText) { m_headTransform = headTransform; m_hudStars = hudStars; m_infoText = infoText; }

        public bool IsLeader { get { return m_isLeader; } set { m_isLeader = value; } }
        public string TextInfo { get { return m_infoText; } set { m_infoText = value; } }
        public HUDStars Stars { get { return m_hudStars; } set { m_hudStars = value; } }
        public bool IsWin { get { return m_isWin; } set { m_isWin = value; } }
        public Transform HeadTransform { get { return m_headTransform; } set { m_headTransform = value; } }

        #region Fields

        private bool m_isWin;

        private HUDStars m_hudStars;
        private bool m_isLeader;
        private string m_infoText = string.Empty;
        private Transform m_headTransform;
        
        #endregion
    }
    #endregion

    /// <summary>
    /// Inspector offset and size of the GUI group drawn at each head; Init converts it to screen
    /// units.
    /// </summary>
    [SerializeField]
    private Rect m_rect = new Rect();

    [SerializeField]
    private HUDLabel m_famePointsLabel = new HUDLabel();

    [SerializeField]
    private HUDLabelWithShadow m_informationLabel = new HUDLabelWithShadow();
    
    [SerializeField]
    private HUDTexture m_wreathTexture = new HUDTexture();

    /// <summary>
    /// Template only. Each entry draws its own copy made from it, and OnStarsUpdated reads its slot
    /// count.
    /// </summary>
    [SerializeField]
    private HUDStars m_HUDStars = new HUDStars();

    /// <summary>
    /// Set while the local player has another human locked.
    /// </summary>
    private CharacterHuman m_lokedHuman;

    /// <summary>
    /// Index order must match m_playersStatisticList, m_sizeCoefsList and m_humanInformationList.
    /// </summary>
    private List<CharacterHuman> m_charactersList ;
    private List<PlayerStatisticPVP> m_playersStatisticList;
    private List<float> m_sizeCoefsList;
    private List<HumanInformation> m_humanInformationList = new List<HumanInformation>();

    private LobbyPvP m_lobbyPvP;
    private Rect m_groupRect;

    private float multyCoef;
    private Rect m_recalcHUDElementRect;
    private Rect m_infoLaberRect;
    private Atlas m_atlas;
    
    /// <summary>
    /// Set in Init from the translated level label.
    /// </summary>
    private string m_infoLabelText;
}
