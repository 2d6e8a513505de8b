/*
 * Keeps the registry of weapons in the scene and drives their lifetime. Init finds or creates the
 * Weapons holder, registers unowned scene weapons outside real-time multiplayer and collects the
 * blood effects that can be suppressed; CreateWeapon loads, configures and registers new weapons.
 * Weapons stay in m_weapons until broken, and then Tick moves them to m_broken with a destroy
 * time. In real-time multiplayer, DestroyWeapon and MoveToBrokenList only raise events unless
 * forced. DeInit deregisters everything left in either list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WeaponManager : SingletonManual<WeaponManager> {

    #region PUBLIC EVENTS

    /// <summary>
    /// Register and Deregister raise the first two events. The broken and dropped events relay each
    /// weapon's own events, and the two MP events are raised in place of destroying or breaking a
    /// weapon in real-time multiplayer.
    /// </summary>
    public event Action<Weapon> EventWeaponRegistered;
    public event Action<Weapon> EventWeaponDeregistered;
    public event Action<Weapon> EventWeaponBroken;
    public event Action<Weapon> EventMPWeaponDestroy;
    public event Action<Weapon> EventWeaponDropped;
    public event Action<Weapon> EventMPMoveToBrokenList;

    #endregion

    #region PUBLIC METHODS

    public ListenersContainer<IWeaponDropListener> GetListeners()
    {
        return m_listener; 
    }

    /// <summary>
    /// Calls are compiled only where DEBUG_WEAPON_MANAGER is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_WEAPON_MANAGER")]
    private void Log(string msg)
    {
    }

    public void Init()
    {
        // Reuses a root object named Weapons if one exists, and otherwise creates it; unowned
        // created weapons are parented under it.
        GameObject holder = GameObject.Find("/Weapons");
        if (holder == null)
        {
            holder = new GameObject("Weapons");
        }
        m_weaponsHolder = holder.transform;

        LastWeaponUID = 0;

        // Outside real-time multiplayer, weapons already placed in the scene are registered,
        // skipping any that a character already holds.
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            foreach (Weapon weapon in Utils.GetAllComponentsInScene<Weapon>())
            {
                if (weapon.GetOwner() != null)
                    continue;
            
                Register(weapon);
            }
        }

        // These effect ids are the ones that IsSkipEffect suppresses when violence is disabled in
        // the settings.
        m_skipEffects.Add(SingletonGameObject<EffectManager>.Instance.GetEffectId("BloodHitBlade"));
        m_skipEffects.Add(SingletonGameObject<EffectManager>.Instance.GetEffectId("BloodHitBlade_direction_1"));
        m_skipEffects.Add(SingletonGameObject<EffectManager>.Instance.GetEffectId("BloodHitBlade_direction_2"));
        m_skipEffects.Add(SingletonGameObject<EffectManager>.Instance.GetEffectId("BloodHitBlade_direction_3"));
        m_skipEffects.Add(SingletonGameObject<EffectManager>.Instance.GetEffectId("BloodHitBlade_direction_4"));
        m_skipEffects.Add(SingletonGameObject<EffectManager>.Instance.GetEffectId("BloodHitBlade_direction_5"));
        m_skipEffects.Add(SingletonGameObject<EffectManager>.Instance.GetEffectId("BloodHitBlade_direction_6"));
        m_skipEffects.Add(SingletonGameObject<EffectManager>.Instance.GetEffectId("BloodHitClub"));
    }   

    public void DeInit()
    {
        m_skipEffects.Clear();

        // Each Deregister removes the weapon from its list, so index 0 always holds the next
        // weapon and the loops end once both lists are empty.
        while (m_weapons.Count != 0) { 
            Deregister(m_weapons[0]);
        }

        while (m_broken.Count != 0) {
            Deregister(m_broken[0].m_brokenWeapon);
        }
    }

    /// <summary>
    /// Removes only the first broken entry for this weapon.
    /// </summary>
    private void Remove(Weapon weapon)
    {
        for (int i = 0; i < m_broken.Count; i++)
        {
            if (m_broken[i].m_brokenWeapon == weapon)
            {
                m_broken.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Adds, initialises and announces the weapon, then subscribes to its break and drop events;
    /// Deregister undoes each of these steps.
    /// </summary>
    private void Register(Weapon weapon)
    {
        m_weapons.Add(weapon);
        weapon.Init();
        
        if (EventWeaponRegistered != null)
            EventWeaponRegistered(weapon);

        weapon.EventMPWeaponBreak += this.OnWeaponBroken;
        weapon.EventWeaponDropped += this.OnWeaponDropped;
    }

    private void Deregister(Weapon weapon)
    {
        // The weapon is looked for first among live weapons, then among broken entries.
        if (m_weapons.Contains(weapon)) m_weapons.Remove(weapon);
        else if (ContainsInBroken(weapon))
        {
            Remove(weapon);
        }

        weapon.DeInit();

        weapon.EventWeaponDropped -= this.OnWeaponDropped;
        weapon.EventMPWeaponBreak -= this.OnWeaponBroken;

        if (EventWeaponDeregistered != null) {
            EventWeaponDeregistered(weapon);
        }
    }

    private void OnWeaponBroken(Weapon w)
    {
        if (EventWeaponBroken != null)
        {
            EventWeaponBroken(w);
        }
    }

    private void OnWeaponDropped(Weapon w)
    {
        if (EventWeaponDropped != null)
        {
            EventWeaponDropped(w);
        }
    }

    private bool ContainsInBroken(Weapon weapon)
    {
        foreach (BrokenWeapon broken in m_broken)
        {
            if (broken.m_brokenWeapon == weapon)
                return true;
        }

        return false;
    }

    public Weapon CreateWeapon(string prefabPath, Weapon.SourceType sourceType)
    {
        return CreateWeapon(prefabPath, sourceType, null);
    }

    /// <summary>
    /// Loads the prefab synchronously and copies durability and power, plus ability chance for
    /// non-shields, from the shop item with the same prefab path; without a shop item the prefab's
    /// values stay. The weapon is registered before it is attached to the character or parented
    /// under the holder.
    /// </summary>
    public Weapon CreateWeapon(string prefabPath, Weapon.SourceType sourceType, CharacterHuman character)
    {
        UnityEngine.Object prefab = ResourcesProvider.LoadSync(prefabPath);

        GameObject weaponGO = UnityEngine.Object.Instantiate(prefab) as GameObject;
        // Unity's Instantiate adds a (Clone) suffix to the name, and this line restores the
        // prefab's name.
        weaponGO.name = prefab.name;

        Weapon weapon = weaponGO.GetComponent<Weapon>();
        weapon.SetSourceType(sourceType);

        ShopItem item = Singleton<ShopManager>.Instance.GetItemByPrefabPath(prefabPath);
        if (item != null)
        {
            if (weapon.IsShield())
            {
                var shield = item as ShopItemShield;               
                
                if (shield != null)
                {
                    weapon.SetDurability(shield.m_durability);
                    weapon.SetPower(shield.m_power);
                }
            }
            else
            {
                // Any non-shield weapon with a weapon shop item is cast to WeaponOffensive below
                // to set its ability chance.
                var wpn = item as ShopItemWeapon;

                if (wpn != null)
                {
                    weapon.SetDurability(wpn.m_durability);
                    weapon.SetPower(wpn.m_power);

                    (weapon as WeaponOffensive).SetAbilityChance(wpn.m_abilityChance);
                }
            }
        }

        Register(weapon);

        if (character)
        {
            character.AttachWeapon(weapon); 
        }
        else
        {
            weaponGO.transform.parent = m_weaponsHolder;
        }

        SingletonGameObject<PredictionManager>.Instance.CollectResourceReferences(weapon);

        return weapon;
    }

    /// <summary>
    /// In real-time multiplayer an unforced call only raises EventMPWeaponDestroy and leaves the
    /// weapon alive. Otherwise the owner detaches the weapon first, through the CharacterHuman
    /// overload that takes noFreeHands and force in multiplayer. The weapon is then deregistered
    /// and its GameObject destroyed.
    /// </summary>
    public void DestroyWeapon(Weapon weapon, bool noFreeHands = true, bool force = false)
    {        
        if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && !force)
        {
            if (EventMPWeaponDestroy != null)
                EventMPWeaponDestroy(weapon);

            return;
        }

        if (weapon.GetOwner() != null)
        {
            if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            {                      
                ((CharacterHuman)weapon.GetOwner()).DetachWeapon(weapon, noFreeHands, force);
            }
            else 
            {
                weapon.GetOwner().DetachWeapon(weapon);       
            }
        }

        Deregister(weapon);
        GameObject.Destroy(weapon.gameObject);
    }

    /// <summary>
    /// Returns the distance to the nearest free weapon within m_takeRadius, or -1 when there is
    /// none.
    /// </summary>
    public float GetNearestWeaponRadius(Character character)
    {
        Weapon weapon = GetNearestWeaponInRadius(character, m_takeRadius);
        if (weapon != null)
        {
            return CharacterHelper.Distance(character, weapon);
        }

        return -1f;
    }

    public Weapon GetNearestWeapon(Character character)
    {
        return GetNearestWeaponInRadius(character, m_takeRadius);
    }

    public Weapon GetNearestWeaponInRadius(Character character, float radius)
    {
        return GetNearestWeaponInRadius(character, radius, false);
    }

    /// <summary>
    /// Free weapons are those with no owner that are neither spun nor broken. Distance is measured
    /// on the ground plane with height dropped, and it is compared squared. With radius 2.5 the
    /// limit is 6.25, so a weapon 1 unit across and 2 deep (5) is in range at any height. With
    /// necessarilyBetter set, weapons for which NeedTakeWeapon returns 0 are skipped.
    /// </summary>
    public Weapon GetNearestWeaponInRadius(Character character, float radius, bool necessarilyBetter)
    {
        float radiusSqr = float.MaxValue;
        Weapon nearestWeapon = null;

        // A radius of -1 means no limit: the first free weapon in list order is returned, not the
        // nearest one.
        if (radius == -1)
        {            
            foreach(Weapon weapon in m_weapons) {
                if (weapon.GetOwner() != null || weapon.IsSpun() || weapon.IsBroken())
                    continue;

                return weapon;
            }

            return null;
        }

        Vector3 characterPosition = character.GetPosition();

        foreach (Weapon weapon in m_weapons)
        {
            if (weapon.GetOwner() != null || weapon.IsSpun() || weapon.IsBroken())
                continue;

            Vector3 diff = characterPosition - weapon.transform.position;
            diff.y = 0;

            if (diff.sqrMagnitude > radius * radius)
                continue;

            if(necessarilyBetter)
                if(WeaponComparer.NeedTakeWeapon(character, weapon) == 0)
                    continue;

			// The strict comparison keeps the earlier weapon when two are equally near.
			if (radiusSqr > diff.sqrMagnitude)
            {
                nearestWeapon = weapon;
                radiusSqr = diff.sqrMagnitude;
            }
        }

        return nearestWeapon;
    }

    public WeaponDurabilityController.Desc GetShieldDurabilityControllerDesc()
    {
        return m_shieldDurability;
    }

    public WeaponDurabilityController.Desc GetSwordDurabilityControllerDesc()
    {
        return m_swordDurability;
    }

    public List<Weapon> GetWeapons()
    {
        return m_weapons;
    }

    public List<BrokenWeapon> GetBrokenWeapons()
    {
        return m_broken;
    }

    /// <summary>
    /// In real-time multiplayer an unforced call only raises EventMPMoveToBrokenList and returns
    /// false, which leaves the weapon in m_weapons. Otherwise the weapon is given a destroy time
    /// m_brokenLife seconds ahead: at Time.time 12 with the default 5, it is due at 17.
    /// </summary>
    public bool MoveToBrokenList(Weapon w, bool mpForce = false)
    {
        if (!mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            if (EventMPMoveToBrokenList != null)
                EventMPMoveToBrokenList(w);

            return false;
        }

        m_weapons.Remove(w);

        BrokenWeapon broken = new BrokenWeapon();
        broken.m_brokenWeapon = w;
        broken.m_destroyTime = Time.time + m_brokenLife;
        m_broken.Add(broken);

        return true;
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Broken weapons are moved out of m_weapons and the others are ticked. Entries in m_broken
    /// keep ticking, and each one's GameObject is destroyed once Time.time reaches its stored time.
    /// </summary>
    public void Tick()
    {       
        int i = 0;
        while (i < m_weapons.Count)
        {
            Weapon weapon = m_weapons[i];
            if (weapon.IsBroken())
            {
                // After a successful move the list has shifted down, so the same index already
                // holds the next weapon and i must not advance.
                if (MoveToBrokenList(weapon))
                    continue;
            }
            else
            {
                weapon.Tick();
            }
            i++;
        }

        foreach (BrokenWeapon broken in m_broken)
        {
            broken.m_brokenWeapon.Tick();
            if (Time.time >= broken.m_destroyTime)
            {
                GameObject.Destroy(broken.m_brokenWeapon.gameObject);
            }
        }
    }

    /// <summary>
    /// Builds one WeaponInfo per live weapon: its source type, its UID, and either the owner's
    /// player id or the free weapon's position and rotation. Handfight weapons are flagged; the
    /// others get the id of the shop item whose name matches.
    /// </summary>
    public List<LORROTEC.MultiplayerCommands.WeaponInfo> GetWeaponsInfo()
    {
        List<LORROTEC.MultiplayerCommands.WeaponInfo> info = new List<LORROTEC.MultiplayerCommands.WeaponInfo>();

        List<ShopItem> items = Singleton<ShopManager>.Instance.GetItems<ShopItem>();

        foreach (Weapon weapon in m_weapons)
        {
            Weapon w = weapon;

            LORROTEC.MultiplayerCommands.WeaponInfo weaponInfoLocal = new LORROTEC.MultiplayerCommands.WeaponInfo();

            weaponInfoLocal.m_sourceType = (byte)(weapon.GetSourceType());
            weaponInfoLocal.m_uniqueID = w.WeaponUID;

            weaponInfoLocal.m_isAttached = w.GetOwner() != null;
            if (weaponInfoLocal.m_isAttached)
            {
                weaponInfoLocal.m_playerID = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetHumanId((CharacterHuman)w.GetOwner());
            }
            else
            {
                weaponInfoLocal.m_pos = w.transform.position;
                weaponInfoLocal.m_rot = w.transform.rotation;
            }

            if (w is WeaponHandfight)
            {
                weaponInfoLocal.m_isHandfight = true;
            }
            else
            {
                ShopItem foundItem = items.Find((i) => { return i.m_name == w.GetName(); });

                if (foundItem != null) weaponInfoLocal.m_id = foundItem.m_id;
                else {
                    // A weapon with no matching shop item is reported through Assert.Throw and is
                    // not added. Crowd award weapons are the exception: they are added with m_id
                    // left unset.
                    if(weapon.GetSourceType() != Weapon.SourceType.CrowdAward) {
                        Assert.Throw("There are no shop item with name " + w.GetName() + " and it is not Crowd award weapon. This weapon was skipped");
                        continue;
                    }
                }
            }

            info.Add(weaponInfoLocal);
        }

        return info;
    }

    /// <summary>
    /// Returns false for every effect while violence is enabled; otherwise it is true only for the
    /// ids collected in Init.
    /// </summary>
    public bool IsSkipEffect(int weaponEffectId)
    {
        if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsViolenceEnable)
            return false;

        return m_skipEffects.Contains(weaponEffectId);
    }

    /// <summary>
    /// Runs from the component's context menu; calls from code compile only where UNITY_EDITOR is
    /// defined.
    /// </summary>
    [UnityEngine.ContextMenu("PrintWeaponInfo")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void PrintWeaponInfo()
    {
        foreach (Weapon w in m_weapons)
        {
            string log = string.Empty;
            
            log += "Weapon " + w.GetName() + " has UID " + w.WeaponUID;

            if (w.GetOwner() != null)
            {
                log += ". Owner = " + w.GetOwner().GetName();
                log += w.GetOwner().GetWeaponLeft() == w ? ". Left." : ". Rigth";
            }
            else {
                log += "Without owner";
            }
        }
    }

    public uint LastWeaponUID { get; set; }

    #endregion

    #region SERIALIZE CLASSES

    /// <summary>
    /// Pairs a broken weapon with the Time.time at which Tick destroys its GameObject.
    /// </summary>
    public struct BrokenWeapon
    {
        public Weapon m_brokenWeapon;
        public float m_destroyTime;
    }

    #endregion



    #region private_properties
    [SerializeField]
    WeaponDurabilityController.Desc m_shieldDurability;
    [SerializeField]
    WeaponDurabilityController.Desc m_swordDurability;

    private Transform m_weaponsHolder;

    private ListenersContainer<IWeaponDropListener> m_listener = new ListenersContainer<IWeaponDropListener>();

    /// <summary>
    /// Number of seconds a broken weapon lives before it is destroyed, measured against Time.time.
    /// </summary>
    [SerializeField]
    private float m_brokenLife = 5f;

    /// <summary>
    /// Default search radius for GetNearestWeapon and GetNearestWeaponRadius.
    /// </summary>
    public float m_takeRadius = 2.5f;

    private List<Weapon> m_weapons = new List<Weapon>();
    private List<BrokenWeapon> m_broken = new List<BrokenWeapon>();

    /// <summary>
    /// Effect ids that Init fills and DeInit clears.
    /// </summary>
    private List<int> m_skipEffects = new List<int>();
    #endregion
}
