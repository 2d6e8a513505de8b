using System;
using System.Collections.Generic;

/// <summary>
/// Counters for what the player did to enemies. The order matters for loading, which casts
/// consecutive integers back to keys, so new members belong at the end.
/// </summary>
public class StGoodFighting
{
    public enum Key
    {
        st_kill_all,
        st_kill_standart,
        st_kill_thin,
        st_kill_fat,
        st_kill_giant,
        st_kill_boss,
        st_kill_kaysan,  // Кайсан WithTown
        st_kill_byark,    // Ярк Gora
        st_kill_Kolhid,  // Колхид TempleEntrance
        st_kill_Spikula,  // Шипула ShipulaCathedrals
        st_kill_lion,
        st_kill_statue,
        st_kill_with_no_damage, // убийство без единого повреждения
        st_kill_with_crowd_weapon, // убийство своим оружием из толпы
        st_kill_with_enemy_weapon, // убийство вражеским оружием
        st_kill_with_different_weapon, // убийство разным оружием
        st_kill_with_only_super, //уб ийство только супер-ударами
        st_kill_3_in_40seconds,
        st_kill_4_in_30seconds,
        st_dmg_all,
        st_dmg_sword,
        st_dmg_mace,
        st_dmg_spear,
        st_dmg_shield,
        st_dmg_hand,
        st_stun_total,
        st_stun_standart,
        st_stun_thin,
        st_stun_fat,
        st_stun_giant,
        st_stun_boss,
        st_gore_all,
        st_gore_standart,
        st_gore_thin,
        st_gore_fat,
        st_gore_giant,
        st_gore_boss,
        st_gore_foothold,
        st_gore_handoffate,
        st_gore_stunned,
        st_shield_block,
        st_evasion,
        st_evasion_lion,
        st_super_punch,
        st_unique_punch,
        st_lost_blood_enemy,
        st_bleed_enemy,
        st_bleed_enemy_different,
        st_penetrate_block,
        st_penetrate_block_different,
        st_stun_mace,
        st_stun_mace_different,
    }

    // prefix st_ so that keys do not conflict with keys of OTHER implementations of IStorable
    private Dictionary<Key, int> m_values = new Dictionary<Key, int>();

    public StGoodFighting()
    {
        var count = Enum.GetValues(typeof(Key)).Length;
        for (int i = 0; i < count; i++)
        {
            m_values.Add((Key)i, 0);
        }
    }

    public Dictionary<Key, int> GetValues()
    {
        return m_values;
    }
}
