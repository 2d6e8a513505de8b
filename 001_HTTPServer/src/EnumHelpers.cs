/*
 * Extension methods that let enum values of several game types answer simple questions about
 * themselves, mostly single equality checks such as level.IsDesert() or state.IsMainMenu(). A few
 * do more. ToTextId maps level types to chapter text keys and GetLabel builds a trophy label key.
 * IsSpecial and IsInfo test membership in a small group of values, and the two HasFlag overloads
 * test bit overlap on sound flags.
 */
using UnityEngine;
using System;

public static class EnumHelpers
{
    /// <summary>
    /// Each Is... predicate compares against exactly one member. The IsNumber variants test for the
    /// member named Number.
    /// </summary>
    public static bool IsForest( this GameManager.LevelType _this )
	{
		return _this == GameManager.LevelType.Forest;
	}

	public static bool IsDesert( this GameManager.LevelType _this )
	{
		return _this == GameManager.LevelType.Desert;
	}

	public static bool IsMountain( this GameManager.LevelType _this )
	{
		return _this == GameManager.LevelType.Mountain;
	}

	public static bool IsCity( this GameManager.LevelType _this )
	{
		return _this == GameManager.LevelType.City;
	}

	public static bool IsNumber( this GameManager.LevelType _this )
	{
		return _this == GameManager.LevelType.Number;
    }

    public static string ToTextId(this GameManager.LevelType _this)
    {
        // Forest maps to chapter_01, Desert to chapter_02, Mountain to chapter_03 and City to
        // chapter_04.
        switch (_this)
        {
            case GameManager.LevelType.Forest:
                return "chapter_01";

            case GameManager.LevelType.Desert:
                return "chapter_02";
                
            case GameManager.LevelType.Mountain:
                return "chapter_03";
                
            case GameManager.LevelType.City:
                return "chapter_04";
                
            // Any other value, Number included, reaches Assert.Throw with the value in the
            // message. If that call returns, the caller gets an empty string instead of a key.
            default:
                Assert.Throw("Unknown level type " + _this);
                return string.Empty;
        }
    }

	public static bool IsSingleMode( this GameManager.State _this )
	{
		return _this == GameManager.State.SingleMode;
	}

    public static bool IsMPTimeShiftMode(this GameManager.State _this)
    {
        return _this == GameManager.State.MPTimeShiftMode;
    }

    public static bool IsMPRealTimeMode( this GameManager.State _this )
	{
		return _this == GameManager.State.MPRealTimeMode;
	}

	public static bool IsMainMenu( this GameManager.State _this )
	{
		return _this == GameManager.State.MainMenu;
	}

	public static bool IsTutorial( this GameManager.State _this )
	{
		return _this == GameManager.State.Tutorial;
	}

    public static bool IsCutscene(this GameManager.State _this)
    {
        return _this == GameManager.State.Cutscene;
    }

    public static bool IsTestScene( this GameManager.State _this )
	{
		return _this == GameManager.State.TestScene;
	}

	public static bool IsNumber( this GameManager.State _this )
	{
		return _this == GameManager.State.Number;
	}

	public static bool IsOk( this MessageBoardManager.MessageBoardState _this )
	{
		return _this == MessageBoardManager.MessageBoardState.Ok;
	}

	public static bool IsCancel( this MessageBoardManager.MessageBoardState _this )
	{
		return _this == MessageBoardManager.MessageBoardState.Cancel;
	}

	public static bool IsNumber( this MessageBoardManager.MessageBoardState _this )
	{
		return _this == MessageBoardManager.MessageBoardState.Number;
	}

	public static bool IsGlory( this MultiPlayerManager.GameMode _this )
	{
		return _this == MultiPlayerManager.GameMode.Glory;
	}

	public static bool IsSurvival( this MultiPlayerManager.GameMode _this )
	{
		return _this == MultiPlayerManager.GameMode.Survival;
	}

	public static bool IsPvP( this MultiPlayerManager.GameMode _this )
	{
		return _this == MultiPlayerManager.GameMode.PvP;
	}

	public static bool IsNumber( this MultiPlayerManager.GameMode _this )
	{
		return _this == MultiPlayerManager.GameMode.Number;
	}

	public static bool IsClient( this MultiPlayerManager.PeerType _this )
	{
		return _this == MultiPlayerManager.PeerType.Client;
	}

	public static bool IsServer( this MultiPlayerManager.PeerType _this )
	{
		return _this == MultiPlayerManager.PeerType.Server;
	}

	public static bool IsNumber( this MultiPlayerManager.PeerType _this )
	{
		return _this == MultiPlayerManager.PeerType.Number;
    }
	
	public static bool HasFlag(this SoundController.SoundType _this, SoundController.SoundType flag) 
	{
		// True when the two values share at least one bit, not only when all bits of flag are set.
		// With flag = A | B, a value holding just A passes, and a zero flag always gives false.
		return (_this & flag) != 0;
    }

	public static bool IsGlory( this TimeShiftManager.GameMode _this )
	{
		return _this == TimeShiftManager.GameMode.Glory;
	}

	public static bool IsSurvival( this TimeShiftManager.GameMode _this )
	{
		return _this == TimeShiftManager.GameMode.Survival;
	}

	public static bool IsNumber( this TimeShiftManager.GameMode _this )
	{
		return _this == TimeShiftManager.GameMode.Number;
    }	

	public static bool IsSpecial( this Trophy.Trophies _this )
    {
		// Only these three trophies count as special; every other member returns false.
		return _this == Trophy.Trophies.Rudis || _this == Trophy.Trophies.RegionChampion || _this == Trophy.Trophies.WorldChampion;
    }

	/// <summary>
	/// Same any-shared-bit test as the SoundController overload, applied to weapon sound flags.
	/// </summary>
	public static bool HasFlag( this WeaponSoundController.SoundType _this, WeaponSoundController.SoundType flag)
	{
		return (_this & flag) != 0;
	}

	public static bool IsFireflame( this Trap.Type _this )
	{
		return _this == Trap.Type.Fireflame;
	}
	
	public static bool IsFoothold( this Trap.Type _this )
	{
		return _this == Trap.Type.Foothold;
	}
	
	public static bool IsHandsOfFate( this Trap.Type _this )
	{
		return _this == Trap.Type.HandsOfFate;
	}
	
	public static bool IsStakeOfVengence( this Trap.Type _this )
	{
		return _this == Trap.Type.StakeOfVengence;
	}
	
	public static bool IsVortex( this Trap.Type _this )
	{
		return _this == Trap.Type.Vortex;
    }

    public static string GetLabel(this Trophy.Trophies _this)
    {
        // Built from the member name, so Rudis becomes "tro_Rudis" and renaming a member changes
        // its key.
        return "tro_" + _this.ToString();
    }

	public static bool IsInfo( this StorageLogger.MessageType _this )
	{
		// All five Info kinds count as informational, while Warning and Error have their own
		// predicates. A kind not named in these three methods makes all of them return false.
		return _this == StorageLogger.MessageType.InfoChange || 
				_this == StorageLogger.MessageType.InfoCreate || 
				_this == StorageLogger.MessageType.InfoLoad || 
				_this == StorageLogger.MessageType.InfoSave ||
				_this == StorageLogger.MessageType.InfoCommon;
	}
	
	public static bool IsWarning( this StorageLogger.MessageType _this )
	{
		return _this == StorageLogger.MessageType.Warning;
	}
	
	public static bool IsError( this StorageLogger.MessageType _this )
    {
		return _this == StorageLogger.MessageType.Error;
    }
}
