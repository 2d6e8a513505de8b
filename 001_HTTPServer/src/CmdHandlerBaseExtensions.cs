/*
 * Provides extension checks that command handlers run before acting on a received command. Each
 * check returns true when the value is acceptable. Otherwise it reports the reason through
 * LogValidateError and returns false, leaving the caller to reject the command. Role checks go
 * through CmdDesc.NetworkChecker, while index and id checks compare against lists held by the
 * game's singleton managers, so the results depend on the current session.
 */
using SM_NetworkCore;
using UnityEngine;

public static class CmdHandlerBaseExtensions
{
    public static string GetGUID(this NetworkConnection _this, int playerId)
    {
        // The id's decimal text is returned as its GUID, for example "3" for player 3.
        return playerId.ToString();
    }

    public static bool CheckForClient(this CmdHandlerBase _this)
    {
        // Without a registered checker the role cannot be known, so the command is rejected rather
        // than assumed valid.
        if (CmdDesc.NetworkChecker == null)
        {
            _this.LogValidateError("NetworkChecker not initialized! Call CmdDesc.SetNetworkChecker(INetworkChecker) method.");
            return false;
        }
        if (!CmdDesc.NetworkChecker.IsClient())
        {
            _this.LogValidateError("Packet can be processed only by the client");
            return false;
        }

        return true;
    }

    public static bool CheckForServer(this CmdHandlerBase _this)
    {
        if (CmdDesc.NetworkChecker == null)
        {
            _this.LogValidateError("NetworkChecker not initialized! Call CmdDesc.SetNetworkChecker(INetworkChecker) method.");
            return false;
        }
        if (!CmdDesc.NetworkChecker.IsServer())
        {
            _this.LogValidateError("Packet can be processed only by the server");
            return false;
        }
        return true;
    }

    public static bool ValidatePlayerId(this CmdHandlerBase _this, int playerId)
    {
        var index = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby().GetPlayerIndex(playerId);
        // GetPlayerIndex returns -1 for an id that is not in the current lobby.
        if (index == -1)
        {
            _this.LogValidateError("Wrong PlayerId " + playerId);
            return false;
        }
        return true;
    }

    public static bool ValidateHumanIndex(this CmdHandlerBase _this, int index)
    {
        // Only the upper bound is checked: with 3 humans, index 3 fails and 0 to 2 pass.
        if (index >= SingletonManual<CharacterManager>.Instance.GetHumans().Count)
        {
            _this.LogValidateError("Wrong HumanIndex " + index + " but total count is " + SingletonManual< CharacterManager>.Instance.GetHumans().Count);
            return false;
        }
        return true;
    }

    public static bool ValidateCharacterIndex(this CmdHandlerBase _this, int index, bool canBeNull = false)
    {
        // When canBeNull is true, 255 is accepted before the range check as the marker for no
        // character.
        if (canBeNull && index == 255)
        {
            return true;
        }
        if (index >= SingletonManual<CharacterManager>.Instance.GetCharacters().Count)
        {
            _this.LogValidateError("Wrong CharacterIndex " + index + " but total count is " + SingletonManual<CharacterManager>.Instance.GetCharacters().Count);
            return false;
        }
        return true;
    }

    public static bool ValidateWeaponUID(this CmdHandlerBase _this, uint uid)
    {
        // The uid must match the WeaponUID of some weapon currently listed by WeaponManager.
        if (!SingletonManual<WeaponManager>.Instance.GetWeapons().Exists(w => w.WeaponUID == uid))
        {
            _this.LogValidateError("Wrong WeaponUID " + uid);
            return false;
        }
        return true;
    }

    public static bool ValidateTrapIndex(this CmdHandlerBase _this, int index)
    {
        if (index >= SingletonManual<TrapManager>.Instance.GetTraps().Count)
        {
            _this.LogValidateError("Wrong TrapIndex " + index + " but total count is " + SingletonManual<TrapManager>.Instance.GetTraps().Count);
            return false;
        }
        return true;
    }

    public static bool ValidateButtonIndex(this CmdHandlerBase _this, byte index)
    {
        if (index >= SingletonManual<ButtonManager>.Instance.GetButtons().Count)
        {
            _this.LogValidateError("Wrong ButtonIndex " + index + " but total count is " + SingletonManual<ButtonManager>.Instance.GetButtons().Count);
            return false;
        }
        return true;
    }

    public static bool ValidateRespawnPointIndex(this CmdHandlerBase _this, byte index)
    {
        // Only the first spawn group's respawn points are counted.
        if (index >= SingletonManual<ScenarioManager>.Instance.RespawnGroups.GetSpawnGroups()[0].RespawnPoints.Count)
        {
            _this.LogValidateError("Wrong RespawnPointIndex " + index + " but total count is " + SingletonManual<ScenarioManager>.Instance.RespawnGroups.GetSpawnGroups()[0].RespawnPoints.Count);
            return false;
        }
        return true;
    }

    public static bool ValidateBoosterIndex(this CmdHandlerBase _this, byte humanIndex, byte boosterIndex)
    {
        // The human index is checked first, so GetHumanByIndex below is only reached with an index
        // below the human count.
        if (!ValidateHumanIndex(_this, humanIndex))
        {
            return false;
        }

        var human = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetHumanByIndex(humanIndex);
        var bc = SingletonManual<BoosterManager>.Instance.GetBoosterController(human);
        if (bc == null)
        {
            _this.LogValidateError(string.Format("BoosterController not found for human '{0}'", human.name));
            return false;
        }

        var booster = bc.GetBooster(boosterIndex);
        if (booster == null)
        {
            _this.LogValidateError(string.Format("Not valid booster index '{0}' for human '{1}'", boosterIndex, human.name));
            return false;
        }
        return true;
    }
}
