/*
 * Handles a player's request to lock onto another player's character. Validate requires the target
 * id to pass ValidatePlayerId and to differ from the sender. Execute chooses between locking,
 * unlocking or auto-locking. It then broadcasts a CmdCharacterTargetOppDesc that carries the
 * sender's human index and the target id.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdCharacterWantLock : CmdHandler<CmdCharacterWantLockDesc>
	{
		public CmdCharacterWantLock()
		{
		}

		public override bool Validate()
		{
			// Each check is AND-ed into res rather than short-circuited, so all of them run even
			// after one has failed.
			bool res = true;
			res &= base.Validate();
			res &= this.CheckForServer();
			res &= this.ValidatePlayerId(this.m_desc.TargetCharacterId);
			res &= this.m_desc.TargetCharacterId != this.m_desc.From;
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
			CharacterHuman human = manager.GetCurSession().GetHumanById(this.m_desc.From);
			CharacterHuman targetHuman = manager.GetCurSession().GetHumanById(this.m_desc.TargetCharacterId);
			Target target = new Target(targetHuman);
			CmdCharacterTargetOppDesc cmdTargetOppDesc = CmdDesc.Get<CmdCharacterTargetOppDesc>();
			cmdTargetOppDesc.CharacterIndex = (byte)manager.GetCurSession().GetHumanIndex(human);
			cmdTargetOppDesc.TargetCharacterId = this.m_desc.TargetCharacterId;
			// With no current opponent, the auto-lock controller is set up instead. If the
			// opponent already is the target, nothing changes and nothing is sent.
			if (human.GetOpponent() != null)
			{
				if (human.GetOpponent().GetCharacter() != targetHuman)
				{
					float distance = CharacterHelper.Distance(human, targetHuman);
					// Below LockDistance the lock is applied without a broadcast. Up to and
					// including PlayerUnlockDistance it is applied and broadcast. Beyond that the
					// human is unlocked, and the same target message still goes to everybody.
					if (distance < SingletonManual<LockManager>.Instance.LockDistance)
					{
						SingletonManual<LockManager>.Instance.Lock(human, target, false);
					}
					else if (distance <= SingletonManual<LockManager>.Instance.PlayerUnlockDistance)
					{
						SingletonManual<LockManager>.Instance.Lock(human, target, false);
						manager.SendCmd(cmdTargetOppDesc, CmdSendMode.ToEveryBody);
					}
					else
					{
						SingletonManual<LockManager>.Instance.Unlock(human, false);
						manager.SendCmd(cmdTargetOppDesc, CmdSendMode.ToEveryBody);
					}
				}
			}
			else
			{
				SingletonManual<LockManager>.Instance.MPLockController.SetAutoLock(human, targetHuman);
				manager.SendCmd(cmdTargetOppDesc, CmdSendMode.ToEveryBody);
			}
		}
	}
