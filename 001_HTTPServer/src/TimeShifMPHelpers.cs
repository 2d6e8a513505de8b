/*
 * Static helpers for multiplayer code. MultiplayerHelper caches MultiPlayerManager and answers
 * questions about the current session: whether a player is local or the server, and which
 * character belongs to a player id. It also builds the local respawn loadout and player info from
 * the Profile, reads respawn points from the first spawn group, and picks random default names.
 * ArgumentLine holds server launch settings, each with a default value. PunchInfoExtensions
 * converts between Punchable.PunchInfo, which holds object references, and the compact PunchInfo,
 * which holds indices, UIDs and sentinels; CopyFrom and CopyTo mirror each other.
 */
using HTTPServer;
using LORROTEC.MultiplayerCommands;
using SM_Core;
using SM_NetworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MultiplayerHelper
{
    /// <summary>
    /// Filled from the singleton on first use and kept in the static field, so later calls skip the
    /// singleton lookup.
    /// </summary>
    static private MultiPlayerManager m_instance = null;
    /// <summary>
    /// One generator, created with the class and shared by every GetDefaultName call.
    /// </summary>
    static private readonly System.Random sm_random = new System.Random();
    static private MultiPlayerManager Instance
    {
        get { return m_instance ?? (m_instance = SingletonGameObject<MultiPlayerManager>.Instance); }
    }

    static public bool IsLocal(this PlayerInfo playerInfo)
    {
        return playerInfo.Id == Instance.GetCurSession().LocalPlayerId;
    }

    static public bool IsServer(this PlayerInfo playerInfo)
    {
        return playerInfo.Id == Instance.Connection.ServerId;
    }

    /// <summary>
    /// The handler argument is not read; the extension lets command handlers write
    /// this.MPManager().
    /// </summary>
    static public MultiPlayerManager MPManager(this CmdHandlerBase handler)
    {
        return Instance;
    }

    static public Character GetCharacter(int playerId)
    {
        var session = Instance.GetCurSession();
        // The lobby turns a player id into that player's position, which is used as the index into
        // Humans, so both lists must share one order.
        return session.Humans[session.GetLobby().GetPlayerIndex(playerId)];
    }

    static public int GetLocalId()
    {
        return Instance.GetCurSession().LocalPlayerId;
    }

    static public int GetLocalIndex()
    {
        return Instance.GetCurSession().GetLobby().GetLocalPlayerIndex();
    }

    /// <summary>
    /// Builds the local player's respawn loadout from the real-time mode settings: the weapon set
    /// becomes its two weapon ids through the shop, and each booster slot gets its count from the
    /// inventory.
    /// </summary>
    static public RespawnData GetLocalData()
    {
        var profile = SingletonGameObject<Profile>.Instance;
        RespawnData respawnData = new RespawnData();
        ModeSettingsBase modeSettings = profile.GetRealTimeSettings();
        respawnData.m_playerId = GetLocalId();
        respawnData.m_armorSetID = modeSettings.ArmorSetID;
        var weaponSetItem = Singleton<ShopManager>.Instance.GetItemById<ShopItemWeaponSet>(modeSettings.WeaponSetID);
        respawnData.m_firstWeaponID = weaponSetItem.FirstWeaponId;
        respawnData.m_secondWeaponID = weaponSetItem.SecondWeaponId;
        respawnData.m_firstBoosterID = modeSettings.FirstBoosterID;
        respawnData.m_firstBoosterCount = profile.GetInventory().GetBoosterCount(respawnData.m_firstBoosterID);
        respawnData.m_secondBoosterID = modeSettings.SecondBoosterID;
        respawnData.m_secondBoosterCount = profile.GetInventory().GetBoosterCount(respawnData.m_secondBoosterID);
        respawnData.m_thirdBoosterID = modeSettings.ThirdBoosterID;
        respawnData.m_thirdBoosterCount = profile.GetInventory().GetBoosterCount(respawnData.m_thirdBoosterID);

        respawnData.m_skillHealth = modeSettings.Skills.GetSkillHealth();
        respawnData.m_skillStamina = modeSettings.Skills.GetSkillStamina();
        respawnData.m_skillAttack = modeSettings.Skills.GetSkillAttack();
        respawnData.m_skillDefence = modeSettings.Skills.GetSkillDefence();
        // Health starts at the value GetHealth derives from the health skill level.
        respawnData.m_currentHealth = modeSettings.Skills.GetHealth(respawnData.m_skillHealth);

        return respawnData;
    }

    /// <summary>
    /// Both overloads and GetRespawnPoints read only the first spawn group.
    /// </summary>
    static public RespawnPoint GetRespawnPoint(int index)
    {
        var group = SingletonManual<ScenarioManager>.Instance.RespawnGroups.GetSpawnGroups()[0];
        return SingletonManual<ScenarioManager>.Instance.RespawnGroups.GetSpawnGroups()[0].RespawnPoints[index];
    }

    static public RespawnPoint GetRespawnPoint(CharacterHuman human)
    {
        var group = SingletonManual<ScenarioManager>.Instance.RespawnGroups.GetSpawnGroups()[0];
        // Matches the point whose respawn holds this exact character; List.Find yields the default
        // value when none does.
        return group.RespawnPoints.Find(c => c.Respawn.Character == human);
    }

    static public List<RespawnPoint> GetRespawnPoints()
    {
        return SingletonManual<ScenarioManager>.Instance.RespawnGroups.GetSpawnGroups()[0].RespawnPoints;
    }

    static public void FillLocalDataInPlayerInfo(PlayerInfo pi)
    {
        OnlineSettings online = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
        pi.MpuId = online.PlayerId;
        pi.Token = online.PlayerToken;
        // A name still equal to the default is sent as an empty string.
        if (online.PlayerName != online.PlayerDefaultName)
            pi.Name = online.PlayerName;
        else
            pi.Name = string.Empty;

        // In the default unchecked context these casts keep only the low 8 bits, so 300 fame
        // points would be sent as 44.
        pi.FamePoints = (byte)online.GetHallOfFame().FamePoints;
        pi.AOFLevel = (byte)online.GetHallOfFame().CurrentHallLevel;
        // The platform is always reported as Android.
        pi.Platform = PlayerInfo.PlatformType.Android;
    }
    
    /// <summary>
    /// Draws random default names until one is not used by any player in the lobby, which is cast
    /// to LobbyPvP.
    /// </summary>
    static public string GetNameForClient()
    {
        var lobby = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby() as LobbyPvP;
        string name = string.Empty;

        do
        {
            name = GetDefaultName();
        } while (lobby.Players.Find(pl => pl.Name == name) != null);

        return name;
    }

    static public string GetDefaultName()
    {
        string name = string.Empty;
        var names = SingletonGameObject<MultiPlayerManager>.Instance.DefaultNames;
        // The upper bound is exclusive, so with 5 names indx runs from 0 to 4.
        int indx = sm_random.Next(0,names.Count);
        name = names[indx];

        return name;
    }


    static public class ArgumentLine
    {
        /// <summary>
        /// Runs once, on first access to any property, so the values are fixed from then on.
        /// </summary>
        static ArgumentLine()
        {
            Port = GetArgInt("-port", 27050);
            // UnityEngine.Random.Range with ints excludes the maximum, so the default arena is 0
            // to 3.
            ArenaType = GetArgInt("-arena", UnityEngine.Random.Range(0, 4));
            HallOfFame = GetArgInt("-hof", 1);
            PlayersLimit = GetArgInt("-limit", 4);
            MpuID = GetArgInt("-id", 900);
            MpuToken = GetArgString("-token", "0123456789");
            AutoRebootTime = GetArgInt("-autoreboot", -1);
        }

        static private int GetArgInt(string argName, int defaultValue)
        {
            // Calls Assert.Throw and returns defaultValue without reading argName; GetArgString
            // does the same.
            Assert.Throw("Use this method for MP_HOST or MP_BOT only. Now return default value");
            return defaultValue;
        }

        static private string GetArgString(string argName, string defaultValue)
        {
            Assert.Throw("Use this method for MP_HOST or MP_BOT only. Now return default value");
            return defaultValue;
        }

        static public int Port { get; private set; }
        static public int ArenaType { get; private set; }
        static public int HallOfFame { get; private set; }
        static public int PlayersLimit { get; private set; }
        static public int MpuID { get; private set; }
        static public string MpuToken { get; private set; }
        static public int AutoRebootTime { get; private set; }
    }
}

