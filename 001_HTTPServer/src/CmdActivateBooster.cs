/*
 * Applies a broadcast booster activation. Once the client-side checks pass, the indexed human's
 * booster is force-activated, and the potion pickup hook also runs when that human IsPlayer.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdActivateBooster : CmdHandler<CmdActivateBoosterDesc>
{
    public override bool Validate()
    {
        return base.Validate() && this.CheckForClient() && this.ValidateBoosterIndex(m_desc.HumanIndex, m_desc.BoosterIndex);
    }

    public override void Execute()
    {
        base.Execute();

        CharacterHuman character = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetHumanByIndex(m_desc.HumanIndex);

        BoosterController controller = SingletonManual<BoosterManager>.Instance.GetBoosterController(character);
        controller.GetBooster(m_desc.BoosterIndex).ForceActivate();

        // Only the player's own character triggers the pickup hook.
        if (character.IsPlayer())
        {
            SingletonManual<PotionManager>.Instance.OnPickUp();
        }
    }  
}
