using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

namespace MultiPlayerAsync {
  //Этот контроллер ожидает пока игрок загрузит уровень и готов начать игру
  public class LevelLoadingController : AsyncController {
    private int PlayerId { get; set; }
    private bool LevelLoaded { get; set; }
    private Dictionary<int, bool> ResourcePreparing;
    float m_timeout;

    public LevelLoadingController(int playerId) {
      PlayerId = playerId;
      LevelLoaded = false;
      ResourcePreparing = new Dictionary<int, bool>();
    }

    public override void Init() {
      base.Init();

      MultiPlayerManager mpManager = SingletonGameObject<MultiPlayerManager>.Instance;
      CmdLevelLoaded.EventExecute += OnCmdLevelLoaded;
      CmdResourcesPrepared.EventExecute += OnCmdResourcesPrepared;
      AddPlayerController.EventSendCmdPrepareResources += OnSendCmdPrepareResources;

      CmdStartLoadingDesc startLoading = CmdDesc.Get<CmdStartLoadingDesc>();
      startLoading.ArenaType = mpManager.GetCurSession().ArenaType;
      mpManager.SendCmd(startLoading, PlayerId);

      // The timeout is counted in seconds from here, after the start-loading command has gone out,
      // because Tick subtracts Time.deltaTime.
      m_timeout = mpManager.PvPDesc.LoadLevelTimeout;
    }

    public override void DeInit() {
      CmdLevelLoaded.EventExecute -= OnCmdLevelLoaded;
      CmdResourcesPrepared.EventExecute -= OnCmdResourcesPrepared;
      AddPlayerController.EventSendCmdPrepareResources -= OnSendCmdPrepareResources;
      base.DeInit();
    }

