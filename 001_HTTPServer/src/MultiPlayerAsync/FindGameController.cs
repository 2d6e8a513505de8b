/*
 * Finds a multiplayer game through the master server client and completes with a GameFoundResult.
 * Init configures and starts the client from the manager's master server settings. Client and
 * game-queue callbacks only enqueue closures, and Tick runs them after updating the client, so
 * state changes happen inside Tick. After start, Tick requests a game, retries 0.5 s after each
 * not-found answer, pings any host list received and then asks for a game by those pings. Found,
 * old-version and connection-error answers, or Cancel, set Complete, and DeInit stops the client
 * and unsubscribes.
 */
#define DEBUG_FIND_HOST_CONTROLLER

using System;
using System.Collections.Generic;
using System.Linq;
using LORROTEC.MultiplayerCommands;
using SM_MasterServer;
using SM_NetworkCore;

namespace MultiPlayerAsync
{
    public class FindGameController : AsyncController
    {
        public enum GameFoundResult
        {
            Found,
            NotFound,
            OldVersion,
            ConnectionError
        }

        /// <summary>
        /// Truncated to whole seconds, so 2.9 s of waiting reads as 2. It grows only while a search
        /// is active.
        /// </summary>
        public int CurWaitTime { get { return (int)m_curWaitTime; } }

        /// <summary>
        /// The longest wait, in seconds, for host pings before asking for a game by ping. It is 3
        /// by default and, in milliseconds, is also the value reported for hosts whose ping has not
        /// finished.
        /// </summary>
        public float PingTime { get; set; }

        /// <summary>
        /// Until a result is set this holds the enum's default, Found, so it is meaningful only
        /// once Complete is true.
        /// </summary>
        public GameFoundResult GameFound { get; private set; }

        public bool HostsFound { get; private set; }

        public IGHostInfo HostInfo { get; private set; }

        /// <summary>
        /// Raised from Init when the client fails to start, so it must be assigned before the
        /// controller is added to a container.
        /// </summary>
        public Action EventErrorStartingMasterServerClient;
        public Action EventMasterServerClientConnectionLost;

        Queue<Action> m_executeInMainThread = new Queue<Action>();
        /// <summary>
        /// One ping per host address from the latest host list; each new list replaces the whole
        /// table.
        /// </summary>
        Dictionary<IpAddres, Ping> m_pingData = new Dictionary<IpAddres, Ping>();

        MultiPlayerManager m_mpManager;

        float m_curWaitTime;

        float m_curPingTime;

        bool m_needRequest;

        float m_timeToRequest = -1.0f;

        bool m_findGame;

        public FindGameController()
        {
            PingTime = 3.0f;
        }

        [System.Diagnostics.Conditional("DEBUG_FIND_HOST_CONTROLLER")]
        [System.Diagnostics.DebuggerStepThrough]
        static void Log(string msg)
        {
        }

        public override void Init()
        {
            base.Init();

            m_mpManager = SingletonGameObject<MultiPlayerManager>.Instance;
            StartNetworking();

            MasterServerClient.EventGameFound += OnGameFound;
            MasterServerClient.EventHostsFound += OnHostsFound;
            MasterServerClient.EventGameNotFound += OnGameNotFound;
            MasterServerClient.EventOldVersion += OnOldVersion;
            MasterServerClient.EventClientConnectFailed += OnClientConnectFailed;
            Singleton<GameQueueController>.Instance.EventGamesSelected += OnGamesSelected;

            // Zero makes the first game request go out on the first tick after the client reports
            // it has started.
            m_timeToRequest = 0.0f;
        }

        public override void DeInit()
        {
            StopNetworking();
            MasterServerClient.CanselFindGame();

            Singleton<GameQueueController>.Instance.EventGamesSelected -= OnGamesSelected;
            MasterServerClient.EventClientConnectFailed -= OnClientConnectFailed;
            MasterServerClient.EventOldVersion -= OnOldVersion;
            MasterServerClient.EventGameFound -= OnGameFound;
            MasterServerClient.EventHostsFound -= OnHostsFound;
            MasterServerClient.EventGameNotFound -= OnGameNotFound;

            base.DeInit();
        }

