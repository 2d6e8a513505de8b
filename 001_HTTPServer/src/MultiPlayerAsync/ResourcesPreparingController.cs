/*
 * Prepares one player's respawn from a prepare-resources command. Init stores the respawn data in
 * the lobby, hides the character's dead mode, marks the player PreparingStart and starts an
 * asynchronous respawn at the indexed point. When that point raises its spawn event, a
 * resources-prepared command naming the player goes to the host and the controller completes, and
 * DeInit drops the subscription.
 */
using LORROTEC.MultiplayerCommands;
using UnityEngine;
using SM_NetworkCore;

namespace MultiPlayerAsync
{
  //Этот контроллер ожидает пока игрок будет готов спавниться
  public class ResourcesPreparingController : AsyncController
  {
    private RespawnData RespawnData { get; set; }
    private RespawnPoint RespawnPoint { get; set; }
    private int PlayerId { get; set; }

    public ResourcesPreparingController(CmdPrepareResourcesDesc desc)
    {
      PlayerId = desc.RespawnData.m_playerId;
      RespawnData = desc.RespawnData;
    }

    public override void Init()
    {
      base.Init();

      MultiPlayerSessionBase curSession = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();
      curSession.GetLobby().SetRespawnData(PlayerId, RespawnData);

      CharacterHuman humanCharacter = curSession.GetHumanById(PlayerId);
      humanCharacter.GetLocomotion().GetModeDead().ForceHide();
      PlayerInfo player = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby().GetPlayerInfo(PlayerId);
      player.CurrentGameSate = PlayerInfo.GameState.PreparingStart;

      RespawnPoint = MultiplayerHelper.GetRespawnPoint(RespawnData.m_respawnPointIndex);
      // Reserves a block of three weapon UIDs for this spawn: if LastWeaponUID is 10, the point
      // starts at 10 and the next spawn starts at 13.
      RespawnPoint.MPPoint.StartWeaponUID = SingletonManual<WeaponManager>.Instance.LastWeaponUID;
      SingletonManual<WeaponManager>.Instance.LastWeaponUID += 3;

      // Subscribed before MakeRespawnAsync, so a spawn that is reported during that call is still
      // caught.
      RespawnPoint.EventCharacterSpawn += OnCharacterSpawn;
      RespawnPoint.MPPoint.Character = humanCharacter;
      RespawnPoint.MPPoint.RespawnData = RespawnData;
      RespawnPoint.MPPoint.NeedEquip = true;

      RespawnPoint.MakeRespawnAsync();
    }

    public override void DeInit()
    {
      base.DeInit();
      RespawnPoint.EventCharacterSpawn -= OnCharacterSpawn;
    }

    private void OnCharacterSpawn(RespawnPoint point, Character character)
    {
      CmdResourcesPreparedDesc desc = CmdDesc.Get<CmdResourcesPreparedDesc>();
      desc.ForPlayerID = PlayerId;
      SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(desc, CmdSendMode.ToHost);

      Complete = true;
    }
  }
}
