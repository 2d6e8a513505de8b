/*
 * Describes a survival wave as inspector data and picks who spawns in it. SurvivalCharacterAsset
 * holds an enemy's stats, gear paths and spawn weight, and SurvivalWeaponAsset holds a left and
 * right weapon pair. SurvivalWave keeps lists of both, plus rival counts, timers and trap damage.
 * RandomizeRespawnParams filters characters by the allowed spawn types and the wave's arming
 * specialization, draws one by weight, then picks a random weapon pair that fits both the
 * character's view type and the specialization.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SurvivalCharacterAsset
{
	[SerializeField]
	private float m_reaction;

	[SerializeField]
	private float m_aggression;

	[SerializeField]
	private float m_armorDefence;

	[SerializeField]
	private float m_helmetDefence;
	
	[SerializeField]
	private AIRespawn.ViewType m_typeOfAI = AIRespawn.ViewType.Standard;

	/// <summary>
	/// A relative spawn weight, not a true percentage. RandomizeRespawnParams sums the weights of
	/// all eligible characters, and a value of 0 or less removes the character from the draw.
	/// </summary>
	[SerializeField]
	private int m_percentChanceToRespawn = 10;

	[SerializeField]
	private float m_characterScale = 1.0f;

	[SerializeField]
	private RpgLvlParams m_rpgParams = new RpgLvlParams();

	[SerializeField]
	private List<string> m_armorPaths = new List<string>();

	[SerializeField]
	private List<string> m_helmetPaths = new List<string>();

    /// <summary>
    /// Maps the view type to its matching SpawnTypes flag and tests that flag in the mask; any view
    /// type other than the four listed returns false.
    /// </summary>
    public bool IsCompatibleCharacterType(MultiRespawn.SpawnTypes allowedSpawnTypes)
    {
	    switch (Type)
	    {
            case AIRespawn.ViewType.Fat:
                return (allowedSpawnTypes & MultiRespawn.SpawnTypes.Fat) != 0;
            case AIRespawn.ViewType.Giant:
                return (allowedSpawnTypes & MultiRespawn.SpawnTypes.Giant) != 0;
            case AIRespawn.ViewType.Thin:
                return (allowedSpawnTypes & MultiRespawn.SpawnTypes.Thin) != 0;
            case AIRespawn.ViewType.Standard:
                return (allowedSpawnTypes & MultiRespawn.SpawnTypes.Standard) != 0;
	    }
        return false;
    }
    public bool IsCompatibleArmingType(CharacterHuman.ArmingType waveSpecialization)
    {
        // A specialization of Number accepts every character, and Number is the wave's default
        // specialization.
        if (waveSpecialization == CharacterHuman.ArmingType.Number)
        {
            return true;
        }
        bool[,] compatibleTypes =
        {
            //            spear-sword spear-spear shield-spear shield-sword sword-sword <- Arming
            /*Fat*/       { true,      true,       true,        true,       false, },
            /*Giant*/     { false,     false,      true,        true,       false, },
            /*Standard*/  { true,      true,       true,        false,      false, },
            /*Thin*/      { true,      true,       true,        true,       false, },
            /*Lion*/      { true,      false,      true,        true,       false, },
            /*Wolf*/      { false,     false,      true,        true,       false, },
            /*Girl*/      { true,      false,      true,        true,       false, },
            /*TarBaba*/   { true,      false,      true,        false,      false  },
        };
        // The first index is the specialization's enum value and the second is the view type's.
        // Each value must stay within the grid's eight rows and five columns, or the lookup throws
        // IndexOutOfRangeException. The last column is false in every row, so view type 4 never
        // matches.
        return compatibleTypes[(int)waveSpecialization, (int)Type];
    }

	/// <summary>
	/// Type both selects the spawn-type flag and indexes the compatibility grids.
	/// </summary>
	public AIRespawn.ViewType	Type					{ get { return m_typeOfAI;          } private set { m_typeOfAI = value;           } }
	public float				Reaction				{ get { return m_reaction;           } }
	public float				Aggression				{ get { return m_aggression;         } }
	public float				CharacterScale			{ get { return m_characterScale;    } private set { m_characterScale = value;   } }
	public RpgLvlParams			RPGParams				{ get { return m_rpgParams;         } private set { m_rpgParams = value;       } }
	public float				ArmorDefence			{ get { return m_armorDefence;       } private set { m_armorDefence = value;     } }
	public float				HelmetDefence			{ get { return m_helmetDefence;      } private set { m_helmetDefence = value;    } }

	/// <summary>
	/// Each read picks a fresh random entry. An empty list throws, because Random.Range(0, 0)
	/// returns 0 and index 0 does not exist.
	/// </summary>
	public string				ArmorPath				{ get { return m_armorPaths[UnityEngine.Random.Range(0, m_armorPaths.Count)];       } }
	public string				HelmetPath				{ get { return m_helmetPaths[UnityEngine.Random.Range(0, m_helmetPaths.Count)];     } }
	public List<string>			ArmorPaths				{ get { return m_armorPaths;        } }
	public List<string>			HelmetPaths				{ get { return m_helmetPaths;       } }
	/// <summary>
	/// Publicly settable, so code can change a character's spawn weight at runtime.
	/// </summary>
	public int					PercentChanceToRespawn	{ get { return m_percentChanceToRespawn;   } set { m_percentChanceToRespawn = value;   } }
}


