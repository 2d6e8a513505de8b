/*
 * Relays a human's state action. When the server receives the command from any id other than its
 * own, attack actions are applied directly to the sender's human. Other actions are rewritten with
 * the sender's human index and rebroadcast. In every other case, the action is applied to the
 * human at HumanIndex.
 */
using System;
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdSetState : CmdHandler<CmdSetStateDesc>
	{
		public CmdSetState()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			// The command passes with a valid HumanIndex. It also passes on the server when From
			// is a valid player id, because that branch looks up the human from From.
			res &= (this.ValidateHumanIndex(this.m_desc.HumanIndex) || (this.CheckForServer() && this.ValidatePlayerId(this.m_desc.From)));
			// Action must fall below the Number member, so the cast in Execute yields one of the
			// enum's listed actions.
			res &= (this.m_desc.Action < (int)CharacterStateControllerHuman.Action.Number);
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
			CharacterStateControllerHuman.Action action = (CharacterStateControllerHuman.Action)this.m_desc.Action;
			if (manager.IsServer() && this.m_desc.From != manager.Connection.ServerId)
			{
				CharacterHuman human = manager.GetCurSession().GetHumanById(this.m_desc.From);
				if (CharacterStateControllerHuman.IsAttackAction(action))
				{
					human.GetStateController().SetForceState(action, this.m_desc.Value);
				}
				else
				{
					this.m_desc.HumanIndex = (byte)manager.GetCurSession().GetHumanIndexById(this.m_desc.From);
					// A positive MoveY while the human is running to a target first broadcasts a
					// target message with TargetCharacterId -1. That message goes out before the
					// state change itself.
					if (action == CharacterStateControllerHuman.Action.MoveY && this.m_desc.Value > 0f && human.GetStateController().IsRunToTarget)
					{
						CmdCharacterTargetOppDesc cmdNoLockDesc = CmdDesc.Get<CmdCharacterTargetOppDesc>();
						cmdNoLockDesc.CharacterIndex = this.m_desc.HumanIndex;
						cmdNoLockDesc.TargetCharacterId = -1;
						manager.SendCmd(cmdNoLockDesc, CmdSendMode.ToEveryBody);
					}
					manager.SendCmd(this.m_desc, CmdSendMode.ToEveryBody);
				}
			}
			else
			{
				CharacterHuman ownerHuman = manager.GetCurSession().Humans[this.m_desc.HumanIndex];
				ownerHuman.GetStateController().SetForceState(action, this.m_desc.Value);
			}
		}
}
