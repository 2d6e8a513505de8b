/*
 * Ingame achievement, met after m_victoryTimes victories counted in the descriptor's
 * m_inStoneCutterMode value, one by default. Init subscribes to the current session and seeds
 * progress from its matching victory counter; DeInit unsubscribes. OnLooseChain is ignored.
 */
using System;


[Serializable]
    public class FirstVictoryStonecater : Achievement, IGameSessionListener
    {
        [UnityEngine.SerializeField]
        int m_victoryTimes = 1;


        public FirstVictoryStonecater ()
        {
            m_isIngame = true;
        }


        public override void Init ()
        {
            base.Init();

            GameManager.Instance.GetCurrentSession().AddListener(this);

            SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StGeneral.Key.st_vict_stonecutter));
            SetTargetProgress(m_victoryTimes);
        }


        public override void DeInit ()
        {
            GameManager.Instance.GetCurrentSession().RemoveListener(this);
        }


        // #comment: IGameSessionListener{
        public void OnVictory(VictoryDesc victoryDesc)
        {
            if (IsAchieved())
            {
                return;
            }

            // Only m_inStoneCutterMode is read, and it replaces progress. With a target of 2,
            // reports of 1 and then 2 achieve on the second.
            SetCurrentProgress(victoryDesc.m_inStoneCutterMode);

            if (victoryDesc.m_inStoneCutterMode >= m_victoryTimes)
            {
                Achieve();
            }
        }

        public void OnLooseChain(int count)
        {
        }
        // #comment: IGameSessionListener}
    }