        public override void Tick()
        {
            base.Tick();
            
            try
            {
                MasterServerClient.Update(UnityEngine.Time.deltaTime);
            }
            catch (System.Exception e)
            {
                // Exceptions from Update are caught here and handed to Assert.Throw with the
                // exception text.
                Assert.Throw("Exception while updating MasterServerClient: " + e, null);
            }

            while (m_executeInMainThread.Count != 0)
                m_executeInMainThread.Dequeue().Invoke();

            if (m_findGame)
            {
                m_curWaitTime += UnityEngine.Time.deltaTime;

                if (HostsFound)
                {
                    m_curPingTime += UnityEngine.Time.deltaTime;

                    // With an empty host list All is true, so an empty ping table is sent at once.
                    bool pingIsDone = m_pingData.All(kvp => kvp.Value.isDone);
                    if (m_curPingTime >= PingTime || pingIsDone)
                    {
                        HostsFound = false;

                        // Unfinished pings count as PingTime in milliseconds. With the default 3
                        // s, a host that never answered is reported as 3000.
                        Dictionary<IpAddres, int> pingDictionary = m_pingData.ToDictionary(ping => ping.Key,
                            ping => ping.Value.isDone ? ping.Value.time : (int)(PingTime * 1000));
                        MasterServerClient.FindGameByPing(
                            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
                            pingDictionary);
                    }
                }

                if (m_needRequest)
                {
                    // Counts down from 0 after start, so the request fires at once, or from 0.5 s
                    // after each not-found answer.
                    m_timeToRequest -= UnityEngine.Time.deltaTime;
                    if (m_timeToRequest <= 0.0f)
                    {
                        IGMasterServerClient.FindGameAsync(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId, SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken);
                        m_needRequest = false;
                    }
                }
            }
        }

        public void Cancel()
        {
            // Repeated calls, or a call after a result, change nothing.
            if (Complete)
                return;

            GameFound = GameFoundResult.NotFound;
            HostsFound = false;
            Complete = true;
            m_findGame = false;

            m_pingData.Clear();
        }

        void StartNetworking()
        {
            // Subscribed before Start so that a start notification raised during Start is not
            // missed.
            MasterServerClient.EventClientStarted += OnMasterServerClientStarted;

            MasterServerClient.IpAddress = m_mpManager.GlobalMasterServerDesc.MasterServerIp;
            MasterServerClient.Port = m_mpManager.GlobalMasterServerDesc.MasterServerPort;
            MasterServerClient.HostListUpdateTime = m_mpManager.GlobalMasterServerDesc.HostListUpdateTime;
            MasterServerClient.HostDataUpdateTime = m_mpManager.GlobalMasterServerDesc.HostDataUpdateTime;

            try
            {
                MasterServerClient.Start(m_mpManager);
            }
            catch (System.Exception e)
            {
                // On failure the client is stopped, the error event is raised and ConnectionLost
                // is not subscribed. m_findGame stays false, so Tick only keeps updating the
                // client.
                MasterServerClient.Stop();
                Assert.Throw("Exception while starting MasterServerClient: " + e, null);
                EventErrorStartingMasterServerClient.SafeInvoke();
                return;
            }
            MasterServerClient.EventConnectionLost += OnMasterServerClientConnectionLost;
        }

        void StopNetworking()
        {
            MasterServerClient.EventClientStopped -= OnMasterServerClientStopped;
            MasterServerClient.EventClientStarted -= OnMasterServerClientStarted;
            MasterServerClient.EventConnectionLost -= OnMasterServerClientConnectionLost;

            MasterServerClient.Stop();
        }

        void OnGameFound(HostInfo hostInfo)
        {
            m_executeInMainThread.Enqueue(() =>
            {
                // The cast requires the found host to be an IGHostInfo; otherwise it throws when
                // the closure runs in Tick.
                HostInfo = (IGHostInfo)hostInfo;
                GameFound = GameFoundResult.Found;
                Complete = true;
                m_findGame = false;
            });
        }

        void OnGamesSelected(List<GameInfo> games)
        {
            // Games chosen by the game queue follow the same ping path as a host list from the
            // master server.
            List<IpAddres> ipAddresses = games.Select(t => t.IpAddress).ToList();
            OnHostsFound(ipAddresses);
        }

        void OnHostsFound(List<IpAddres> hostsInfo)
        {
            m_executeInMainThread.Enqueue(() =>
            {
                // A new list discards the previous pings and restarts the ping clock.
                m_pingData.Clear();
                m_curPingTime = 0;

                foreach (IpAddres ip in hostsInfo)
                    m_pingData.Add(ip, new Ping(ip.ToString()));

                HostsFound = true;
            });
        }

        void OnGameNotFound()
        {
            m_executeInMainThread.Enqueue(() =>
            {
                m_needRequest = true;
                m_timeToRequest = 0.5f;
            });
        }

        void OnOldVersion()
        {
            m_executeInMainThread.Enqueue(() =>
            {
                Complete = true;
                GameFound = GameFoundResult.OldVersion;
                m_mpManager.StopConnection();
            });
        }

        void OnMasterServerClientStarted()
        {
            m_executeInMainThread.Enqueue(() =>
            {
                m_findGame = true;
                m_needRequest = true;
            });
        }

        void OnClientConnectFailed()
        {
            m_executeInMainThread.Enqueue(() =>
            {
                Complete = true;
                GameFound = GameFoundResult.ConnectionError;
                m_mpManager.StopConnection();
            });
        }

        void OnMasterServerClientStopped()
        {
            m_executeInMainThread.Enqueue(() =>
            {
            });
        }

        void OnMasterServerClientConnectionLost()
        {
            m_executeInMainThread.Enqueue(() =>
            {
                EventMasterServerClientConnectionLost.SafeInvoke();
            });
        }
    }
}
