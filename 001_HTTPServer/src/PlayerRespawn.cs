/*
 * Builds the player character at a spawn location and fits it out either from values set on this
 * object or from the player's saved profile. Respawn creates the character once, then the
 * m_useProfile flag picks a path. One path uses scene-configured stats, weapons, armor and helmet,
 * plus booster slots in time-shift multiplayer mode. The other uses the profile's skills and
 * inventory, or in time-shift mode the profile's chosen weapon and armor sets. Afterwards Respawn
 * sets the status, applies renderer quality, restarts outlines and starts arming-type loading; the
 * created character stays in Character, so a second Respawn call throws while it is set.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerRespawn : IRespawn
{
    public PlayerRespawn()
    {
    }

    public Character Character { get; set; }
    public bool UseProfile
    {
        get
        {
            return m_useProfile;
        }
        set
        {
            m_useProfile = value;
        }
    }
    public void InitAI()
    {
    }

    /// <summary>
    /// Requires Character to be null; the new character is stored and returned. It must be a
    /// CharacterHuman, since the cast through object throws InvalidCastException otherwise.
    /// </summary>
    public Character Respawn(string name, Vector3 position, Quaternion rotation, Vector3 scale, CharacterStateController.Status status)
    {
        if (this.Character == null)
        {
            // Only yaw is kept: pitch and roll are zeroed so the player spawns upright, e.g. euler
            // angles (30, 90, 10) become (0, 90, 0).
            var euler = rotation.eulerAngles;
            euler.x = 0;
            euler.z = 0;
            rotation.eulerAngles = euler;
            this.Character = CharacterManager.Instance.CreatePlayer(name, position, rotation);
            this.Character.SetScale(scale);
        }
        else
        {
            throw new ArgumentException("Character already exists");
        }
        var profile = Profile.Instance;
        CharacterHuman character = (CharacterHuman)(object)this.Character;
        // Scene-configured values are used when the profile flag is off, and this object's booster
        // slots are applied only in time-shift mode.
        if (!this.m_useProfile)
        {
            ApplySceneEditorParams(profile, character);
            if (GameManager.Instance.IsMPTimeShiftMode())
            {
                ApplyTimeShiftParams(character);
            }
        }
        else
        {
            if (GameManager.Instance.IsMPTimeShiftMode())
            {
                ApplyTimeShiftProfile(profile, character);
            }
            else
            {
                ApplySingleProfile(profile, character);
            }
        }
        this.Character.GetStateController().SetStatus(status);
        // GetComponentsInChildren with true includes inactive children, so hidden skinned meshes
        // also get the quality setting.
        QualityManager.Instance.ApplySkinnedMeshRendererQuality(this.Character.GetComponentsInChildren<SkinnedMeshRenderer>(true));
        foreach (var controller in this.Character.GetMeshController().OutlineControllers)
        {
            controller.Restart();
        }
        var target = new Target(Character);
        QualityManager.Instance.CollectDynamicOutlineShader(target);
        character.GetLocomotion().StartAsyncLoadingArmingType();
        return this.Character;
    }

    /// <summary>
    /// Each stat is (profile start value + level points from m_rpgParams) × the profile's
    /// multiplier; e.g. start attack 10, level attack 5 and multiplier 1.5 give 22.5 attack points.
    /// Current health and stamina are set after their maxima so the character starts full.
    /// </summary>
    private void ApplySceneEditorParams(Profile profile, CharacterHuman character)
    {
        float attackPoints = (profile.GetSkills().GetStartAttack() + this.m_rpgParams.GetAttackPoints()) * profile.GetSkills().GetXAttack();
        this.Character.SetAttackPoints(attackPoints);
        float defencePoints = (profile.GetSkills().GetStartDefence() + this.m_rpgParams.GetDefencePoints()) * profile.GetSkills().GetXDefence();
        this.Character.SetDefencePoints(defencePoints);
        this.Character.GetHealth().SetMaxHealth((profile.GetSkills().GetStartHealth() + this.m_rpgParams.GetHealthPoints()) * profile.GetSkills().GetXHealth());
        this.Character.GetHealth().SetCurrentHealth(this.Character.GetHealth().GetMaxHealth());
        this.Character.GetStamina().SetMaxStamina((profile.GetSkills().GetStartStamina() + this.m_rpgParams.GetStaminaPoints()) * profile.GetSkills().GetXStamina());
        this.Character.GetStamina().SetCurrentStamina(this.Character.GetStamina().GetMaxStamina());
        Weapon weapon = null;
        // An empty path means no weapon for that hand.
        if (m_rightWeaponPath != string.Empty)
        {
            weapon = WeaponManager.Instance.CreateWeapon(m_rightWeaponPath, Weapon.SourceType.RespawnPointPlayer, character);
        }
        if (m_leftWeaponPath != string.Empty)
        {
            weapon = WeaponManager.Instance.CreateWeapon(m_leftWeaponPath, Weapon.SourceType.RespawnPointPlayer, character);
        }
        // Immunity flags are OR'd together from the shop entries of the armor and helmet; a part
        // with no shop entry adds none.
        ArmsImmune immune = ArmsImmune.None;
        if (m_armorPath != string.Empty)
        {
            var armorObject = (GameObject)ResourcesProvider.LoadSync(m_armorPath, typeof(GameObject));
            Armor armor = armorObject.GetComponent<Armor>();
            ShopItemArmor shopArmor = Singleton<ShopManager>.Instance.GetItemByPrefabPath(m_armorPath) as ShopItemArmor;
            if (shopArmor != null)
            {
                immune |= shopArmor.m_immune;
            }
            // Defence comes from this object's configured value, not from the shop entry.
            armor.Defence = this.ArmorDefence;
            character.GetMeshController().ApplyArmor(armor, false);
        }
        if (m_helmetPath != string.Empty)
        {
            var helmetObject = (GameObject)ResourcesProvider.LoadSync(m_helmetPath, typeof(GameObject));
            Helmet helmet = helmetObject.GetComponent<Helmet>();
            ShopItemHelmet shopHelmet = Singleton<ShopManager>.Instance.GetItemByPrefabPath(m_helmetPath) as ShopItemHelmet;
            if (shopHelmet != null)
            {
                immune |= shopHelmet.m_immune;
            }
            helmet.Defence = this.HelmetDefence;
            character.GetMeshController().ApplyHelmet(helmet);
        }
        this.Character.ArmsImmune = immune;
    }

    /// <summary>
    /// Replaces the inventory count of each configured booster with the count set on this object
    /// and records the three slot IDs in the time-shift settings. Example: with 4 of booster 7 in
    /// the inventory and a configured count of 19, the 4 are removed and 19 added, leaving 19. A
    /// slot ID of 0 is skipped.
    /// </summary>
    private void ApplyTimeShiftParams(CharacterHuman character)
    {
        BoosterManager.Instance.AddBoosterCountController(character, new PlayerBoosterCountController());
        TimeShiftSettings timeShiftSettings = Profile.Instance.GetTimeShiftSettings();
        // Slots 0 to 2 are read next, so a missing or empty array is replaced by three zero slots.
        if (m_boosterIDs == null || m_boosterIDs.Length == 0)
        {
            m_boosterIDs = new int[3];
        }
        timeShiftSettings.FirstBoosterID = m_boosterIDs[0];
        timeShiftSettings.SecondBoosterID = m_boosterIDs[1];
        timeShiftSettings.ThirdBoosterID = m_boosterIDs[2];
        Inventory inventory = Profile.Instance.GetInventory();
        for (int i = 0; i < m_boosterIDs.Length; ++i)
        {
            if (this.m_boosterIDs[i] != 0)
            {
                int boosterCount = inventory.GetBoosterCount(this.m_boosterIDs[i]);
                // A count of -1 is not subtracted; otherwise the whole current count is removed
                // before the configured one is added.
                if (boosterCount != -1)
                {
                    inventory.DecreaseBoosterCount(this.m_boosterIDs[i], boosterCount);
                }
                inventory.AddBooster(this.m_boosterIDs[i], this.m_boosterCount[i]);
            }
        }
        // Loaded only after the inventory counts are rewritten, so the booster manager reads the
        // new values.
        BoosterManager.Instance.LoadCurrentBoosters(character);
    }

    /// <summary>
    /// Buys the weapon set and armor set chosen in the time-shift settings for the character, takes
    /// immunity from that armor set's armor and helmet items, and sets every stat directly from the
    /// time-shift skills.
    /// </summary>
    private void ApplyTimeShiftProfile(Profile profile, CharacterHuman character)
    {
        BoosterManager.Instance.AddBoosterCountController(character, new PlayerBoosterCountController());
        TimeShiftSettings timeShiftSettings = profile.GetTimeShiftSettings();
        ShopItemWeaponSet itemById = Singleton<ShopManager>.Instance.GetItemById<ShopItemWeaponSet>(timeShiftSettings.WeaponSetID);
        ShopItemArmorSet armorSet = Singleton<ShopManager>.Instance.GetItemById<ShopItemArmorSet>(timeShiftSettings.ArmorSetID);
        itemById.Buy(character);
        armorSet.Buy(character);
        ArmsImmune armsImmune = ArmsImmune.None;
        ShopItemArmor shopItemArmor = Singleton<ShopManager>.Instance.GetItemById(armorSet.ArmorItemID) as ShopItemArmor;
        armsImmune |= shopItemArmor.m_immune;
        ShopItemHelmet shopItemHelmet = Singleton<ShopManager>.Instance.GetItemById(armorSet.HelmetItemID) as ShopItemHelmet;
        armsImmune |= shopItemHelmet.m_immune;
        this.Character.ArmsImmune = armsImmune;
        ResourcesProvider.UnloadUnusedAssets();
        BoosterManager.Instance.LoadCurrentBoosters(character);
        this.Character.SetAttackPoints(timeShiftSettings.Skills.GetAttack());
        this.Character.SetDefencePoints(timeShiftSettings.Skills.GetDefence());
        this.Character.GetHealth().SetMaxHealth(timeShiftSettings.Skills.GetHealth());
        this.Character.GetHealth().SetCurrentHealth(this.Character.GetHealth().GetMaxHealth());
        this.Character.GetStamina().SetMaxStamina(timeShiftSettings.Skills.GetStamina());
        this.Character.GetStamina().SetCurrentStamina(this.Character.GetStamina().GetMaxStamina());
    }

    /// <summary>
    /// Takes stats straight from the profile's skills, without the level points or multipliers of
    /// the scene-configured path, and equips weapons, armor and helmet from the prefab paths saved
    /// in the inventory.
    /// </summary>
    private void ApplySingleProfile(Profile profile, CharacterHuman character)
    {
        this.Character.SetAttackPoints(profile.GetSkills().GetAttack());
        this.Character.SetDefencePoints(profile.GetSkills().GetDefence());
        this.Character.GetHealth().SetMaxHealth(profile.GetSkills().GetHealth());
        this.Character.GetHealth().SetCurrentHealth(this.Character.GetHealth().GetMaxHealth());
        this.Character.GetStamina().SetMaxStamina(profile.GetSkills().GetStamina());
        this.Character.GetStamina().SetCurrentStamina(this.Character.GetStamina().GetMaxStamina());

        var rightHandWeaponPath = Profile.Instance.GetInventory().GetRightHandPrefab();

        // Weapons are skipped in hand-to-hand mode; the saved path is converted with
        // ToResourcePath before the weapon is created.
        if (rightHandWeaponPath != string.Empty && !GameManager.Instance.IsHandfight()) 
        {
            rightHandWeaponPath = StringUtils.ToResourcePath(rightHandWeaponPath);
            var weapon = WeaponManager.Instance.CreateWeapon(rightHandWeaponPath, Weapon.SourceType.Inventory, character);
        }
        var leftHandWeaponPath = Profile.Instance.GetInventory().GetLeftHandPrefab();
        if (leftHandWeaponPath != string.Empty && !GameManager.Instance.IsHandfight()) 
        {
            leftHandWeaponPath = StringUtils.ToResourcePath(leftHandWeaponPath);
            Weapon weapon = WeaponManager.Instance.CreateWeapon(leftHandWeaponPath, Weapon.SourceType.Inventory, character);
        }
        ArmsImmune activeImmune = ArmsImmune.None;

        var armorPath = Profile.Instance.GetInventory().GetArmorPrefab();
        if (armorPath != string.Empty)
        {
            armorPath = StringUtils.ToResourcePath(armorPath);
            UnityEngine.Object armorObject = ResourcesProvider.LoadSync(armorPath);
            GameObject armorGameObject = armorObject as GameObject;
            Armor armor = armorGameObject.GetComponent<Armor>();
            ShopItemArmor shopArmor = Singleton<ShopManager>.Instance.GetItemByPrefabPath(armorPath) as ShopItemArmor;
            // Without a shop entry the prefab's own Defence is kept and no immunity is added.
            if (shopArmor != null)
            {
                armor.Defence = shopArmor.m_defence;
                activeImmune |= shopArmor.m_immune;
            }
            character.GetMeshController().ApplyArmor(armor, false);
        }

        var helmetPath = Profile.Instance.GetInventory().GetHelmetPrefab();
        if (helmetPath != string.Empty)
        {
            helmetPath = StringUtils.ToResourcePath(helmetPath);
            UnityEngine.Object helmetObject = ResourcesProvider.LoadSync(helmetPath);
            GameObject helmetGameObject = helmetObject as GameObject;
            Helmet helmet = helmetGameObject.GetComponent<Helmet>();
            ShopItemHelmet shopHelmet = Singleton<ShopManager>.Instance.GetItemByPrefabPath(helmetPath) as ShopItemHelmet;
            if (shopHelmet != null)
            {
                helmet.Defence = shopHelmet.m_defence;
                activeImmune |= shopHelmet.m_immune;
            }
            character.GetMeshController().ApplyHelmet(helmet);
        }
        this.Character.ArmsImmune = activeImmune;
    }

    /// <summary>
    /// Public accessors below wrap the path and defence fields that the scene-configured path
    /// reads.
    /// </summary>
    public string RWeaponPath
    {
        get
        {
            return m_rightWeaponPath;
        }
        set
        {
            m_rightWeaponPath = value;
        }
    }

    public string LWeaponPath
    {
        get
        {
            return m_leftWeaponPath;
        }
        set
        {
            m_leftWeaponPath = value;
        }
    }

    public string ArmorPath
    {
        get
        {
            return m_armorPath;
        }
        set
        {
            m_armorPath = value;
        }
    }

    public string HelmetPath
    {
        get
        {
            return m_helmetPath;
        }
        set
        {
            m_helmetPath = value;
        }
    }

    public float ArmorDefence
    {
        get
        {
            return this.m_armorDefence;
        }
        set
        {
            m_armorDefence = value;
        }
    }

    public float HelmetDefence
    {
        get
        {
            return this.m_helmetDefence;
        }
        set
        {
            m_helmetDefence = value;
        }
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are dropped unless UNITY_EDITOR
    /// is defined where they are compiled. The index must lie within the array, 0 to 2 for the
    /// default one.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void SetBooster(int index, int value)
    {
        if (this.m_boosterIDs == null || this.m_boosterIDs.Length == 0)
        {
            this.m_boosterIDs = new int[3];
        }
        this.m_boosterIDs[index] = value;
    }

    /// <summary>
    /// Recreates the array with three zero slots if serialization left it null or empty; an index
    /// outside it throws IndexOutOfRangeException.
    /// </summary>
    public int GetBooster(int index)
    {
        if (this.m_boosterIDs == null || this.m_boosterIDs.Length == 0)
        {
            this.m_boosterIDs = new int[3];
        }
        return this.m_boosterIDs[index];
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void SetBoosterCount(int index, int value)
    {
        if (this.m_boosterCount == null || this.m_boosterCount.Length == 0)
        {
            this.m_boosterCount = new int[] { 17, 19, 21 };
        }
        this.m_boosterCount[index] = value;
    }

    /// <summary>
    /// Falls back to the default counts 17, 19 and 21 when the array is null or empty.
    /// </summary>
    public int GetBoosterCount(int index)
    {
        if (this.m_boosterCount == null || this.m_boosterCount.Length == 0)
        {
            this.m_boosterCount = new int[] { 17, 19, 21 };
        }
        return this.m_boosterCount[index];
    }

    /// <summary>
    /// Chooses between the profile-driven and the scene-configured setup in Respawn.
    /// </summary>
    [SerializeField]
    private bool m_useProfile;

    /// <summary>
    /// This value and m_helmetDefence are read only on the scene-configured path, where they
    /// override the prefab's Defence.
    /// </summary>
    public float m_armorDefence;

    public float m_helmetDefence;

    /// <summary>
    /// Per-stat points added to the profile's start values before the multipliers are applied.
    /// </summary>
    public RpgLvlParams m_rpgParams;

    /// <summary>
    /// Booster IDs for three slots; 0 marks an empty slot.
    /// </summary>
    [SerializeField]
    private int[] m_boosterIDs = new int[3];

    /// <summary>
    /// Counts matched to m_boosterIDs by index when the inventory is rewritten.
    /// </summary>
    [SerializeField]
    private int[] m_boosterCount = new int[] { 17, 19, 21 };

    /// <summary>
    /// Prefab paths for the scene-configured path; an empty string means nothing is equipped in
    /// that place.
    /// </summary>
    public string m_armorPath = string.Empty;

    public string m_helmetPath = string.Empty;

    public string m_leftWeaponPath = string.Empty;

    public string m_rightWeaponPath = string.Empty;
}
