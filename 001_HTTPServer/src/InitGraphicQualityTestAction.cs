/*
 * Prepares a graphics quality test: hides the meshes of the characters spawned at the fake player
 * and AI respawn points, signals game begin with the scenario's begin event, then gives every
 * level-of-detail switcher under both characters a fixed level of int.MaxValue, and finishes at
 * once.
 */
using System.Linq;

public class InitGraphicQualityTestAction : ScenrioAction
{
    public override void StartAction()
    {
        // Both respawn points must already hold spawned characters, as Respawn.Character is used
        // without checks.
        m_fakePlayer.Respawn.Character.GetMeshController().SetVisible(false);
        m_fakeAI.Respawn.Character.GetMeshController().SetVisible(false);

        SingletonManual<GameOverManager>.Instance.OnGameBegin(SingletonManual<ScenarioManager>.Instance.Events.GetGameBeginEvent());

        GeometrySwitchingOptions[] playerGSOs = m_fakePlayer.Respawn.Character.GetTransform().GetComponentsInChildren<GeometrySwitchingOptions>();
        GeometrySwitchingOptions[] aiGSOs = m_fakeAI.Respawn.Character.GetTransform().GetComponentsInChildren<GeometrySwitchingOptions>();

        playerGSOs.ToList().ForEach(c => c.SetFixedLod(int.MaxValue));
        aiGSOs.ToList().ForEach(c => c.SetFixedLod(int.MaxValue));

        m_finished = true;
    }

    [UnityEngine.SerializeField]
    private RespawnPoint m_fakePlayer;

    [UnityEngine.SerializeField]
    private RespawnPoint m_fakeAI;
}
