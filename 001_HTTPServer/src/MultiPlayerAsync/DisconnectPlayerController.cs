/*
 * Removes a disconnecting player from the session. A playing character that is neither in a dead
 * wait-or-playing state nor lying, or was last hit by a grenade explosion, is removed at once
 * inside Init. Otherwise the character is killed if alive. Tick then waits until every other
 * online peer reports CmdMoveDownComplete for this player, or leaves, and only then removes and
 * deregisters the player. On the host, a timer started by the server's own report kicks peers that
 * are still silent.
 */
using System.Collections.Generic;
using System.Linq;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

namespace MultiPlayerAsync
{
    public class DisconnectPlayerController : AsyncController
    {
        /// <summary>
        /// Must be set before the controller is added, since AddAsyncController calls Init at once
        /// and Init reads it.
        /// </summary>
        public int PlayerId { get; set; }

        public DisconnectPlayerController()
        { }

        public override void Init()
        {
            base.Init();

            MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
            PlayerInfo pInfo = manager.GetCurSession().GetLobby().GetPlayerInfo(PlayerId);
           
            CharacterHuman character = manager.GetCurSession().GetHumanById(PlayerId);
            if (pInfo.CurrentGameSate == PlayerInfo.GameState.Playing)
            {
                // && binds tighter than ||, so the grenade check alone is enough to take the
                // immediate path.
                if (!character.GetLocomotion().GetModeDead().IsWaitOrPlaying() && !character.GetLocomotion().GetModeDead().IsLying() ||
                    character.GetReceivePunch().m_type == PunchType.GrenadeExplosion)
                {
                    pInfo.CurrentGameSate = PlayerInfo.GameState.WaitForDie;
                   
                    SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby().RemovePlayer(PlayerId);
                    SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().DeregisterUser(PlayerId);

                    // Completing inside Init means the container never keeps this controller.
                    Complete = true;
                    return;
                }
            }

            pInfo.CurrentGameSate = PlayerInfo.GameState.WaitForDie;

            manager.GetCurSession().GetLobby().EventPlayerRemoved += OnPlayerRemoved;
            CmdMoveDownComplete.EventMoveDownCompleted += OnMoveDownCompleted;
            // float.MaxValue keeps the kick timer idle until OnMoveDownCompleted arms it.
            m_timerForceDsiconnect = float.MaxValue;
            
            foreach (PlayerInfo info in manager.GetCurSession().GetLobby().Players)
            {                
                // pInfo is already WaitForDie, so when Players holds that same object the leaving
                // player is not among those waited for.
                if (info.CurrentState == PlayerInfo.State.Online && info.CurrentGameSate != PlayerInfo.GameState.WaitForDie)
                    m_removedPlayers.Add(info.Id, false);
            }
            
            if (character.GetHealth().IsAlive())
            {
                Punchable.PunchInfo hit = new Punchable.PunchInfo();
                hit.m_valid = true;
                hit.m_type = PunchType.Falling;
                // The damage equals the whole health pool, max plus extra.
                hit.m_damageDone = character.GetHealth().GetMaxHealth() + character.GetHealth().GetExtraHealth();
                hit.m_enemy = character;
                hit.m_weapon = character.GetWeaponMain();

                character.TakeHit(hit, false);
            }
        }

        public override void Tick()
        {
            base.Tick();

            // An empty dictionary passes All, so with no peers to wait for this completes on the
            // first tick.
            if (m_removedPlayers.All(c => c.Value == true))
            {
                MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
                manager.GetCurSession().GetLobby().EventPlayerRemoved -= OnPlayerRemoved;

                manager.GetCurSession().GetLobby().RemovePlayer(PlayerId);
                manager.GetCurSession().DeregisterUser(PlayerId);

                Complete = true;
            }

            m_timerForceDsiconnect -= UnityEngine.Time.deltaTime;
            if (m_timerForceDsiconnect < 0.0f)
            {
                // Reset to MaxValue so stragglers are kicked only once. A kicked peer that the
                // lobby then removes drops out through OnPlayerRemoved.
                m_timerForceDsiconnect = float.MaxValue;
                foreach (KeyValuePair<int, bool> kvp in m_removedPlayers)
                {
                    if (!kvp.Value)
                        SingletonGameObject<MultiPlayerManager>.Instance.Connection.Kick(kvp.Key);
                }
            }
        }

        void OnMoveDownCompleted(int who, int whom)
        {
            if (whom != PlayerId)
                return;

            m_removedPlayers[who] = true;

            // Only the host arms the timer, and only on the server's own report. With a
            // DisconnectPlayerTimeout of 5, stragglers are kicked about 5 seconds later.
            if (SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
                return;

            if (SingletonGameObject<MultiPlayerManager>.Instance.Connection.ServerId == who)
                m_timerForceDsiconnect = SingletonGameObject<MultiPlayerManager>.Instance.PvPDesc.DisconnectPlayerTimeout;
        }

        void OnPlayerRemoved(PlayerInfo playerInfo)
        {
            if (m_removedPlayers.ContainsKey(playerInfo.Id))
                m_removedPlayers.Remove(playerInfo.Id);
        }

        Dictionary<int, bool> m_removedPlayers = new Dictionary<int, bool>();
        float m_timerForceDsiconnect;
    }
}