public static class PunchInfoExtensions
{
    /// <summary>
    /// Flattens a Punchable.PunchInfo into the compact form: references become indices or UIDs,
    /// enums become bytes, and a missing reference becomes a sentinel.
    /// </summary>
    static public void CopyFrom(this PunchInfo _this, Punchable.PunchInfo other)
    {
        var characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
        var weapons = SingletonManual<WeaponManager>.Instance.GetWeapons();
        var traps = SingletonManual<TrapManager>.Instance.GetTraps();

        _this.DamageDone = other.m_damageDone;
        _this.StunningPower = other.m_stunningPower;
        _this.StunningTime = other.m_stunningTime;
        _this.PenetrationPower = other.m_penetrationPower;
        _this.BleedingPower = other.m_bleedingPower;
        _this.TrapTime = other.m_trapTime;

        _this.PunchType = (byte)other.m_type;
        _this.Valid = other.m_valid;
        _this.BeBlocked = other.m_beBlocked;
        _this.PartHide = (byte)other.m_partHide;
        _this.PartCutoff = (byte)other.m_partCutoff;
        _this.PartPrecut = (byte)other.m_partPrecut;
        _this.NeedPlayAnimation = other.m_needPlayAnimation;
        _this.EnemyIndexes.Clear();
        // Enemies are stored as indices into the character list; one not in the list gives IndexOf
        // -1, which becomes 255 as a byte.
        foreach (var enemy in other.m_enemies)
        {
            var ind = characters.IndexOf(enemy);
            _this.EnemyIndexes.Add((byte)ind);
        }

        // The sentinels are 0xFF for no enemy, 0xFFFF for no trap and 0xFFFFFFFF for no weapon;
        // weapons go by UID rather than list position.
        if (other.m_enemy == null)    _this.EnemyIndex = 0xFF;
        else                          _this.EnemyIndex = (byte)characters.IndexOf(other.m_enemy);
        if (other.m_trap == null)     _this.TrapIndex = 0xFFFF;
        else                          _this.TrapIndex = (ushort)traps.IndexOf(other.m_trap);
        if (other.m_weapon == null) _this.WeaponUID = 0xFFFFFFFF;
        else                        _this.WeaponUID = other.m_weapon.WeaponUID;
        _this.WeaponEffectId = other.m_weaponEffectId;
    }

