/// <summary>
/// Ingame achievement, met when a special hit reports a flight distance at or above m_metersToFly.
/// Init subscribes to the current session and seeds progress from the session's flight-distance
/// count; DeInit unsubscribes. Only OnSpecialHited acts, and it reads only the distance.
/// </summary>
[System.Serializable]
    public class FlightAchievement : Achievement, IAttackSessionListener
    {
        [UnityEngine.SerializeField]
        int m_metersToFly;


        public FlightAchievement ()
        {
            m_isIngame = true;
        }


        public override void Init ()
        {
            base.Init();

            GameManager.Instance.GetCurrentSession().AddListener(this);

            SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StBadFighting.Key.st_flight_distance));
            SetTargetProgress(m_metersToFly);
        }


        public override void DeInit ()
        {
            GameManager.Instance.GetCurrentSession().RemoveListener(this);
        }


        // #comment: IAttackSessionListener{
        public void OnSpecialHited(int flightDistance, int starCount)
        {
            if (IsAchieved())
            {
                return;
            }

            // StarCounterAchievement listens to the same callback but reads starCount instead.
            // Progress is set to the reported distance, so with m_metersToFly 20, a report of 15
            // shows 15 and a report of 22 achieves.
            SetCurrentProgress(flightDistance);

            if (flightDistance >= m_metersToFly)
            {
                Achieve();
            }
        }
        
        public void OnHit(int bloodShed, int damage)
        {
        }

        public void OnHitInFoothold(int characterCount)
        {
        }

        public void OnSuccessfulDodge(int vsLion)
        {
        }

        public void OnMaxCombo(int maxCombo)
        {
        }

        public void OnCombo(int count)
        {
        }

        // #comment: IAttackSessionListener}
    }
