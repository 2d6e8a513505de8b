/*
 * Spawns one joining player through a three-stage state machine driven by Tick. It picks a random
 * free respawn point and sends a prepare-resources command to the other peers. It then waits until
 * each peer has answered through CmdResourcesPrepared or has been kicked after the timeout. Next
 * it sends the respawn command and plays the door actions at that point. When the doors finish,
 * the player is marked in game and the controller completes; it also completes early if that
 * player leaves the lobby.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

namespace MultiPlayerAsync
{
    public class AddPlayerController : AsyncController
    {
        /// <summary>
        /// Raised with the same description right after it is sent to the other peers.
        /// </summary>
        public static event Action<CmdPrepareResourcesDesc> EventSendCmdPrepareResources;

        public AddPlayerController(RespawnData respawnData, float preparesResourceTimeout)
        {
            RespawnData = respawnData;
            PlayerId = RespawnData.m_playerId;
            RespawnPoint = -1;
            m_prepareResourcesTimeout = preparesResourceTimeout;
            
        }

        public override void Init()
        {
            base.Init();
            m_state = SpawnState.WaitForRespawnPoint;
            // Removed once every peer has loaded. Until then, a leaving peer stops being waited
            // for, and the joining player leaving ends the controller.
            SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby().EventPlayerRemoved += OnPlayerRemoved;
        }

        public override void Tick()
        {
            base.Tick();

            switch (m_state)
            {
                case SpawnState.WaitForRespawnPoint:

                    // Retried on every tick until a point frees up, because FindBestPoint returns
                    // -1 while all points are occupied.
                    RespawnPoint = FindBestPoint();
                    if (RespawnPoint != -1)
                    {
                        m_state = SpawnState.WaitForAllLoaded;
                        CmdResourcesPrepared.EventExecute += OnCmdResourcesPrepared;
                        MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
                        CmdPrepareResourcesDesc desc = CmdDesc.Get<CmdPrepareResourcesDesc>();
                        // The chosen index is written into RespawnData before desc copies it, so
                        // the command and this controller name the same point.
                        RespawnData respawnData = RespawnData;
                        respawnData.m_respawnPointIndex = (byte)RespawnPoint;
                        RespawnData = respawnData;
                        desc.RespawnData = RespawnData;

                        RespawnPoint respawnPoint = MultiplayerHelper.GetRespawnPoint(RespawnPoint);
                        CharacterHuman character = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetHumanById(PlayerId);
                        // Respawn.Character is the field FindBestPoint tests for null, so this
                        // point no longer counts as free in later searches.
                        respawnPoint.Respawn.Character = character;

                        // Only peers present now are waited for, the host too (it prepares its
                        // own copy below); peers that join later are not added.
                        List<int> players = manager.GetPlayers(CmdSendMode.AllExceptMe);
                        // One entry per current peer, not yet loaded and with its timer at zero;
                        // the All check below waits on exactly these keys.
                        players.ForEach(c => m_loadedPlayers.Add(c, false));
                        players.ForEach(c => m_playersTimers.Add(c, 0.0f));

                        manager.SendCmd(desc, CmdSendMode.Others);
                        EventSendCmdPrepareResources.SafeInvoke(desc);
                        manager.GetCurSession().AsyncContainer.AddAsyncController(new ResourcesPreparingController(desc));
                    }

                    break;

                case SpawnState.WaitForAllLoaded:

                    // With no other peers the dictionary is empty and All is true, so spawning
                    // goes ahead on the first tick in this state.
                    if (m_loadedPlayers.All(c => c.Value == true))
                    {
                        m_state = SpawnState.WaitForExitFromDoors;
                        SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby().EventPlayerRemoved -= OnPlayerRemoved;
                        
                        CmdRespawnDesc Respawndesc = CmdDesc.Get<CmdRespawnDesc>();
                        Respawndesc.RespawnPointIndex = (byte)RespawnPoint;
                        SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(Respawndesc, CmdSendMode.Others);

                        RespawnPoint respawnPoint = MultiplayerHelper.GetRespawnPoint(RespawnPoint);
                        respawnPoint.MPPoint.EventMPEndActions += OnCharacterExitFromDoors;
                        respawnPoint.MPPoint.StartActions();
                    }

                    // This loop still runs on the tick that leaves this state. Keys that
                    // OnCmdResourcesPrepared adds for senders outside the first list have no
                    // timer, hence the ContainsKey skip.
                    foreach (int index in m_loadedPlayers.Keys)
                    {
                        if (!m_playersTimers.ContainsKey(index))
                            continue;
                        m_playersTimers[index] += UnityEngine.Time.deltaTime;
                        if (!m_loadedPlayers[index] && m_playersTimers[index] > m_prepareResourcesTimeout)
                        {
                            // float.MinValue plus frame times stays far below any timeout, so each
                            // peer is kicked only once. For example, with a 10 s timeout at 60
                            // frames per second, a silent peer is kicked after about 600 ticks.
                            m_playersTimers[index] = float.MinValue;
                            SingletonGameObject<MultiPlayerManager>.Instance.Connection.Kick(index);
                            // Completes the controller only when the kicked peer is the joining
                            // player itself.
                            CheckRemovedPlayer(index);
                        }
                    }

                    break;

                case SpawnState.WaitForExitFromDoors: break;
            }
        }
        public override void DeInit()
        {
            CmdResourcesPrepared.EventExecute -= OnCmdResourcesPrepared;
            base.DeInit();
        }
        
        void OnCharacterExitFromDoors(MPRespawn rp)
        {
            rp.EventMPEndActions -= OnCharacterExitFromDoors;
            CmdPlayerStartDesc desc = CmdDesc.Get<CmdPlayerStartDesc>();
            desc.PlayerId = PlayerId;
            SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(desc, CmdSendMode.Others);
            rp.FinishActions(true);
            SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby().GetPlayerInfo(PlayerId).CurrentGameSate = PlayerInfo.GameState.InGame;
            Complete = true;
        }

        void OnCmdResourcesPrepared(CmdResourcesPreparedDesc desc)
        {
            if (desc.ForPlayerID != PlayerId)
                return;

            // The indexer adds a missing sender as true, so an unexpected sender never holds up
            // the All check.
            m_loadedPlayers[desc.From] = true;
        }

        int FindBestPoint()
        {
            // Only the first spawn group is searched; First throws if there are no groups.
            RespawnPoint[] point = SingletonManual<ScenarioManager>.Instance.RespawnGroups.GetSpawnGroups().First().RespawnPoints.ToArray();

            List<int> freeRPointIndices = new List<int>();
            for (int index = 0; index < point.Length; index++)
            {
                if (point[index].Respawn.Character == null)
                    freeRPointIndices.Add(index);
            }

            if (freeRPointIndices.Count == 0)
                return -1;

            // Unity's integer Random.Range excludes its maximum. With free points [0, 2, 3],
            // Range(0, 3) gives 0, 1 or 2, which selects point 0, 2 or 3.
            return freeRPointIndices[UnityEngine.Random.Range(0, freeRPointIndices.Count)];
        }

        void OnPlayerRemoved(PlayerInfo playerInfo)
        {
            CheckRemovedPlayer(playerInfo.Id);

            // Dropping the peer's entries lets the All check pass without it.
            if (m_loadedPlayers.ContainsKey(playerInfo.Id))
                m_loadedPlayers.Remove(playerInfo.Id);

            if (m_playersTimers.ContainsKey(playerInfo.Id))
                m_playersTimers.Remove(playerInfo.Id);
        }

        void CheckRemovedPlayer(int playerId)
        {
            if (PlayerId == playerId)
            {
                // Only a chosen point is touched; before one is found, RespawnPoint is still -1.
                if (RespawnPoint != -1)
                {
                    RespawnPoint respawnPoint = MultiplayerHelper.GetRespawnPoint(RespawnPoint);
                    respawnPoint.MPPoint.Character = null;
                }
                Complete = true;
            }
        }

        int PlayerId { get; set; }
        int RespawnPoint { get; set; }
        RespawnData RespawnData { get; set; }

        Dictionary<int, bool> m_loadedPlayers = new Dictionary<int, bool>();
        Dictionary<int, float> m_playersTimers = new Dictionary<int, float>();

        SpawnState m_state;
        float m_prepareResourcesTimeout;

        enum SpawnState
        {
            None,
            WaitForRespawnPoint,
            WaitForAllLoaded,
            WaitForExitFromDoors
        }
    }
}