[System.Serializable]
public class SurvivalWave
{
    [SerializeField]
    private int m_totalRivalsCount = 10;

    [SerializeField]
    private int m_maxRivalsOnArena = 5;

    [SerializeField]
    private float m_timeToRivalsAfterLastDeath = 3.0f;
	
	[SerializeField]
	private float m_timeToRivalsStrengthening = 3.0f;

    [SerializeField]
    private List<SurvivalCharacterAsset> m_allPosibleCharacters = new List<SurvivalCharacterAsset>();

    [SerializeField]
    private List<SurvivalWeaponAsset> m_allPosibleWeapons = new List<SurvivalWeaponAsset>();

    [SerializeField]
    private float m_trapGeneralDamage = 300.0f;
    [SerializeField]
    private float m_trapAdditionalDamage = 20.0f;

    /// <summary>
    /// Not serialized, so it stays Number, which accepts everything, until WaveSpecialization is
    /// set.
    /// </summary>
    private CharacterHuman.ArmingType m_specialization = CharacterHuman.ArmingType.Number;
    
	public bool RandomizeRespawnParams(out SurvivalCharacterAsset character, out SurvivalWeaponAsset weapons, MultiRespawn.SpawnTypes alowedSpawnTypes)
    {
        weapons = null;
        character = null;
        
        // A character is eligible only if it fits the allowed spawn types, fits the specialization
        // and has a positive weight.
        var chances = m_allPosibleCharacters.FindAll(i => i.IsCompatibleCharacterType(alowedSpawnTypes) && i.IsCompatibleArmingType(m_specialization) && i.PercentChanceToRespawn > 0);

        if (chances == null)
        {
            return false;
        }

        int maxRespValue = 0;
        foreach (var chance in chances)
        {
            maxRespValue += chance.PercentChanceToRespawn;
        }
        
        // With no eligible character the total is 0. Random.Range(0, 0) returns 0, the loop finds
        // nothing, and false is returned below.
        int value = UnityEngine.Random.Range(0, maxRespValue);
        int currentRange = 0;
        foreach (var chance in chances)
        {
            currentRange += chance.PercentChanceToRespawn;
            // Walks the cumulative weights with an inclusive bound. For weights 10 and 30 the draw
            // runs from 0 to 39: values 0 to 10 pick the first character and 11 to 39 pick the
            // second.
            if (value <= currentRange)
            {
                character = chance;
                break;
            }
        }

        // Reached when no eligible character exists.
        if(character == null)
        {
            return false;
        }

        var characterType = character.Type;

        var posibleWeapons = m_allPosibleWeapons.FindAll(i => i.IsCompatible(characterType) && i.IsCompatible(m_specialization));

        // With no matching pair the character still spawns, using a default asset with empty
        // paths, Number weapon types and durability 100.
        if(posibleWeapons.Count == 0)
        {
            weapons = new SurvivalWeaponAsset();
            return true;
        }

        // Every matching pair is equally likely.
        weapons = posibleWeapons[UnityEngine.Random.Range(0, posibleWeapons.Count)];
        return true;
    }

