/*
 * Weapon commands. CmdUpdateEquipment replaces a human's weapons with a shop weapon set; on the
 * server it rewrites PlayerIndex from the sender and rebroadcasts. The other handlers find a
 * weapon in WeaponManager's list by WeaponUID, after ValidateWeaponUID has passed in Validate.
 * They then break, attach, detach or destroy it, or move it to the broken list. The UIDs given to
 * newly equipped weapons come from WeaponManager.LastWeaponUID, the same field these lookups match
 * against.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdUpdateEquipment : CmdHandler<CmdUpdateEquipmentDesc>
{
		public CmdUpdateEquipment()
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
			MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
			// When a client's request reaches the server, it is stamped with the sender's own
			// human index, overwriting whatever PlayerIndex it carried. It is then sent to
			// everybody, and this branch does not change equipment on the server.
			if (manager.IsServer() && this.m_desc.From != manager.Connection.ServerId)
			{
				this.m_desc.PlayerIndex = (byte)SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetHumanIndexById(this.m_desc.From);
				manager.SendCmd(base.CmdDesc, CmdSendMode.ToEveryBody);
			}
			else
			{
				CharacterHuman ownerHuman = manager.GetCurSession().GetHumanByIndex(this.m_desc.PlayerIndex);
				Weapon weaponRight = ownerHuman.GetWeaponRight();
				Weapon weaponLeft = ownerHuman.GetWeaponLeft();
				// Existing weapons in both hands are destroyed first, each only if present, before
				// the weapon set with WeaponSetID is bought for the human.
				if (weaponRight != null)
				{
					SingletonManual<WeaponManager>.Instance.DestroyWeapon(weaponRight, false, true);
				}
				if (weaponLeft != null)
				{
					SingletonManual<WeaponManager>.Instance.DestroyWeapon(weaponLeft, false, true);
				}
				Singleton<ShopManager>.Instance.GetItemById<ShopItemWeaponSet>(this.m_desc.WeaponSetID).Buy(ownerHuman);
				// Each new weapon takes the current LastWeaponUID, and the counter is then
				// increased, right hand before left. For example, with LastWeaponUID 10 and both
				// hands filled, right gets 10, left gets 11 and the counter ends at 12. With only
				// one hand filled, only one id is used.
				if (ownerHuman.GetWeaponRight() != null)
				{
					ownerHuman.GetWeaponRight().WeaponUID = SingletonManual<WeaponManager>.Instance.LastWeaponUID;
					SingletonManual<WeaponManager>.Instance.LastWeaponUID += 1u;
				}
				if (ownerHuman.GetWeaponLeft() != null)
				{
					ownerHuman.GetWeaponLeft().WeaponUID = SingletonManual<WeaponManager>.Instance.LastWeaponUID;
					SingletonManual<WeaponManager>.Instance.LastWeaponUID += 1u;
				}
			}
		}
}

public class CmdBreakWeapon : CmdHandler<CmdBreakWeaponDesc>
{
		public CmdBreakWeapon()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.ValidateWeaponUID(this.m_desc.WeaponUID);
		}

		public override void Execute()
		{
			base.Execute();
			Weapon weapon = SingletonManual<WeaponManager>.Instance.GetWeapons().Find((Weapon w) => w.WeaponUID == this.m_desc.WeaponUID);
			weapon.FinishBreak();
		}
}

public class CmdCharacterAttachWeapon : CmdHandler<CmdCharacterAttachWeaponDesc>
{
		public CmdCharacterAttachWeapon()
		{
		}

		public override bool Validate()
		{
			// Both the human index and the weapon UID are checked before Execute indexes Humans
			// and searches the weapon list.
			return base.Validate() && this.ValidateHumanIndex(this.m_desc.HumanIndex) && this.ValidateWeaponUID(this.m_desc.WeaponUID);
		}

		public override void Execute()
		{
			base.Execute();
			CharacterHuman character = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().Humans[this.m_desc.HumanIndex];
			Weapon weapon = SingletonManual<WeaponManager>.Instance.GetWeapons().Find((Weapon w) => w.WeaponUID == this.m_desc.WeaponUID);
			character.AttachWeapon(weapon, this.m_desc.DoubleSword, true);
		}
}

public class CmdCharacterDetachWeapon : CmdHandler<CmdCharacterDetachWeaponDesc>
{
		public CmdCharacterDetachWeapon()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.ValidateHumanIndex(this.m_desc.HumanIndex) && this.ValidateWeaponUID(this.m_desc.WeaponUID);
		}

		public override void Execute()
		{
			base.Execute();
			CharacterHuman character = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().Humans[this.m_desc.HumanIndex];
			Weapon weapon = SingletonManual<WeaponManager>.Instance.GetWeapons().Find((Weapon w) => w.WeaponUID == this.m_desc.WeaponUID);
			character.DetachWeapon(weapon, this.m_desc.NoFreeHand, true);
		}
}

public class CmdDestroyWeapon : CmdHandler<CmdDestroyWeaponDesc>
{
		public CmdDestroyWeapon()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.ValidateWeaponUID(this.m_desc.WeaponUID);
		}

		public override void Execute()
		{
			base.Execute();
			Weapon weapon = SingletonManual<WeaponManager>.Instance.GetWeapons().Find((Weapon w) => w.WeaponUID == this.m_desc.WeaponUID);
			// Destroys the weapon with the same false and true arguments that CmdUpdateEquipment
			// uses when clearing a human's hands.
			SingletonManual<WeaponManager>.Instance.DestroyWeapon(weapon, false, true);
		}
}

public class CmdWeaponMoveToBrokenList : CmdHandler<CmdWeaponMoveToBrokenListDesc>
{
		public CmdWeaponMoveToBrokenList()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.ValidateWeaponUID(this.m_desc.WeaponUID);
		}

		public override void Execute()
		{
			base.Execute();
			Weapon weapon = SingletonManual<WeaponManager>.Instance.GetWeapons().Find((Weapon w) => w.WeaponUID == this.m_desc.WeaponUID);
			SingletonManual<WeaponManager>.Instance.MoveToBrokenList(weapon, true);
		}
}
