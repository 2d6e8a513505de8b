/*
 * Runs an in-game cutscene. On start it unlocks the player, plays the cutscene and, when a crowd
 * manager exists, calms and disables the crowd and fades its audio out. Each Update waits for the
 * cutscene to finish, then re-enables the crowd, fades its audio back in, resumes music and ends
 * the action.
 */
using UnityEngine;

public class StartCutsceneAction : ScenrioAction {
    public override void StartAction()
    {
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        if (player)
        {
            SingletonManual<LockManager>.Instance.Unlock(player, false);
        }
        m_cutscene.Play();
        if (SingletonManual<CrowdManager>.TryInstance != null)
        {
            CrowdManager crowdManager = SingletonManual<CrowdManager>.Instance;

            // The crowd FSM is forced to its neutral state and its rules reset before the crowd is
            // disabled; the cutscene's black-screen-in value is passed to the audio fade.
            crowdManager.m_crowdFSM.ForceSwitchState(SingletonManual<CrowdManager>.Instance.m_crowdFSM.m_neutral);
            crowdManager.m_crowdFSM.ResetRules();
            crowdManager.EnableFSMCrowd(false);
            crowdManager.StopAudioWithFade(m_cutscene.GetBlackScreenIn());
        }
        // Sound manager fading is switched off here and switched back on in Update once the
        // cutscene ends.
        SingletonManual<SoundManager>.Instance.SetFade(false);
    }

    public override void Update()
    {
        if (m_cutscene.IsFinished())
        {
            m_finished = true;
            // The crowd is restored only when a crowd manager exists, as start checks.
            if (SingletonManual<CrowdManager>.TryInstance != null)
            {
                CrowdManager crowdManager = SingletonManual<CrowdManager>.Instance;

                crowdManager.EnableFSMCrowd(true);
                crowdManager.PlayAudioWithFade(m_cutscene.GetBlackScreenOut());
            }
            SingletonManual<SoundManager>.Instance.Resume();
            SingletonManual<SoundManager>.Instance.SetFade(true);
        }
    }

    [SerializeField]
    private IngameCutscene m_cutscene;
}
