/*
 * Two handlers apply a health delta to the character at CharacterIndex, one through IncreaseHealth
 * and the other through OverIncreaseHealth. Both run ValidateCharacterIndex with false as the
 * second argument before Execute uses the index. The index selects from CharacterManager's
 * character list, not from the session's Humans.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdCharacterIncreaseHealth : CmdHandler<CmdCharacterIncreaseHealthDesc>
	{
		public CmdCharacterIncreaseHealth()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.ValidateCharacterIndex(this.m_desc.CharacterIndex, false);
		}

		public override void Execute()
		{
			base.Execute();
			Character character = SingletonManual<CharacterManager>.Instance.GetCharacters()[this.m_desc.CharacterIndex];
			character.GetHealth().IncreaseHealth(this.m_desc.DeltaHealth, true);
		}
}

public class CmdCharacterOverIncreaseHealth : CmdHandler<CmdCharacterOverIncreaseHealthDesc>
{
		public CmdCharacterOverIncreaseHealth()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.ValidateCharacterIndex(this.m_desc.CharacterIndex, false);
		}

		public override void Execute()
		{
			base.Execute();
			Character character = SingletonManual<CharacterManager>.Instance.GetCharacters()[this.m_desc.CharacterIndex];
			character.GetHealth().OverIncreaseHealth(this.m_desc.DeltaHealth, true);
		}
}