    /// <summary>
    /// Rebuilds references from the indices using the local character, weapon and trap lists, so
    /// both sides must list characters and traps in the same order.
    /// </summary>
    static public void CopyTo(this PunchInfo _this, Punchable.PunchInfo other)
    {
        var characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
        var weapons = SingletonManual<WeaponManager>.Instance.GetWeapons();
        var traps = SingletonManual<TrapManager>.Instance.GetTraps();

        other.m_damageDone = _this.DamageDone;
        other.m_stunningPower = _this.StunningPower;
        other.m_stunningTime = _this.StunningTime;
        other.m_penetrationPower = _this.PenetrationPower;
        other.m_bleedingPower = _this.BleedingPower;
        other.m_trapTime = _this.TrapTime;

        other.m_type = (PunchType)_this.PunchType;
        other.m_valid = _this.Valid;
        other.m_beBlocked = _this.BeBlocked;
        other.m_partHide = (CharacterPart)_this.PartHide;
        other.m_partCutoff = (CharacterPart)_this.PartCutoff;
        other.m_partPrecut = (CharacterPart)_this.PartPrecut;
        other.m_needPlayAnimation = _this.NeedPlayAnimation;
        // An index past the end of the character list is skipped, which drops the 255 written for
        // an unknown enemy while there are fewer than 256 characters.
        other.m_enemies.Clear();
        foreach (var char_indx in _this.EnemyIndexes)
        {
            if (char_indx >= characters.Count)
                continue;
            var human = characters[char_indx];
            other.m_enemies.Add(human);
        }

        // A sentinel or out-of-range index leaves the reference null instead of throwing.
        if (_this.EnemyIndex == 0xFF || _this.EnemyIndex >= characters.Count) other.m_enemy = null;
        else                          other.m_enemy = characters[_this.EnemyIndex];
        if (_this.WeaponUID == 0xFFFFFFFF) other.m_weapon = null;
        else                              other.m_weapon = weapons.Find(w => w.WeaponUID == _this.WeaponUID);
        other.m_weaponEffectId = _this.WeaponEffectId;
        if (_this.TrapIndex == 0xFFFF || _this.TrapIndex >= traps.Count) other.m_trap = null;
        else                          other.m_trap = traps[_this.TrapIndex];
    }
}
