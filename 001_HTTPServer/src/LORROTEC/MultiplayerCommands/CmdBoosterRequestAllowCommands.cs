/*
 * Holds two handlers that forward a booster state change to the booster picked by human index and
 * booster index: one marks the booster complete, the other marks it ready. Both validate only the
 * index pair and pass true to the booster call.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdBoosterComplete : CmdHandler<CmdBoosterCompleteDesc>
    {
        public override bool Validate()
        {
            return base.Validate() && this.ValidateBoosterIndex(m_desc.HumanIndex, m_desc.BoosterIndex);
        }

        public override void Execute()
        {
            base.Execute();

            // The human comes from the session's index list, the same numbering that
            // ValidateBoosterIndex was given.
            CharacterHuman character = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetHumanByIndex(m_desc.HumanIndex);

            BoosterController controller = SingletonManual<BoosterManager>.Instance.GetBoosterController(character);
            controller.GetBooster(m_desc.BoosterIndex).Complete(true);
        }        
    }

    public class CmdBoosterReady : CmdHandler<CmdBoosterReadyDesc>
    {
        public override bool Validate()
        {
            return base.Validate() && this.ValidateBoosterIndex(m_desc.HumanIndex, m_desc.BoosterIndex);
        }

        public override void Execute()
        {
            base.Execute();

            // As in CmdBoosterComplete, the index pair checked in Validate selects the booster.
            CharacterHuman character = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetHumanByIndex(m_desc.HumanIndex);

            BoosterController controller = SingletonManual<BoosterManager>.Instance.GetBoosterController(character);
            controller.GetBooster(m_desc.BoosterIndex).Ready(true);
        }        
    }
}
