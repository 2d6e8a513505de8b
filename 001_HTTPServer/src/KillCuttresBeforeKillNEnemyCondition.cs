/*
 * Tracks a star goal that requires every enemy cutter to be broken while the player's kills of
 * enemies stay at or below m_killNumber. Init hooks character deaths, registers itself as a
 * session listener so OnBrokeCutter runs, and subscribes to game end. DeInit undoes the first two,
 * and OnGameEnded removes its own subscription. m_curProgress holds the kill count, and both the
 * cutter callback and the end-of-game check compare it against m_killNumber.
 */
using System;
using UnityEngine;

public class KillCuttresBeforeKillNEnemyCondition : StarCondition, IPlayerSessionListener {

    [SerializeField]
    private int m_killNumber;
    public override void  Init () {
        SingletonManual<CharacterManager>.Instance.EventCharacterDeath += OnCharacterDeath;
        SingletonGameObject<GameManager>.Instance.GetCurrentSession().AddListener(this);
        SingletonGameObject<GameManager>.Instance.EventGameEnded += OnGameEnded;
    }
    public override void DeInit() {
        SingletonManual<CharacterManager>.Instance.EventCharacterDeath -= OnCharacterDeath;
        SingletonGameObject<GameManager>.Instance.GetCurrentSession().RemoveListener(this);
    }

    public override void Tick() {}

    public override string Description {
        get { 
            string desription = GetLocalizadeDescription();

                // Uses the target count, not current progress, for the {n} placeholder.
                return desription.Replace("{n}",m_killNumber.ToString());
        }
    }

    public override string DescriptionEnd {
        get {
            string desription = GetLocalizadeDescriptionEnd();

            // Shows progress against the limit, e.g. 2 kills of 3 allowed gives "2/3".
            return desription.Replace("{n}",m_curProgress.ToString()+"/"+m_killNumber.ToString());
        }
    }
        
    public override void DrawGUI() {}

    public void OnGameEnded(GameEndOptions e) {
        SingletonGameObject<GameManager>.Instance.EventGameEnded -= OnGameEnded;

        // Kills up to m_killNumber still pass, e.g. with m_killNumber 3, three kills achieve and
        // the fourth fails. Every enemy cutter must be broken as well.
        if(m_curProgress < m_killNumber + 1 && SingletonManual<CutterManager>.Instance.GetCutters().TrueForAll(cut => cut.GetFriendlyType() != Cutter.FriendlyType.Enemy || cut.IsBroken()))
        {
            m_achieved = true;   
            // m_achieved is set even on defeat; only the message depends on victory.
            if(e.IsVictory())
            {
                SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
            }
        }

    }
    
    public void OnCharacterDeath(Character victim, CharacterDeadInfo deadInfo) {
        // Once Check() reports true, later deaths are not counted.
        if (Check()) return;

        if (deadInfo.IsPlayerKillEnemy()) {
            m_curProgress++;

            // Equality fires the failure message only once: with m_killNumber 3 it posts on the
            // fourth kill, and later kills pass beyond it.
            if(m_curProgress == m_killNumber + 1 )
            {
                SingletonGameObject<MessageManager>.Instance.AddMessage(false, Description);
            }
        }
    }

    public void OnBrokeCutter(int count) {
        if (Check()) return;

        // After the kill limit is exceeded, breaking the last cutter can no longer achieve the
        // goal.
        if(m_curProgress > m_killNumber) return;

        // Starts true, so a level with no unbroken enemy cutters counts as all destroyed.
        bool destroyed = true;
        foreach (Cutter cut in  SingletonManual<CutterManager>.Instance.GetCutters()) {
            if (cut.GetFriendlyType() == Cutter.FriendlyType.Enemy && !cut.IsBroken()) {
                destroyed = false;
            }
        }
        if (destroyed) {
            SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
            m_achieved =true;
        }
        
    }
    public void OnStep(int meters) {
    }

    public void OnWeightLoss(int caloryCount) {
    }
}
