/*
 * Three handlers relay combo events to the fight mode of the human at HumanIndex: queueing the
 * next combo, resetting the combo, and setting the combo controller's process to
 * ActionProcessIndex. Each Validate runs the base checks, ValidateCharacterIndex on HumanIndex and
 * CheckForClient. Each Execute then indexes the current session's Humans with HumanIndex before
 * calling into GetModeFight.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdNextActionCombo : CmdHandler<CmdNextActionComboDesc>
{
		public CmdNextActionCombo()
		{
		}

		public override bool Validate()
		{
			// res is AND-ed with every check, so all three run even when an earlier one fails.
			bool res = true;
			res &= base.Validate();
			res &= this.ValidateCharacterIndex(this.m_desc.HumanIndex, false);
			res &= this.CheckForClient();
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			CharacterHuman ownerHuman = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().Humans[this.m_desc.HumanIndex];
			ownerHuman.GetLocomotion().GetModeFight().QueueNextCombo(true);
		}
}

public class CmdResetCombo : CmdHandler<CmdResetComboDesc>
{
		public CmdResetCombo()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			res &= this.ValidateCharacterIndex(this.m_desc.HumanIndex, false);
			res &= this.CheckForClient();
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			CharacterHuman ownerHuman = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().Humans[this.m_desc.HumanIndex];
			ownerHuman.GetLocomotion().GetModeFight().MPResetCombo();
		}
}

public class CmdSyncComboProcess : CmdHandler<CmdSyncComboProcessDesc>
{
		public CmdSyncComboProcess()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			res &= this.ValidateCharacterIndex(this.m_desc.HumanIndex, false);
			res &= this.CheckForClient();
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			CharacterHuman ownerHuman = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().Humans[this.m_desc.HumanIndex];
			ownerHuman.GetLocomotion().GetModeFight().MPSetComboControllerProcess(this.m_desc.ActionProcessIndex);
		}
}