    public int TotalRivalsCount                  { get { return m_totalRivalsCount;         } }
    public int MaxRivalsOnArena                  { get { return m_maxRivalsOnArena;         } }
    public float TimeToRivalsAfterLastDeath      { get { return m_timeToRivalsAfterLastDeath;        } }
    public CharacterHuman.ArmingType WaveSpecialization { get { return m_specialization;            } set { m_specialization = value;           } }
	public float TimeToRivalsStrengthening		{ get { return m_timeToRivalsStrengthening;  } }
    public float TrapGeneralDamage               { get { return m_trapGeneralDamage;            } }
    public float TrapAdditionalDamage            { get { return m_trapAdditionalDamage;         } }
}

[System.Serializable]
public class SurvivalWeaponAsset
{
    [SerializeField]
    private string m_leftWeaponPath = string.Empty;

    [SerializeField]
    private string m_rightWeaponPath = string.Empty;

    [SerializeField]
    private Weapon.Type m_leftWeaponType = Weapon.Type.Number;

    [SerializeField]
    private Weapon.Type m_rightWeaponType = Weapon.Type.Number;

	[SerializeField]
	private float m_rightWeaponDurability = 100.0f;

	[SerializeField]
	private float m_leftWeaponDurability = 100.0f;

    public bool IsCompatible(CharacterHuman.ArmingType armingType)
    {
        // Number accepts any pair, and a Sword specialization also accepts a SwordSword pair.
        // Otherwise the pair's arming type must equal the specialization exactly.
        if (armingType == CharacterHuman.ArmingType.Number)
        {
            return true;
        }
        CharacterHuman.ArmingType curWeaponArming = CharacterHuman.GetArmingType(m_leftWeaponType, m_rightWeaponType);
        if (armingType == CharacterHuman.ArmingType.Sword && curWeaponArming == CharacterHuman.ArmingType.SwordSword)
        {
            return true;
        }
        return armingType == curWeaponArming;
    }

    public bool IsCompatible(AIRespawn.ViewType characterType)
    {
        // Indexed by the pair's arming type first and the character's view type second. As in
        // IsCompatibleArmingType, the last column is false in every row, so view type 4 never
        // matches.
        bool[,] compatibleTypes =
        {
            { true,  true,  true,  true,  false, },
            { true,  false, true,  true,  false, },
            { true,  true,  true,  false, false, },
            { true,  true,  true,  true,  false, },
            { true,  false, true,  true,  false, },
            { false, false, true,  true,  false, },
            { true,  false, true,  true,  false, },
            { true,  false, true,  false, false  },
        };
        CharacterHuman.ArmingType wpnType = CharacterHuman.GetArmingType(m_leftWeaponType, m_rightWeaponType);
        return compatibleTypes[(int)wpnType, (int)characterType];
    }

	public string		Name					{ get; private set; }
	public string		RWeaponPath				{ get { return m_rightWeaponPath;       } private set { m_rightWeaponPath = value;     } }
	public string		LWeaponPath				{ get { return m_leftWeaponPath;        } private set { m_leftWeaponPath = value;      } }
	public float		RightWeaponDurability	{ get { return m_rightWeaponDurability; } private set { m_rightWeaponDurability = value;} }
	public float		LeftWeaponDurability	{ get { return m_leftWeaponDurability;  } private set { m_leftWeaponDurability = value; } }
}
