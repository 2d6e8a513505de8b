/*
 * Owns the menu character as a singleton. On Init it finds the object named fe_Character,
 * initializes its CharacterFrontend and hooks UpdateArmingType, then PlayAnimation, to the
 * equipment-change event, so the clip is picked from the freshly derived type. Equipment comes
 * from the player's inventory, from timeshift shop sets loaded asynchronously, or from serialized
 * defaults. Each path loads prefabs by path, hands their components to the character and then
 * raises the event through OnChange. The character is torn down when a level unloads or when the
 * singleton deinitializes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CharacterManagerFrontend : SingletonGameObject<CharacterManagerFrontend>
{
    [SerializeField] private string m_defaultMenuHelmetPath = "Assets/Resources/Prefabs/Arms/Helmets/Player/PlayerHelmet15.prefab";
    [SerializeField] private string m_defaultMenuArmorPath = "Assets/Resources/Prefabs/Arms/Armors/Player/PlayerArmor10.prefab";
    [SerializeField] private string m_defaultMenuRightWeapon = string.Empty;
    [SerializeField] private string m_defaultMenuLeftWeapon = string.Empty;

    CharacterFrontend m_character = null;

    event System.Action OnEquipChange;

    static CharacterManagerFrontend()
    {
        sm_dontDestoyOnLoad = false;
    }

    protected override void Init()
    {
        base.Init();

        // Requires a scene object named fe_Character that carries a CharacterFrontend.
        GameObject charGo = GameObject.Find("fe_Character");
        m_character = charGo.GetComponent<CharacterFrontend>();
        
        m_character.Init();

        OnEquipChange += m_character.UpdateArmingType;
        OnEquipChange += m_character.PlayAnimation;
        // The character starts hidden; callers show it through OnOffVisible.
        OnOffVisible(false);

        SingletonGameObject<LoadingScreen>.Instance.EventLevelUnload += OnLevelUnload;
    }

    private void OnLevelUnload()
    {
        // Unsubscribes itself so it runs once per Init. A later DeInit that calls the character's
        // DeInit again does nothing, because that call is guarded.
        SingletonGameObject<LoadingScreen>.Instance.EventLevelUnload -= OnLevelUnload;
        m_character.DeInit();
    }

    public Weapon AttachWeapon(string weapon)
    {
        Weapon w = LoadPrefab<Weapon>(weapon);
        m_character.AttachWeapon(w);
        return w;
    }

    /// <summary>
    /// CharacterFrontend matches hands by reference, so this only detaches if the load yields the
    /// same object that was attached.
    /// </summary>
    public Weapon DetachWeapon(string weapon)
    {
        Weapon w = LoadPrefab<Weapon>(weapon);
        m_character.DetachWeapon(w);
        return w;
    }

    public CharacterFrontend GetCharacterFrontend()
    {
        return m_character;
    }

    public Weapon GetRightHand()
    {
        return m_character.GetRightHand();
    }

    public Weapon GetLeftHand()
    {
        return m_character.GetLeftHand();
    }

    /// <summary>
    /// Without timeshift, equipment comes from the inventory and is applied at once. With
    /// timeshift, it comes from the saved armor and weapon sets after an asynchronous load. Only
    /// the timeshift branch invokes action, and it does so after equipping.
    /// </summary>
    public void Equip(bool isTimeshift = false, System.Action action = null)
    {
        if (!isTimeshift)
        {
            Profile profile = SingletonGameObject<Profile>.Instance;

            string helmetPath = profile.GetInventory().GetHelmetPrefab();
            EquipHelmet(helmetPath);

            string armorPath = profile.GetInventory().GetArmorPrefab();
            EquipArmor(armorPath);

            // The right hand goes first because AttachWeapon places by type and by what the hands
            // already hold: a left shield after a right sword yields SwordShield. An empty path
            // leaves that hand alone.
            string rightHandWeaponPath = SingletonGameObject<Profile>.Instance.GetInventory().GetRightHandPrefab();
            if (rightHandWeaponPath != string.Empty)
            {
                AttachWeapon(rightHandWeaponPath);
            }

            string leftHandweaponPath = SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHandPrefab();
            if (leftHandweaponPath != string.Empty)
            {
                AttachWeapon(leftHandweaponPath);
            }

            OnChange();
        }
        else
        {
            var tss = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
            var tsItems = Singleton<ShopManager>.Instance.GetTimeshiftShopItems();

            // Set IDs from the timeshift settings pick the armor set and the weapon set among the
            // timeshift shop items.
            var lastSetItem = (ShopItemArmorSet)tsItems.Find(s => s.m_id == tss.ArmorSetID);
            var helmetItem = Singleton<ShopManager>.Instance.GetItemById<ShopItemHelmet>(lastSetItem.HelmetItemID);
            string helmetPath = helmetItem.m_prefabName;
            var armorItem = Singleton<ShopManager>.Instance.GetItemById<ShopItemArmor>(lastSetItem.ArmorItemID);
            string armorPath = armorItem.m_prefabName;

            List<string> weapons = new List<string>();
            var weaponSetItem = (ShopItemWeaponSet)tsItems.Find(s => s.m_id == tss.WeaponSetID);
            // An ID of -1 marks an empty weapon slot.
            if (weaponSetItem.FirstWeaponId != -1)
            {
                var firstWeaponItem = Singleton<ShopManager>.Instance.GetItemById<ShopItemWeapon>(weaponSetItem.FirstWeaponId);
                var weaponPath = firstWeaponItem.m_prefabName;
                weapons.Add(weaponPath);
            }

            if (weaponSetItem.SecondWeaponId != -1)
            {
                var secondWeaponItem = Singleton<ShopManager>.Instance.GetItemById(weaponSetItem.SecondWeaponId);
                // The second slot can hold a weapon or a shield, so the item's type decides which
                // typed lookup supplies the prefab name.
                if (secondWeaponItem is ShopItemWeapon)
                {
                    var weaponPath = secondWeaponItem.m_prefabName;
                    weapons.Add(weaponPath);
                }
                else
                {
                    var shieldItem = Singleton<ShopManager>.Instance.GetItemById<ShopItemShield>(weaponSetItem.SecondWeaponId);
                    var weaponPath = shieldItem.m_prefabName;
                    weapons.Add(weaponPath);
                }

            }

            // Equipping is deferred until the prefabs listed below have loaded; helmet and armor
            // go first, then the weapons in slot order.
            Action loaderAction = () =>
                {
                    EquipHelmet(helmetPath);
                    EquipArmor(armorPath);
                    foreach (var path in weapons)
                    {
                        AttachWeapon(path);
                    }
                    OnChange();
                    action.SafeInvoke();
                };

            List<string> paths = new List<string>();
            paths.Add(StringUtils.ToResourcePath(helmetPath));
            paths.Add(StringUtils.ToResourcePath(armorPath));
            foreach (var weapon in weapons)
            {
                paths.Add(StringUtils.ToResourcePath(weapon));
            }
            ResourcesProvider.LoadASync(paths, loaderAction);
        }
    }

    /// <summary>
    /// Equips the main-menu set from serialized paths; an empty weapon path leaves that hand
    /// unchanged.
    /// </summary>
    public void EquipDefaultMainMenu()
    {
        EquipHelmet(m_defaultMenuHelmetPath);
        EquipArmor(m_defaultMenuArmorPath);
        
        if (m_defaultMenuRightWeapon != string.Empty)
        {
            AttachWeapon(m_defaultMenuRightWeapon);
        }

        if (m_defaultMenuLeftWeapon != string.Empty)
        {
            AttachWeapon(m_defaultMenuLeftWeapon);
        }
        
        OnChange();
    }

    public void EquipArmor(string armorPath)
    {
        Armor armor = LoadPrefab<Armor>(armorPath);
        m_character.GetMeshController().ApplyCharacterFrontendArmor(armor);
    }

    public void EquipHelmet(string helmetPath)
    {
        Helmet helmet = LoadPrefab<Helmet>(helmetPath);
        m_character.GetMeshController().ApplyCharacterFrontendHelmet(helmet);
    }

    private T LoadPrefab<T>(string path) where T : Component
    {
        path = StringUtils.ToResourcePath(path);
        GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        
        T component = go.GetComponent<T>();

        return component;
    }

    public void OnOffVisible(bool visisble)
    {
        // The true argument includes inactive children, so weapon renders that UpdateWeaponRender
        // left disabled are switched as well.
        Renderer[] rs = m_character.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer r in rs)
        {
            r.enabled = visisble;
        }

        m_character.SetVisible(visisble);
    }

    public bool IsVisible
    {
        get { return m_character.IsVisible; }
    }

    public void OnChange()
    {
        // The event is null when it has no subscribers, so it is checked before being raised.
        if(OnEquipChange != null)
        {
            OnEquipChange();
        }
    }

    public void Reset()
    {
        m_character.Reset();
    }

    protected override void DeInit()
    {
        base.DeInit();
        // Unhooks the two handlers added in Init before tearing down the character.
        OnEquipChange -= m_character.UpdateArmingType;
        OnEquipChange -= m_character.PlayAnimation;
        m_character.DeInit();
    }
    
    void OnApplicationQuit()
    {
        // Frees the singleton only when this object is the live instance.
        if (sm_instance == this)
        {
            FreeInstance();
        }
    }
}
