/*
 * Forces the crowd mood to a percentage of its maximum; on the second level the wreath HUD state
 * becomes 1 and a full maximum is added.
 */
using UnityEngine;

public class SetGloryAction : ScenrioAction
{
    public override void StartAction()
    {
        CrowdManager crowdManager = SingletonManual<CrowdManager>.Instance;
        // With 40 percent of a maximum of 250 this rounds to 100, or 350 on the second level.
        int newMood = Mathf.RoundToInt(m_moodPercent / 100.0f * crowdManager.GetMaxMood());

        if (m_secondLevel) {
            SingletonManual<HudManager>.Instance.m_wreath.SetState(1);
            newMood += crowdManager.GetMaxMood();
        }

        crowdManager.GetMoodStore().SetMoodForce(newMood);
        m_finished = true;
    }

    [SerializeField]
    private int m_moodPercent;

    [SerializeField]
    private bool m_secondLevel;
}
