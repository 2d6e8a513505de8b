/*
 * Crowd commands. CmdTriumph rolls an award for the sender's human and sends it as a
 * CmdCrowdAwardDesc. CmdCrowdAward applies that message by dropping the award index on the human
 * at PlayerIndex. CmdCrowdMoodChanged sets the crowd's glory points from the received value.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

class CmdCrowdAward : CmdHandler<CmdCrowdAwardDesc>
{
		public CmdCrowdAward()
		{
		}

		public override bool Validate()
		{
			return base.Validate();
		}

		public override void Execute()
		{
			base.Execute();
			SingletonManual<CrowdManager>.Instance.DropAward(SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetHumanByIndex(this.m_desc.PlayerIndex), this.m_desc.AwardIndex);
		}
}

class CmdCrowdMoodChanged : CmdHandler<CmdCrowdMoodChangedDesc>
{
		public CmdCrowdMoodChanged()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			SingletonManual<CrowdManager>.Instance.SetGloryPointsRealTime(this.m_desc.NewGloryPoints);
		}
}

class CmdTriumph : CmdHandler<CmdTriumphDesc>
{
		public CmdTriumph()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			res &= this.CheckForServer();
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
			CharacterHuman human = manager.GetCurSession().GetHumanById(this.m_desc.From);
			// A negative award is sent back only to the sender, while an award of 0 or more goes
			// to everybody. For example, -1 reaches just From and 2 reaches all players.
			sbyte award = SingletonManual<CrowdManager>.Instance.CalcChanceForDropForCharacter(human);
			CmdCrowdAwardDesc cmdCrowdDesc = CmdDesc.Get<CmdCrowdAwardDesc>();
			cmdCrowdDesc.AwardIndex = award;
			cmdCrowdDesc.PlayerIndex = manager.GetCurSession().GetHumanIndex(human);
			if (award >= 0)
			{
				manager.SendCmd(cmdCrowdDesc, CmdSendMode.ToEveryBody);
			}
			else
			{
				manager.SendCmd(cmdCrowdDesc, this.m_desc.From);
			}
		}
}
