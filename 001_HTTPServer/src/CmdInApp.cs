/*
 * Server-side handlers around a client's in-app purchase. CmdWantBuyInApp calls NeedPlayerWaitLong
 * on the connection's DelayController for From, using TimeToWaitInApp. CmdEndBuyInApp calls
 * ResetPlayerWaitLong for the same From. Both require CheckForServer and do nothing else.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdEndBuyInApp : CmdHandler<CmdEndBuyInAppDesc>
{
		public CmdEndBuyInApp()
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
			SingletonGameObject<MultiPlayerManager>.Instance.Connection.DelayController.ResetPlayerWaitLong(this.m_desc.From);
		}
}

public class CmdWantBuyInApp : CmdHandler<CmdWantBuyInAppDesc>
{
		public CmdWantBuyInApp()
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
			SingletonGameObject<MultiPlayerManager>.Instance.Connection.DelayController.NeedPlayerWaitLong(this.m_desc.From, SingletonGameObject<MultiPlayerManager>.Instance.TimeToWaitInApp);
		}
}
