/*
 * Decides whether a crowd award drops for a character and what it is: a potion, a weapon or shield
 * prefab, or a money pack, driven by crowd mood and two mood-level flags. Each entry point first
 * calls GetDropChance, which stores the chosen tier table (m_chancesOnLevel1 or m_chancesOnLevel2)
 * in m_curentLevelList, and every later step reads from that table. In single-player and tutorial,
 * DropAward gets a weight set from DefPlayerCondition, based on the character's wound and weapon
 * state, and makes one cumulative roll; in other modes DropAward only drops potions, capped by the
 * live potion count and raised by the Hall of Fame level. Weapon paths and money amounts come from
 * lists keyed by m_areaLevel, which SetAreaLevel sets. Spawning, and the m_createdWeapon,
 * m_createdMoneyPack and m_beDroped fields, are inherited from CrowdAwardBase.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;

[Serializable]
public class CrowdAward : CrowdAwardBase
{
    /// <summary>
    /// One entry in a denarius list; the money roll picks one entry uniformly from the list for the
    /// current area level.
    /// </summary>
    [Serializable]
    class DropMoney
    {
        public int m_amountOfMoney;
    }

    /// <summary>
    /// Relative weights of the four award kinds. DropAward adds them up in potion, shield, weapon,
    /// denarius order to get roll thresholds, so one set should sum to 1 to cover the whole roll
    /// range.
    /// </summary>
    [Serializable]
    class DropChanceTypeItem
    {
        public float m_potion;
        public float m_shield;
        public float m_weapon;
        public float m_denarius;
    }

    /// <summary>
    /// One tier of drop settings. DefPlayerCondition picks one of the eight weight sets: the
    /// "wound" ones when the character is wounded, the others when it is not. Then the character's
    /// weapons decide which one.
    /// </summary>
    [Serializable]
    class DropChanceTypeItemOnLevel
    {
        public DropChanceTypeItem m_woundWeaponWeapon = new DropChanceTypeItem();
        public DropChanceTypeItem m_woundOnlyWeapon = new DropChanceTypeItem();
        public DropChanceTypeItem m_woundOnlyShield = new DropChanceTypeItem();
        public DropChanceTypeItem m_woundWithoutSome = new DropChanceTypeItem();

        public DropChanceTypeItem m_weaponWeapon = new DropChanceTypeItem();
        public DropChanceTypeItem m_onlyWeapon = new DropChanceTypeItem();
        public DropChanceTypeItem m_onlyShield = new DropChanceTypeItem();
        public DropChanceTypeItem m_withoutSome = new DropChanceTypeItem();

        /// <summary>
        /// Prefab and money lists per area-level bracket, read by GetWeaponPrefabPath and
        /// GetDenariusListOfCurrentAreaLevel.
        /// </summary>
        public ListsOfDropedItems m_listOfDropedWeapons = new ListsOfDropedItems();
        public ListsOfDropedItems m_listOfDropedShields = new ListsOfDropedItems();
        public ListsOfDropedDenarius m_listOfDropedDenarius = new ListsOfDropedDenarius();

        /// <summary>
        /// Base potion chances per mode, used by CalcAwardMultiplayer and the non-single-player
        /// branch of DropAward before the Hall of Fame bonus is added.
        /// </summary>
        public float m_dropPotionChanceOnSurvival = 0.15f;
        public float m_dropPotionChanceOnGlory = 0.30f;
        public float m_dropPotionChanceOnPvP = 0.15f;

        /// <summary>
        /// DropAward's non-single-player branch drops nothing once the potion count reaches this
        /// number.
        /// </summary>
        public int m_maxPotionCountOnArenaTimeShift = 1;

        /// <summary>
        /// CalcAwardMultiplayer allows a potion only while fewer potions than this exist.
        /// </summary>
        public int m_maxPotionCountOnArenaRealTime = 3;
        public int m_maxPotionsOnArenaRealTimeGlory = 2;
        /// <summary>
        /// Cap on crowd-award weapons lying unowned on the battlefield, checked in
        /// CalcAwardMultiplayer's PvP path.
        /// </summary>
        public int m_maxWeaponsOnArenaRealTimeGlory = 2;
    }

    /// <summary>
    /// Bracket lists of prefab paths. A path is chosen at random from the list for the current
    /// bracket, so any bracket that can be reached must hold at least one path.
    /// </summary>
    [Serializable]
    class ListsOfDropedItems
    {
        public List<string> m_dropedOnAreaLevel0s = new List<string>();
        public List<string> m_dropedOnAreaLevel1to5s = new List<string>();
        public List<string> m_dropedOnAreaLevel6to10s = new List<string>();
        public List<string> m_dropedOnAreaLevel11to15s = new List<string>();
        public List<string> m_dropedOnAreaLevel16to20s = new List<string>();

        public List<string> m_dropedOnAreaLevel21to25s = new List<string>();
        public List<string> m_dropedOnAreaLevel26to30s = new List<string>();
        public List<string> m_dropedOnAreaLevel31to35s = new List<string>();
        public List<string> m_dropedOnAreaLevel36to40s = new List<string>();
        public List<string> m_dropedOnAreaLevel41to45s = new List<string>();
        public List<string> m_dropedOnAreaLevel46to50s = new List<string>();
    }

    [Serializable]
    class ListsOfDropedDenarius
    {
        public List<DropMoney> m_dropedOnAreaLevel0 = new List<DropMoney>();
        public List<DropMoney> m_dropedOnAreaLevel1to5 = new List<DropMoney>();
        public List<DropMoney> m_dropedOnAreaLevel6to10 = new List<DropMoney>();
        public List<DropMoney> m_dropedOnAreaLevel11to15 = new List<DropMoney>();
        public List<DropMoney> m_dropedOnAreaLevel16to20 = new List<DropMoney>();

        public List<DropMoney> m_dropedOnAreaLevel21to25 = new List<DropMoney>();
        public List<DropMoney> m_dropedOnAreaLevel26to30 = new List<DropMoney>();
        public List<DropMoney> m_dropedOnAreaLevel31to35 = new List<DropMoney>();
        public List<DropMoney> m_dropedOnAreaLevel36to40 = new List<DropMoney>();
        public List<DropMoney> m_dropedOnAreaLevel41to45 = new List<DropMoney>();
        public List<DropMoney> m_dropedOnAreaLevel46to50 = new List<DropMoney>();
    }

    /// <summary>
    /// Chooses whether GetWeaponPrefabPath reads the shield lists or the weapon lists of the
    /// current tier.
    /// </summary>
    enum TypeOfDropedWeapon
    {
        DWeapon,
        DShield
    }

    /// <summary>
    /// Lowest fraction of a rolled money amount that is kept when neither mood level is reached;
    /// the mood ratio scales the rest from there up to 1.
    /// </summary>
    [SerializeField]
    float m_reducingMoneyCoefficient = 0.5f;

    /// <summary>
    /// Default tier. GetDropChance always resets to it first and only switches to m_chancesOnLevel2
    /// when a mood level calls for it.
    /// </summary>
    [SerializeField]
    DropChanceTypeItemOnLevel m_chancesOnLevel1 = new DropChanceTypeItemOnLevel();
    /// <summary>
    /// Tier chosen by the latest GetDropChance call. It is null after a normal-mood roll fails, so
    /// it may only be read after GetDropChance returns true or after a fallback assignment.
    /// </summary>
    DropChanceTypeItemOnLevel m_curentLevelList = null;

    [SerializeField]
    DropChanceTypeItemOnLevel m_chancesOnLevel2 = new DropChanceTypeItemOnLevel();

    /// <summary>
    /// Reused buffer of cumulative thresholds that DropAward rebuilds on each single-player roll.
    /// </summary>
    DropChanceTypeItem m_whatTypeBeDroped = new DropChanceTypeItem();
    /// <summary>
    /// Weight set chosen by DefPlayerCondition for the character's current state. It is null when
    /// none of its cases match.
    /// </summary>
    DropChanceTypeItem m_curentLevelChances = null;


    /// <summary>
    /// Added once per Hall of Fame level to the potion chance. For example, level 5 adds 0.15.
    /// </summary>
    [SerializeField]
    float m_addDropPotionChanseForHallLevel = 0.03f;

    /// <summary>
    /// Area level that decides which bracket list is used. 0 has its own list, and anything above
    /// 45 uses the 46–50 list.
    /// </summary>
    int m_areaLevel = 1;

    /// <summary>
    /// Cached by Init. When true, single-player denarius rolls drop nothing.
    /// </summary>
    bool m_isLevelPassed;

    /// <summary>
    /// Synchronously loads every weapon and shield prefab path in both tiers, plus the inherited
    /// m_dropMaceRTPVP paths, and discards the results. The Conditional attribute removes calls to
    /// it from builds without UNITY_EDITOR. Denarius lists hold amounts, not paths, so they are not
    /// visited.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void CheckPath()
    {
        foreach(string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel0s){
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel1to5s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel6to10s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel11to15s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel16to20s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }

        foreach (string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel21to25s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel26to30s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel31to35s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel36to40s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel41to45s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedWeapons.m_dropedOnAreaLevel46to50s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }

        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel0s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel1to5s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel6to10s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel11to15s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel16to20s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }

        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel21to25s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel26to30s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel31to35s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel36to40s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel41to45s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel1.m_listOfDropedShields.m_dropedOnAreaLevel46to50s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        
        foreach(string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel0s){
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel1to5s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel6to10s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel11to15s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel16to20s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }

        foreach (string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel21to25s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel26to30s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel31to35s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel36to40s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel41to45s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedWeapons.m_dropedOnAreaLevel46to50s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }

        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel0s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel1to5s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel6to10s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel11to15s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel16to20s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel21to25s)  {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel26to30s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel31to35s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel36to40s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel41to45s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }
        foreach (string path in m_chancesOnLevel2.m_listOfDropedShields.m_dropedOnAreaLevel46to50s) {
            GameObject go = ResourcesProvider.LoadSync(path) as GameObject;
        }

        foreach (WeaponParameters weaponParam in m_dropMaceRTPVP) {
            GameObject go = ResourcesProvider.LoadSync(weaponParam.m_prefabPath) as GameObject;
        }
    }

    /// <summary>
    /// Calls are removed from builds that do not define DEBUG_CROWDAWARD.
    /// </summary>
    [Conditional("DEBUG_CROWDAWARD")]
    void Log(string msg)
    {
    }

    /// <summary>
    /// Runs base initialisation, then records whether the story level now being played is already
    /// passed. This result holds until Init is called again.
    /// </summary>
    public override void Init(Character owner)
    {
        base.Init(owner);
        m_isLevelPassed = (SingletonGameObject<Profile>.Instance.GetStoryProgress()).IsLevelPassed(SingletonGameObject<GameManager>.Instance.GetCurrentLevel());
    }

    /// <summary>
    /// Returns an award code instead of spawning anything: -1 for no drop, 1 for a weapon, or the
    /// DropType.Potion value. GetDropChance must succeed first, because the potion and weapon caps
    /// are read from the tier it selects.
    /// </summary>
    public sbyte CalcAwardMultiplayer(int mood, int maxMood, bool firstLevel, bool secondLevel)
    {
        if (!GetDropChance(firstLevel, secondLevel, mood, maxMood))
            return -1;   
        
        // This cap check applies in every mode. Even a PvP roll of 1.0 below yields no potion once
        // the count reaches the tier's real-time limit.
        bool isTimeToDropPotion = SingletonManual<PotionManager>.Instance.GetPotions().Count < m_curentLevelList.m_maxPotionCountOnArenaRealTime;
        
        if (firstLevel || secondLevel)
        {
            // Only PvP with a mood level can give a weapon. Other modes with a mood level fall
            // through to the potion roll.
            if (SingletonGameObject<GameManager>.Instance.IsPvP()) {
                bool isTimeToDropWeapon = false;
                if (secondLevel)
                    isTimeToDropWeapon = true;
                else {
                    // At the first mood level the weapon chance equals the mood ratio. For
                    // example, mood 6 of 10 drops a weapon when the roll is at or below 0.6.
                    float chanceToDrop = (float)mood / maxMood;
                    float randomedChance = UnityEngine.Random.Range(0.0f, 1.0f);
                    isTimeToDropWeapon = chanceToDrop >= randomedChance;
                }

                // Counts crowd-award weapons that nobody holds. With the default cap of 2, a third
                // unclaimed weapon turns the weapon case into a potion or nothing.
                int curCountDropedWeaponsOnBF = SingletonManual<WeaponManager>.Instance.GetWeapons().FindAll(i => (i.GetSourceType() == Weapon.SourceType.CrowdAward) && (i.GetOwner() == null)).Count;
                isTimeToDropWeapon &= curCountDropedWeaponsOnBF < m_curentLevelList.m_maxWeaponsOnArenaRealTimeGlory;
                if (isTimeToDropWeapon)
                    return 1;

                // A PvP mood-level call that gets no weapon returns a potion without the chance
                // roll, as long as the cap allows it.
                if (isTimeToDropPotion)
                    return (sbyte)CrowdAward.DropType.Potion;
            }
        }
        if (!isTimeToDropPotion)
            return -1;
        
        float dropPotionChance = 0.0f;

        // In PvP the chance is fixed at 1.0, so reaching this point with the cap allowing it
        // always gives a potion, and the Hall of Fame bonus is not added.
        if (SingletonGameObject<GameManager>.Instance.IsPvP())
        {
            dropPotionChance = 1.0f;
        }
        else
        {
            // Any mode that is neither survival nor glory uses the m_dropPotionChanceOnPvP value.
            if (SingletonGameObject<GameManager>.Instance.IsSurvival())
                dropPotionChance = m_curentLevelList.m_dropPotionChanceOnSurvival;
            else if (SingletonGameObject<GameManager>.Instance.IsGlory())
                dropPotionChance = m_curentLevelList.m_dropPotionChanceOnGlory;
            else
                dropPotionChance = m_curentLevelList.m_dropPotionChanceOnPvP;
            // Example: survival 0.15 plus 0.03 × hall level 5 gives 0.30. A roll of 0.42 then
            // returns -1.
            dropPotionChance += m_addDropPotionChanseForHallLevel * SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().CurrentHallLevel;
        }                                         
            
        float curChance = UnityEngine.Random.Range(0.0f, 1.0f);
                    
        if (dropPotionChance < curChance)
            return -1;
        
        return (sbyte)CrowdAward.DropType.Potion;
    }

	/// <summary>
	/// Spawns an award at once, unlike CalcAwardMultiplayer. When GetDropChance fails, or a branch
	/// below returns early, crowd listeners are not notified.
	/// </summary>
	public void DropAward(bool firstLevel, bool secondLevel, int mood, int maxMood)
    {
        if (!GetDropChance( firstLevel,  secondLevel, mood, maxMood)){
            return;
        }

        if(SingletonGameObject<GameManager>.Instance.IsSingleMode() || SingletonGameObject<GameManager>.Instance.IsTutorial()) 
        {
            // Must run after GetDropChance, because it reads weight sets from m_curentLevelList.
            // It also has to set m_curentLevelChances, since the next lines read its fields
            // directly.
            DefPlayerCondition();
            float randomValue = UnityEngine.Random.Range(0.0f, 1.0f);

            // Turns the weights into upper bounds. Weights 0.2, 0.1, 0.3 and 0.4 give thresholds
            // 0.2, 0.3, 0.6 and 1.0, so a roll of 0.45 drops a weapon.
            m_whatTypeBeDroped.m_potion = m_curentLevelChances.m_potion;
            m_whatTypeBeDroped.m_shield = m_whatTypeBeDroped.m_potion + m_curentLevelChances.m_shield;
            m_whatTypeBeDroped.m_weapon = m_whatTypeBeDroped.m_shield + m_curentLevelChances.m_weapon;
            m_whatTypeBeDroped.m_denarius = m_whatTypeBeDroped.m_weapon + m_curentLevelChances.m_denarius;

            if(randomValue <= m_whatTypeBeDroped.m_potion)
            {
                DropAward(DropType.Potion);
            }
            else if(randomValue <= m_whatTypeBeDroped.m_shield) {
                string prefabPath = GetWeaponPrefabPath(TypeOfDropedWeapon.DShield);
                DropWeaponAward(prefabPath); 
            }
            else if(randomValue <= m_whatTypeBeDroped.m_weapon) {
                string prefabPath = GetWeaponPrefabPath(TypeOfDropedWeapon.DWeapon);
                // Draws a new random path from the weapon list for the current area level.
                DropWeaponAward(GetWeaponPrefabPath(TypeOfDropedWeapon.DWeapon));
            }
            else if (randomValue <= m_whatTypeBeDroped.m_denarius) {
                // On a passed level the denarius share of the roll drops nothing. The early return
                // also skips the listener notification.
                if (m_isLevelPassed)
                    return;
                List<DropMoney> curListDenarius = GetDenariusListOfCurrentAreaLevel();
                int curMoney = curListDenarius[UnityEngine.Random.Range(0, curListDenarius.Count)].m_amountOfMoney;
                
                // Below the mood levels, the amount is scaled by mood. With a coefficient of 0.5,
                // mood 4 of maxMood 7 gives 3/6 = 0.5, then 0.5 + 0.5 × 0.5 = 0.75, so 100 becomes
                // 75. Mood 1 keeps only half, and full mood keeps all of it.
                if (!firstLevel && !secondLevel)
                {
                    int curMood = mood;
                    int curMaxMood = maxMood;

                    curMood--;
                    curMaxMood--;

                    float resultCoefficient = (float)curMood / curMaxMood;
                    resultCoefficient = m_reducingMoneyCoefficient + resultCoefficient * (1.0f - m_reducingMoneyCoefficient); 

                    // The int cast truncates toward zero, so 33 × 0.75 = 24.75 becomes 24.
                    curMoney = (int)(curMoney * resultCoefficient);
                }
                DropMoneyPackAward(curMoney);
            }
            else {
                // Reached when the roll is above the summed weights, which happens only if the
                // selected weights add up to less than 1.
                Assert.Throw("something wrong");
            }
        } 
        else { //mp game
            // Outside single-player and tutorial only potions drop, and nothing drops once the
            // live potion count reaches the tier's time-shift cap.
            if (SingletonManual<PotionManager>.Instance.GetPotions().Count >= m_curentLevelList.m_maxPotionCountOnArenaTimeShift)
                return;
            float dropPotionChance = 0.0f;
            if (SingletonGameObject<GameManager>.Instance.IsSurvival()) 
{
                dropPotionChance = m_curentLevelList.m_dropPotionChanceOnSurvival;
            }
            else if (SingletonGameObject<GameManager>.Instance.IsGlory()) 
            {
                dropPotionChance = m_curentLevelList.m_dropPotionChanceOnGlory;
            }
            else if (SingletonGameObject<GameManager>.Instance.IsPvP())
            {
                dropPotionChance = m_curentLevelList.m_dropPotionChanceOnPvP;
            }
            else
            {
                Assert.Throw("Some wrong mode for TimeShift. Need check it in CrowdAward!");
            }

            // The Hall of Fame bonus is added on top of the mode's base chance. For example, glory
            // 0.30 plus 0.03 × 2 gives 0.36.
            dropPotionChance += m_addDropPotionChanseForHallLevel * SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().CurrentHallLevel;

            float curChance = UnityEngine.Random.Range(0.0f, 1.0f);
                
            if (dropPotionChance < curChance)
                return;
            
            DropAward(DropType.Potion);
        }

        // Listeners hear about the drop only when the inherited m_beDroped flag is set and
        // m_createdWeapon tests true.
        if(m_beDroped && m_createdWeapon){
            m_character.GetCrowdListeners().CallMethod( (ICrowdListener i) => { i.OnAwardDropped(m_createdWeapon); } );            
        }
    }

    /// <summary>
    /// Always creates and returns a spun money pack, even when the mood roll fails.
    /// FinishPendingDrop runs before m_createdMoneyPack and m_awardItem are replaced with the new
    /// pack.
    /// </summary>
    public MoneyPack DropMoneyForGlory(bool isFirstLG, bool isSecondLG, int mood, int maxMood)
    {
        FinishPendingDrop();
        m_createdMoneyPack = SingletonManual<MoneyPackManager>.Instance.CreateMoneyPack("DenariusPackage01");
        m_awardItem = m_createdMoneyPack.gameObject;
        m_createdMoneyPack.SetSpun(true);

        // The call still picks the tier: the second mood level, or a passed first-level roll,
        // reads the second tier's money lists. When it fails it may leave the table null, so the
        // first tier is restored before the lists are read.
        if (!GetDropChance(isFirstLG, isSecondLG, mood, maxMood)) {
            m_curentLevelList = m_chancesOnLevel1;
        }

        List<DropMoney> curListDenarius = GetDenariusListOfCurrentAreaLevel();
        m_createdMoneyPack.SetAmountOfMoney(curListDenarius[UnityEngine.Random.Range(0, curListDenarius.Count)].m_amountOfMoney);
            
        if (!isFirstLG && !isSecondLG) 
        {
            int curMood = mood;
            int curMaxMood = maxMood;

            curMood--;
            curMaxMood--;

            // Same mood scaling as the single-player denarius drop. It is applied to the amount
            // already stored on the pack, then written back.
            float resultCoefficient = (float)curMood / curMaxMood;
            resultCoefficient = m_reducingMoneyCoefficient + resultCoefficient * (1.0f - m_reducingMoneyCoefficient); 

            int moneyAmountAfterCalculate = (int)(m_createdMoneyPack.GetAmountOfMoney() * resultCoefficient);
            m_createdMoneyPack.SetAmountOfMoney(moneyAmountAfterCalculate);
        }

        // PrepareDrop is inherited. Time.time is recorded right after it in m_timeDelay.
        PrepareDrop();
        m_timeDelay = Time.time;

        return m_createdMoneyPack;
    }

    /// <summary>
    /// Takes effect on the next bracket lookup. No range check is made; the lookup methods route
    /// out-of-range values as described there.
    /// </summary>
    public void SetAreaLevel(int areaLevel)
    {
        m_areaLevel = areaLevel;
    }

    /// <summary>
    /// Picks one prefab path at random from the current tier's shield or weapon list for the
    /// area-level bracket. GetDropChance must have set m_curentLevelList first.
    /// </summary>
    string GetWeaponPrefabPath(TypeOfDropedWeapon isType)            
    { 
        ListsOfDropedItems curList = null;
        switch(isType) {
            case TypeOfDropedWeapon.DShield:
                curList = m_curentLevelList.m_listOfDropedShields;
                break;
            case TypeOfDropedWeapon.DWeapon:
                curList = m_curentLevelList.m_listOfDropedWeapons;
                break;
        }
        List<string> curPathList = null;
        // Brackets are checked in rising order. A negative level fails the first two tests and
        // lands in the 6–10 list, and any level above 45, including levels above 50, uses the
        // 46–50 list.
        if(m_areaLevel == 0) {
            curPathList = curList.m_dropedOnAreaLevel0s;
        }
        else if (m_areaLevel > 0 && m_areaLevel <= 5) {
            curPathList = curList.m_dropedOnAreaLevel1to5s;
        }
        else if (m_areaLevel <= 10) {
            curPathList = curList.m_dropedOnAreaLevel6to10s;
        }
        else if (m_areaLevel <= 15) {
            curPathList = curList.m_dropedOnAreaLevel11to15s;
        }
        else if (m_areaLevel <= 20) {
            curPathList = curList.m_dropedOnAreaLevel16to20s;
        }
        else if (m_areaLevel <= 25) {
            curPathList = curList.m_dropedOnAreaLevel21to25s;
        }
        else if (m_areaLevel <= 30) {
            curPathList = curList.m_dropedOnAreaLevel26to30s;
        }
        else if (m_areaLevel <= 35) {
            curPathList = curList.m_dropedOnAreaLevel31to35s;
        }
        else if (m_areaLevel <= 40) {
            curPathList = curList.m_dropedOnAreaLevel36to40s;
        }
        else if (m_areaLevel <= 45) {
            curPathList = curList.m_dropedOnAreaLevel41to45s;
        }
        else {
            curPathList = curList.m_dropedOnAreaLevel46to50s;
        }  

        // The upper bound of the integer Random.Range is exclusive, so every index is valid. An
        // empty list gives index 0, though, and reading it throws.
        int randomWeaponIndex = UnityEngine.Random.Range(0, curPathList.Count);
        return curPathList[randomWeaponIndex];
    }
    /// <summary>
    /// Chooses the tier, stores it in m_curentLevelList, and says whether an award may drop at all.
    /// Mood level flags always allow a drop. Normal mood allows one with probability
    /// curMood/maxMood, except in multiplayer time-shift and in real-time modes that are not PvP.
    /// </summary>
    public bool GetDropChance(bool firstLevel, bool secondLevel,  int curMood, int maxMood) 
    {
        m_curentLevelList = m_chancesOnLevel1;

        float chanceOfLG = 0.0f;
        if(firstLevel) {            
            // At the first level, single-player can be promoted to the second tier: mood 7 of 10
            // promotes on a roll at or below 0.7. Multiplayer modes always stay on the first tier
            // here, but the drop is still allowed.
            if (curMood > 0 && !SingletonGameObject<GameManager>.Instance.IsMPTimeShiftMode() && !SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode()) {
                chanceOfLG = (float)curMood / maxMood;
                if (UnityEngine.Random.Range(0.0f, 1.0f) <= chanceOfLG)
                    m_curentLevelList = m_chancesOnLevel2;
            }
            return true;
        } else if(secondLevel) {
            m_curentLevelList = m_chancesOnLevel2;
            return true;
        } else {
            // These early returns leave m_curentLevelList on the first tier, not null.
            if (SingletonGameObject<GameManager>.Instance.IsMPTimeShiftMode())
                return false;

            if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() &&
                !SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode().IsPvP()) 
                return false;

            // With maxMood 0 and a positive mood, float division gives positive infinity, so the
            // roll always passes. A mood of 0 or less never passes, because curMood > 0 is checked
            // first.
            chanceOfLG = (float)curMood / maxMood;
            if (curMood > 0 && UnityEngine.Random.Range(0.0f, 1.0f) <= chanceOfLG)
                return true;   

            // Clearing the tier means callers that ignore a false result must assign one
            // themselves, as DropMoneyForGlory does.
            m_curentLevelList = null;  
            return false;
        }
    }

    /// <summary>
    /// Returns the current tier's money list for the area-level bracket, using the same bracket
    /// routing as GetWeaponPrefabPath. It needs a non-null m_curentLevelList, and callers pick an
    /// entry at random, so the list must not be empty.
    /// </summary>
    List<DropMoney> GetDenariusListOfCurrentAreaLevel()
    {
        if(m_areaLevel == 0) {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel0;
        }
        else if (m_areaLevel > 0 && m_areaLevel <= 5) {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel1to5;
        }
        else if (m_areaLevel <= 10) {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel6to10;
        }
        else if (m_areaLevel <= 15) {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel11to15;
        }
        else if (m_areaLevel <= 20) {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel16to20;
        }
        else if (m_areaLevel <= 25) {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel21to25;
        }
        else if (m_areaLevel <= 30) {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel26to30;
        }
        else if (m_areaLevel <= 35) {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel31to35;
        }
        else if (m_areaLevel <= 40) {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel36to40;
        }
        else if (m_areaLevel <= 45) {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel41to45;
        }
        else {
            return m_curentLevelList.m_listOfDropedDenarius.m_dropedOnAreaLevel46to50;
        } 
    }

    /// <summary>
    /// Chooses m_curentLevelChances from the character's state. Wounded characters are matched on
    /// weapon presence alone. Unwounded characters count a weapon only at 10% durability or more,
    /// so a right weapon at 8% with a left one at 50% selects m_onlyShield.
    /// </summary>
    void DefPlayerCondition()
    {
        m_curentLevelChances = null;
        if (m_character.GetHealth().IsWound()) 
        {
            if (m_character.GetWeaponRight() && m_character.GetWeaponLeft()) {
                m_curentLevelChances = m_curentLevelList.m_woundWeaponWeapon;
            }
            else if (m_character.GetWeaponRight()) {
                m_curentLevelChances = m_curentLevelList.m_woundOnlyWeapon;
            }
            else if (m_character.GetWeaponLeft()) {
                m_curentLevelChances = m_curentLevelList.m_woundOnlyShield;
            }
            else if (m_character.GetHandfight().IsHandfight()) {
                m_curentLevelChances = m_curentLevelList.m_woundWithoutSome;
            }
        }
        else
        {
            if (m_character.GetWeaponRight() && m_character.GetWeaponRight().GetDurabilityInPercent() >= 10.0f &&
                m_character.GetWeaponLeft() && m_character.GetWeaponLeft().GetDurabilityInPercent() >= 10.0f) 
            {
                m_curentLevelChances = m_curentLevelList.m_weaponWeapon;
            }
            else if (m_character.GetWeaponRight() && m_character.GetWeaponRight().GetDurabilityInPercent() >= 10.0f) {
                m_curentLevelChances = m_curentLevelList.m_onlyWeapon;
            }
            else if (m_character.GetWeaponLeft() && m_character.GetWeaponLeft().GetDurabilityInPercent() >= 10.0f) {
                m_curentLevelChances = m_curentLevelList.m_onlyShield;
            }
            else if (m_character.GetHandfight().IsHandfight()) {
                m_curentLevelChances = m_curentLevelList.m_withoutSome;
            }
        }
    }
}
