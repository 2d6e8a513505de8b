using System;
using SM_NetworkCore;
using System.Collections.Generic;
using UnityEngine;

namespace MultiPlayerAsync
{
    public class SyncGameTimeController : AsyncController
    {
        private int PlayerId { get; set; }
        private int RemainingAttempts { get; set; } // сколько еще раз надо выполнить обмен
        private List<float> m_ping = new List<float>(); // значение ping на каждой из попыток
        private List<float> m_deltaTime = new List<float>(); // рассчитанные значения dt на каждом из коммандов (в сек.)

        public static event Action<int, float, float> EventSyncGameTimeResults;

        /// <summary>
        /// Each reply triggers the next ping until the attempts run out, so at least one exchange
        /// always happens.
        /// </summary>
        public SyncGameTimeController(int playerId, int countAttempts = 5) 
        {
            RemainingAttempts = countAttempts;
            PlayerId = playerId;
        }

        public override void Init()
        {
            base.Init();

            CmdSyncGameTime.EventExecute += OnCmdSyncGameTime;

            SendPing();
        }

        public override void Tick()
        {
            base.Tick();
        }

        public override void DeInit()
        {
            CmdSyncGameTime.EventExecute -= OnCmdSyncGameTime;

            base.DeInit();
        }

        void OnCmdSyncGameTime(CmdSyncGameTimeDesc desc)
        {
            // The event is static and shared by all sync controllers, so replies from other
            // players are skipped.
            if (desc.From != PlayerId)
                return;
            RemainingAttempts--;
            float realtimeNow = Time.realtimeSinceStartup;//HACK - get time (sec.) since game started
            // HostTime is the host's own send time echoed back, so this is half the round trip on
            // one clock. For example, sent at 10.0 and received at 10.2 gives 0.1.
            float ping = (realtimeNow - desc.HostTime) / 2f; // договоримся, что latency канала винт-хост равно half latency канала хост-винт (желательно проверить)
            
            m_ping.Add(ping);

            // определение dt <! задумано, что dt этой игры сильно болше latency канала, так что при проходе 
            // через отрицательные значения dt нет беспокойства: {Этап 1}
            float deltaTime = realtimeNow - (desc.ClientTime + ping); // ClientTime + ping - прогнозируемое для хоста время, в которое был послан пакет клиентом. realtime - собственно время, когда пакет был получен хостом
            // {Этап 2}
            m_deltaTime.Add(deltaTime);
            // по прохождении {этап 1} для остальных коммандов значения в m_deltaTime должны быть больше ping этих коммандов, что должно свести на нет эффект jitter для latency 
            // {Этап 3}

            if (RemainingAttempts <= 0)
            {
                // algorythm is done
                float avgPing = 0f;
                m_ping.ForEach(delegate(float cPing) {
                    avgPing += cPing;
                });
                // Count is never zero here, because a sample is added before the attempts check.
                avgPing /= m_ping.Count;

                // Each dt estimates host clock minus client clock. For example, received at 10.2
                // with ClientTime 4.0 and ping 0.1 gives 6.1.
                float avgDeltaTime = 0f;
                m_deltaTime.ForEach(delegate(float cDeltaTime) {
                    avgDeltaTime += cDeltaTime;
                });
                avgDeltaTime /= m_deltaTime.Count;
                
                // Listeners get the player id, the average ping and the average dt, all in
                // seconds.
                EventSyncGameTimeResults.SafeInvoke(PlayerId, avgPing, avgDeltaTime);
                Complete = true;
            }
            else
            { // еще пара-тройка попыток рассинхронизации
                SendPing();
            }
        }

        void SendPing()
        {
            CmdSyncGameTimeDesc cmdSend = CmdDesc.Get<CmdSyncGameTimeDesc>();
            // realtimeSinceStartup ignores timeScale, so pauses and slow motion do not distort the
            // round trip.
            cmdSend.HostTime = Time.realtimeSinceStartup;
            cmdSend.ClientTime = 0f;
            SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(cmdSend, PlayerId);
        }
    }

}
