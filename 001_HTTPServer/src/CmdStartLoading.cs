/*
 * The host starts loading: the client takes the arena type, then starts the real-time level
 * through the frontend when one exists, otherwise through GameManager.
 */
using SM_Core;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdStartLoading : CmdHandler<CmdStartLoadingDesc>
{
		public CmdStartLoading()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.CheckForClient();
		}

		public override void Execute()
		{
			base.Execute();
			MultiPlayerSessionBase session = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();
			session.ArenaType = this.m_desc.ArenaType;

			if (FrontendManager.TryInstance() != null)
			{
				FrontendManager.Instance().OnPlayRealTime(session.LevelType);
				FrontendManager.Instance().OnButtonsShow();
			}
			else
			{
				SingletonGameObject<GameManager>.Instance.PlayMultiPlayer();
			}

			// The session's OnLevelLoaded then hears when the loading screen loads the level.
			SingletonGameObject<LoadingScreen>.Instance.EventLevelLoad += session.OnLevelLoaded;
		}
}
