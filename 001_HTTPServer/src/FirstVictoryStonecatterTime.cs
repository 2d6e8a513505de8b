/*
 * Ingame achievement, met after m_victoryTimes victories counted in the descriptor's
 * m_inStoneCutterTimeMode value, one by default. Init subscribes to the current session, sets the
 * target and then seeds progress from the stored counter; DeInit unsubscribes.
 */
using System;


[Serializable]
    public class FirstVictoryStonecatterTime : Achievement, IGameSessionListener
    {
        [UnityEngine.SerializeField]
        int m_victoryTimes = 1;


        public FirstVictoryStonecatterTime ()
        {
            m_isIngame = true;
        }

        public override void Init ()
        {
            base.Init();

            GameManager.Instance.GetCurrentSession().AddListener(this);
            SetTargetProgress(m_victoryTimes);
            SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StGeneral.Key.st_vict_stonecutter_time));
        }


        public override void DeInit ()
        {
            GameManager.Instance.GetCurrentSession().RemoveListener(this);
        }

        public void OnVictory(VictoryDesc victoryDesc)
        {
            if (IsAchieved())
            {
                return;
            }

            // Only m_inStoneCutterTimeMode is read, and it replaces progress. With the default
            // target of 1, any report of 1 or more achieves.
            SetCurrentProgress(victoryDesc.m_inStoneCutterTimeMode);

            if (victoryDesc.m_inStoneCutterTimeMode >= m_victoryTimes)
            {
                Achieve();
            }
        }

        public void OnLooseChain(int count)
        {
        }
    }
