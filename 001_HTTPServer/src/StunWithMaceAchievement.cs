/// <summary>
/// Ingame achievement, met when the session's mace-stun count reaches m_stunToAchieve. Init
/// subscribes to the current session, sets the target and then seeds progress from the stored
/// count; DeInit unsubscribes. Only OnMaceStun acts.
/// </summary>
[System.Serializable]
    public class StunWithMaceAchievement : Achievement, IWeaponSessionListener
    {
        [UnityEngine.SerializeField]
        int m_stunToAchieve;


        public StunWithMaceAchievement ()
        {
            m_isIngame = true;
        }


        public override void Init ()
        {
            base.Init();

            GameManager.Instance.GetCurrentSession().AddListener(this);

            SetTargetProgress(m_stunToAchieve);
            SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StGoodFighting.Key.st_stun_mace_different));
        }


        public override void DeInit ()
        {
            GameManager.Instance.GetCurrentSession().RemoveListener(this);
        }


        // #region: IWeaponSessionListener{
        public void OnMaceStun(int differentCount)
        {
            if (IsAchieved())
            {
                return;
            }

            // The reported count replaces progress. With a target of 3, a report of 2 only moves
            // progress and 3 achieves.
            SetCurrentProgress(differentCount);

            if (differentCount >= m_stunToAchieve)
            {
                Achieve();
            }
        }

        public void OnSpearPenetrate(int differentCount)
        {
        }

        public void OnSwordBleed(int differentCount)
        {
        }
        // #region: IWeaponSessionListener}
    }
