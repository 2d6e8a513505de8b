/*
 * Shows a connecting message with a dot animation while the manager's connection stays CONNECTING,
 * and completes as soon as that state changes. If TimeForConnecting seconds pass first, it
 * restarts the connection and shows a server-not-available message. Choosing Ok on the message
 * board also restarts the connection.
 */
using System;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

namespace MultiPlayerAsync
{
    public class ConnectingController : AsyncController
    {
        public override void Init()
        {
            base.Init();
            m_manager = SingletonGameObject<MultiPlayerManager>.Instance;
            // Holds the whole seconds of the limit. The first Tick's remaining time differs from
            // this value, so the message is refreshed at once.
            m_secondsToDisconnect = (int)m_manager.TimeForConnecting;

            SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.MPConnectingToServer,
                OnCancelConnecting, m_secondsToDisconnect);
        }

        public override void Tick()
        {
            base.Tick();

            NetworkState networkState = m_manager.Connection.State;
            if (networkState != NetworkState.CONNECTING)
            {
                Complete = true;
                return;
            }

            m_elapsed += UnityEngine.Time.deltaTime;
            // Every UpdatePointsTime seconds the dot string advances by one step.
            if (m_lastUpdatePointsTime + SingletonGameObject<MessageBoardManager>.Instance.PointSetup.UpdatePointsTime < m_elapsed)
            {
                m_pointsTextArg = GetPointsArgText();
                m_lastUpdatePointsTime = m_elapsed;
            }

            float timeToCancelConnecting = m_manager.TimeForConnecting - m_elapsed;
            if (timeToCancelConnecting <= 0)
            {
                m_secondsToDisconnect = timeToCancelConnecting;
                
                m_manager.RestartConnection();
                SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.MPServerNotAvailable);
                Complete = true;
            }
            else if (timeToCancelConnecting != m_secondsToDisconnect)
            {
                // Remaining time falls with every positive deltaTime, so this refresh runs on
                // nearly every tick.
                m_secondsToDisconnect = timeToCancelConnecting;
                SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.MPConnectingToServer, OnCancelConnecting, m_pointsTextArg);
            }
        }

        void OnCancelConnecting(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
        {
            // Ignores callbacks that arrive after connecting has ended, callbacks for other
            // messages, and any choice other than Ok.
            if (m_manager.Connection.State != NetworkState.CONNECTING ||
                msg != MessageBoardManager.Messages.MPConnectingToServer ||
                state != MessageBoardManager.MessageBoardState.Ok)
                return;

            m_manager.RestartConnection();
            Complete = true;
        }

        string GetPointsArgText()
        {
            m_currentPointsCount++;

            // Cycles from one dot up to PointsQuantity dots, then none. With PointsQuantity 3 the
            // text goes ".", "..", "...", "", ".".
            if (m_currentPointsCount > SingletonGameObject<MessageBoardManager>.Instance.PointSetup.PointsQuantity)
                m_currentPointsCount = 0;

            String pointsTextArg = String.Empty;
            for (int index = 0; index < m_currentPointsCount; index++)
                pointsTextArg += ".";

            return pointsTextArg;
        }

        float m_elapsed;
        float m_secondsToDisconnect = -1.0f;
        MultiPlayerManager m_manager;
        int m_currentPointsCount;
        string m_pointsTextArg = String.Empty;
        float m_lastUpdatePointsTime;
    }
}
