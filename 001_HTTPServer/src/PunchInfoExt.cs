using System.Collections.Generic;
using NetPunchInfo = LORROTEC.MultiplayerCommands.PunchInfo;

/// <summary>
/// Turns a punch into the form the network carries and back: characters and traps by their index
/// in the managers' lists (the same order on every peer), the weapon by its unique id.
/// </summary>
public static class PunchInfoExt
{
    public static void CopyFrom(this NetPunchInfo net, Punchable.PunchInfo info)
    {
        List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();

        net.DamageDone = info.m_damageDone;
        net.StunningPower = info.m_stunningPower;
        net.StunningTime = info.m_stunningTime;
        net.PenetrationPower = info.m_penetrationPower;
        net.BleedingPower = info.m_bleedingPower;
        net.TrapTime = info.m_trapTime;
        net.Type = (byte)info.m_type;
        net.Valid = info.m_valid;
        net.EnemyIndex = info.m_enemy != null ? characters.IndexOf(info.m_enemy) : -1;
        net.EnemiesIndices.Clear();
        foreach (Character enemy in info.m_enemies)
        {
            int index = characters.IndexOf(enemy);
            if (index >= 0)
            {
                net.EnemiesIndices.Add(index);
            }
        }
        net.WeaponUID = info.m_weapon != null ? (long)info.m_weapon.WeaponUID : -1;
        net.WeaponEffectId = info.m_weaponEffectId;
        net.TrapIndex = info.m_trap != null ? SingletonManual<TrapManager>.Instance.GetTraps().IndexOf(info.m_trap) : -1;
        net.BeBlocked = info.m_beBlocked;
        net.PartHide = (byte)info.m_partHide;
        net.PartCutoff = (byte)info.m_partCutoff;
        net.PartPrecut = (byte)info.m_partPrecut;
        net.NeedPlayAnimation = info.m_needPlayAnimation;
    }

    /// <summary>
    /// Indices and ids that name nothing on this peer give null.
    /// </summary>
    public static void CopyTo(this NetPunchInfo net, Punchable.PunchInfo info)
    {
        List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();

        info.m_damageDone = net.DamageDone;
        info.m_stunningPower = net.StunningPower;
        info.m_stunningTime = net.StunningTime;
        info.m_penetrationPower = net.PenetrationPower;
        info.m_bleedingPower = net.BleedingPower;
        info.m_trapTime = net.TrapTime;
        info.m_type = (PunchType)net.Type;
        info.m_valid = net.Valid;
        info.m_enemy = At(characters, net.EnemyIndex);
        info.m_enemies.Clear();
        foreach (int index in net.EnemiesIndices)
        {
            Character enemy = At(characters, index);
            if (enemy != null)
            {
                info.m_enemies.Add(enemy);
            }
        }
        info.m_weapon = net.WeaponUID >= 0
            ? SingletonManual<WeaponManager>.Instance.GetWeapons().Find(w => w.WeaponUID == (uint)net.WeaponUID)
            : null;
        info.m_weaponEffectId = net.WeaponEffectId;
        info.m_trap = At(SingletonManual<TrapManager>.Instance.GetTraps(), net.TrapIndex);
        info.m_beBlocked = net.BeBlocked;
        info.m_partHide = (CharacterPart)net.PartHide;
        info.m_partCutoff = (CharacterPart)net.PartCutoff;
        info.m_partPrecut = (CharacterPart)net.PartPrecut;
        info.m_needPlayAnimation = net.NeedPlayAnimation;
    }

    private static T At<T>(List<T> list, int index) where T : class
    {
        return index >= 0 && index < list.Count ? list[index] : null;
    }
}