    /*
     * Пытаемся завершить работу этого контролера. Просим клиента сделать начать боевку.
     */
    private void TryComplete() {
      // All() is true on an empty dictionary, so if no prepare request was forwarded, the level
      // load alone lets this proceed.
      if (LevelLoaded == false||ResourcePreparing.All(c => c.Value)==false)
        return;

      MultiPlayerSessionBase curSession = MultiPlayerManager.Instance.GetCurSession();
      LobbyBase lobby = curSession.GetLobby();
      PlayerInfo sender = lobby.GetPlayerInfo(PlayerId);
      sender.CurrentState = PlayerInfo.State.Playing;//Нужно для того чтобы GetAlivePlayers возвращал клиникса
      sender.CurrentGameSate = PlayerInfo.GameState.Normal;

      CmdStartGameDesc cmdStartGame = CmdDesc.Get<CmdStartGameDesc>();

      cmdStartGame.PlayersRespawnData.Clear(); //workaround - в какой-то момент данные о респавнах для всех игроков могли добавиться дважды. пока лучшего решения не видно

      //Собираем информацию о заспавленных игроках
      foreach (PlayerInfo alivePlayer in lobby.Players) {
        RespawnData respawnData = lobby.GetRespawnData(alivePlayer.Id);
        respawnData.m_playerId = alivePlayer.Id;

        Character humanCharacter = curSession.GetHumanById(alivePlayer.Id);

        respawnData.m_currentHealth = humanCharacter.GetHealth().GetCurrentHealth();

        respawnData.m_needApplyLastRecievedPunch = false;
        // A knocked-down character needs its last punch and its rotation sent so the joining
        // client can show the same knockdown. Otherwise the flag stays false.
        if (humanCharacter.GetReceivePunch().m_type == PunchType.ST_KnockDown)
        {
            respawnData.m_needApplyLastRecievedPunch = true;
            respawnData.m_lastRecievedPunch = new PunchInfo();
            respawnData.m_lastRecievedPunch.CopyFrom(humanCharacter.GetReceivePunch());
            respawnData.m_lastRecievedPunch.Valid = true;
            respawnData.m_rotation = humanCharacter.GetRotation();
        }

        // We need this info because if this character defend from attack from opponent 
        // and CmdStartGame will be received until character  switch to state Defence from state AttackToDefence
        // after end state Defence it will  - WaitPunch and then  - AttackImmediately.
        // So corresponding logic should be run after defence state
        if (humanCharacter.GetStateController().IsRunToTarget)
        {
          respawnData.m_targetCharacterId = curSession.GetHumanId(humanCharacter.GetStateController().TargetOpp.GetCharacter() as CharacterHuman);
        }
        else
        {
          // -1 marks "no target" for a character that is not running at an opponent.
          respawnData.m_targetCharacterId = -1;
        }

        // Non-human characters get an empty list, so the field is never left unset.
        respawnData.m_activeActions = new List<byte>();
        if (humanCharacter.IsHuman())
        {
          respawnData.m_activeActions = (humanCharacter.GetStateController() as CharacterStateControllerHuman).GetActiveStates();
        }

        cmdStartGame.PlayersRespawnData.Add(respawnData);
      }

      //Информация о вооружении
      cmdStartGame.WeaponsInfo.Clear();
      cmdStartGame.WeaponsInfo.AddRange(SingletonManual<WeaponManager>.Instance.GetWeaponsInfo());

      //Информация о штуках, которые можно запихнуть в наше тело
      cmdStartGame.PotionsInfo.Clear();
      cmdStartGame.PotionsInfo.AddRange(SingletonManual<PotionManager>.Instance.GetPotionsInfo());

      //Информация о кнопках
      cmdStartGame.ButtonsInfo.Clear();
      cmdStartGame.ButtonsInfo.AddRange(SingletonManual<ButtonManager>.Instance.GetButtonsInfo());

      //Информация о ловушках
      cmdStartGame.TrapsInfo.Clear();
      cmdStartGame.TrapsInfo.AddRange(SingletonManual<TrapManager>.Instance.GetTrapsInfo());

      cmdStartGame.BindedInfo.Clear();
      cmdStartGame.BindedInfo.AddRange(SingletonManual<TrapManager>.Instance.GetBindedInfo());

      //Информация о драконе
      cmdStartGame.TrapsVictimsInfo.Clear();
      cmdStartGame.TrapsVictimsInfo.AddRange(SingletonManual<TrapManager>.Instance.GetCatchedInfo());

      cmdStartGame.PlayerProgresses.Clear();
      cmdStartGame.PlayerProgresses.AddRange(curSession.GetPlayerProgresses());

      // Sending the counter lets the joining client continue weapon UIDs from the host's value.
      cmdStartGame.LastWeaponUID = SingletonManual<WeaponManager>.Instance.LastWeaponUID;

      MultiPlayerManager.Instance.SendCmd(cmdStartGame, PlayerId);

      // Complete is set only after the start command has been sent.
      Complete = true;
    }

    /*
     * Пришел этот коммант, - засчитываем, что игрок загрузил уровень.
     */
    void OnCmdLevelLoaded(CmdLevelLoadedDesc desc) {
      // CmdLevelLoaded.EventExecute is a static event shared by every loading controller, so
      // replies from other players must be ignored.
      if (desc.From != PlayerId)
        return;

      LevelLoaded = true;

      TryComplete();
    }

    public override void Tick() {
      m_timeout -= Time.deltaTime;
      if (m_timeout < 0.0f) {
        // Setting the timeout to MaxValue makes the kick fire once instead of on every later tick.
        m_timeout = float.MaxValue;
        MultiPlayerManager.Instance.Connection.Kick(PlayerId);
      }
    }

    void OnCmdResourcesPrepared(CmdResourcesPreparedDesc desc) {
      if (desc.From != PlayerId)
        return;
      // Entries are keyed by the player being respawned, not by the sender. This matches the key
      // set when the prepare command was forwarded.
      ResourcePreparing[desc.ForPlayerID] = true;
      TryComplete();
    }

    void OnSendCmdPrepareResources(CmdPrepareResourcesDesc desc) {
      SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(desc, PlayerId);
      // Marking the entry false makes TryComplete wait until this client answers with
      // CmdResourcesPrepared for the same player.
      ResourcePreparing[desc.RespawnData.m_playerId] = false;
    }
  }
}
