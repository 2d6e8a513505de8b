/*
 * PvP client session that adds inactivity kicking and death handling to the shared client flow.
 * The descriptor supplies the player cap, scene, inactivity and kick times, and the fight delay.
 * KickManager starts at GameBegin, is ticked from Tick, restarts when the local player dies, and
 * is stopped at GameEnd only if still running. Pending SceneHelper Host actions are cancelled in
 * both GameEnd and DeInit.
 */
using SM_NetworkCore;
using UnityEngine;
using LORROTEC.MultiplayerCommands;


public class MultiPlayerSessionClientPvP : MultiPlayerSessionClient
{
    MultiPlayerSessionPvPDesc m_pvpDesc;

    /// <summary>
    /// Copies the descriptor's player cap into the base field that GetMaxPlayersCount reads.
    /// </summary>
    public MultiPlayerSessionClientPvP(MultiPlayerSessionPvPDesc desc, HostInfo serverHostData) : base(serverHostData)
    {
        m_maxPlayerCount = desc.GetMaxPlayersCount();
        m_pvpDesc = desc;
        m_lobby = new LobbyPvP();
    }

    public override string GetCurLevelName()
    {
        return m_pvpDesc.GetScene(ArenaType);
    }

    #region Inherited

    public override void Init()
    {
        base.Init();
    }

    public override void DeInit()
    {
        SingletonGameObject<SceneHelper>.Instance.CancelNotRepeatedActionsByType(SceneHelper.ActionType.Host);
        base.DeInit();
    }

    public override void GameBegin()
    {
        base.GameBegin();
        SingletonGameObject<KickManager>.Instance.StartKicking(m_pvpDesc.GetInactiveTime(), m_pvpDesc.GetKickTime());

        SingletonManual<CharacterManager>.Instance.EventCharacterDeath += OnPlayerDeath;
    }

    public override void GameEnd()
    {
        SingletonManual<CharacterManager>.Instance.EventCharacterDeath -= OnPlayerDeath;
        SingletonGameObject<SceneHelper>.Instance.CancelNotRepeatedActionsByType(SceneHelper.ActionType.Host);

        if (SingletonGameObject<KickManager>.Instance.IsStarted())
        {
            SingletonGameObject<KickManager>.Instance.StopKicking();
        }

        base.GameEnd();
    }

    public override void Tick()
    {
        base.Tick();
        SingletonGameObject<KickManager>.Instance.Tick();
    }

    #endregion

    /// <summary>
    /// Acts only when the victim is the local player: it closes an open pause menu, shows the PvP
    /// panels with the fight delay, and restarts the kick timer.
    /// </summary>
    void OnPlayerDeath(Character current, CharacterDeadInfo deathInfo)
    {
        PlayerInfo playerInfo = GetPlayerInfo(deathInfo.m_victim as CharacterHuman);
        
        if (MultiplayerHelper.IsLocal(playerInfo))
        {
            if (SingletonManual<HudManager>.Instance.m_pauseMenu.IsEnabled())
            {
                SingletonManual<HudManager>.Instance.m_pauseMenu.Disable();
            }

            SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.HUDPvPMode.ShowPanels(true, m_pvpDesc.GetTimeToFight());
            SingletonGameObject<KickManager>.Instance.StartKicking(m_pvpDesc.GetInactiveTime(), m_pvpDesc.GetKickTime());
        }
    }
}
