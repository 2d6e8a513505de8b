/*
 * Keeps trap state in step across peers. The bind, catch, free and unbind handlers share one
 * pattern. When this peer is the server and the sender is a client, the command is only
 * rebroadcast to everybody. In every other case the effect is applied locally. The foothold
 * handler has no such split and calls IncreaseState on any receiver. Validate checks the trap and
 * character indexes before Execute uses them on the TrapManager and CharacterManager lists.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;
using System.Collections.Generic;

public class CmdFootholdIncreaseState : CmdHandler<CmdFootholdIncreaseStateDesc>
	{
		public CmdFootholdIncreaseState()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			res &= this.ValidateTrapIndex(this.m_desc.TrapIndex);
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			TrapFoothold foothold = (SingletonManual<TrapManager>.Instance.GetTraps()[this.m_desc.TrapIndex] as TrapFoothold);
			foothold.IncreaseState();
		}
}

public class CmdTrapBind : CmdHandler<CmdTrapBindDesc>
{
		public CmdTrapBind()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			res &= this.ValidateCharacterIndex(this.m_desc.CharacterIndex, false);
			res &= this.ValidateTrapIndex(this.m_desc.TrapIndex);
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			// The condition holds only when this peer is the server and the sender is not the
			// server's own id. The server then forwards the unchanged descriptor to everybody
			// instead of binding locally.
			if (SingletonGameObject<MultiPlayerManager>.Instance.IsServer() && this.m_desc.From != SingletonGameObject<MultiPlayerManager>.Instance.Connection.ServerId)
			{
				SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(base.CmdDesc, CmdSendMode.ToEveryBody);
			}
			else
			{
				Character character = SingletonManual<CharacterManager>.Instance.GetCharacters()[this.m_desc.CharacterIndex];
				Trap trap = SingletonManual<TrapManager>.Instance.GetTraps()[this.m_desc.TrapIndex];
				SingletonManual<TrapManager>.Instance.Bind(trap, character, true);
			}
		}
}

public class CmdTrapCatch : CmdHandler<CmdTrapCatchDesc>
{
		public CmdTrapCatch()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			res &= this.ValidateCharacterIndex(this.m_desc.CharacterIndex, false);
			// Both the caught character and the initiator must pass the index check, because
			// Execute reads both from the same CharacterManager list.
			res &= this.ValidateCharacterIndex(this.m_desc.CharacterInitiatorIndex, false);
			res &= this.ValidateTrapIndex(this.m_desc.TrapIndex);
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			if (SingletonGameObject<MultiPlayerManager>.Instance.IsServer() && this.m_desc.From != SingletonGameObject<MultiPlayerManager>.Instance.Connection.ServerId)
			{
				SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(base.CmdDesc, CmdSendMode.ToEveryBody);
			}
			else
			{
				List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
				Character character = characters[this.m_desc.CharacterIndex];
				Character characterInitiator = characters[this.m_desc.CharacterInitiatorIndex];
				Trap trap = SingletonManual<TrapManager>.Instance.GetTraps()[this.m_desc.TrapIndex];
				SingletonManual<TrapManager>.Instance.OnCatchTrap(trap, character, characterInitiator, true);
			}
		}
}

public class CmdTrapFree : CmdHandler<CmdTrapFreeDesc>
{
		public CmdTrapFree()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			// Freeing needs only the character: no trap index is checked, and OnFreeTrap receives
			// only the character.
			res &= this.ValidateCharacterIndex(this.m_desc.CharacterIndex, false);
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			if (SingletonGameObject<MultiPlayerManager>.Instance.IsServer() && this.m_desc.From != SingletonGameObject<MultiPlayerManager>.Instance.Connection.ServerId)
			{
				SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(base.CmdDesc, CmdSendMode.ToEveryBody);
			}
			else
			{
				Character character = SingletonManual<CharacterManager>.Instance.GetCharacters()[this.m_desc.CharacterIndex];
				SingletonManual<TrapManager>.Instance.OnFreeTrap(character, true);
			}
		}
}

public class CmdTrapUnbind : CmdHandler<CmdTrapUnbindDesc>
{
		public CmdTrapUnbind()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			res &= this.ValidateCharacterIndex(this.m_desc.CharacterIndex, false);
			res &= this.ValidateTrapIndex(this.m_desc.TrapIndex);
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			// Uses the same forward-or-apply split as CmdTrapBind, here ending in Unbind with the
			// trap and character.
			if (SingletonGameObject<MultiPlayerManager>.Instance.IsServer() && this.m_desc.From != SingletonGameObject<MultiPlayerManager>.Instance.Connection.ServerId)
			{
				SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(base.CmdDesc, CmdSendMode.ToEveryBody);
			}
			else
			{
				Character character = SingletonManual<CharacterManager>.Instance.GetCharacters()[this.m_desc.CharacterIndex];
				Trap trap = SingletonManual<TrapManager>.Instance.GetTraps()[this.m_desc.TrapIndex];
				SingletonManual<TrapManager>.Instance.Unbind(trap, character, true);
			}
		}
}
