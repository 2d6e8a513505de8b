/*
 * Validate requires the base checks and CheckForServer. Execute adds a LevelLoadingController for
 * the sender's From id to the current session's AsyncContainer.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdConnect : CmdHandler<CmdConnectDesc>
{
		public CmdConnect()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.CheckForServer();
		}

		public override void Execute()
		{
			base.Execute();
			MultiPlayerSessionBase curSession = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();
			curSession.AsyncContainer.AddAsyncController(new MultiPlayerAsync.LevelLoadingController(this.m_desc.From));
		}
}
