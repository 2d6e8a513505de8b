/*
 * Applies a received extra-health value to the human at HumanIndex in the current session's
 * Humans. Validate runs ValidateHumanIndex on that index before Execute uses it.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdCharacterExtraHealth : CmdHandler<CmdCharacterExtraHealthDesc>
	{
		public CmdCharacterExtraHealth()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.ValidateHumanIndex(this.m_desc.HumanIndex);
		}

		public override void Execute()
		{
			base.Execute();
			CharacterHuman ownerHuman = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().Humans[this.m_desc.HumanIndex];
			ownerHuman.GetHealth().SetCurrentExtraHealth(this.m_desc.ExtraHealth, true);
		}
}
