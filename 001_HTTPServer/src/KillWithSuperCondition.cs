/*
 * Polls the session statistic for kills made only with the super on every Tick and grants a star
 * when it reaches m_kill.
 */
using UnityEngine;

public class KillWithSuperCondition : StarCondition {

    [SerializeField]
    private int m_kill;

    public override void  Tick () {
        // Clamped so the display never exceeds the target: a statistic of 7 with m_kill 5 shows
        // "5/5", and the equality check below still matches.
        m_curProgress = Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StGoodFighting.Key.st_kill_with_only_super], m_kill);
        // The m_achieved guard keeps the success message to a single post across later ticks.
        if (!m_achieved && m_curProgress == m_kill) {
            m_achieved = true;
            SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
        }
    }
    
    public override void DrawGUI() {}

    public override string Description {
        get { 
            string desription = GetLocalizadeDescription();

            return desription.Replace("{n}",m_kill.ToString());
        }
    }

    public override string DescriptionEnd {
        get {
            string desription = GetLocalizadeDescriptionEnd();

            return desription.Replace("{n}",m_curProgress.ToString()+"/"+m_kill);
        }
    }
}
