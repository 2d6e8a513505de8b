/*
 * Holds the player's gold and denarius balances together with tunable prices and per-level reward
 * tables. It stores them in an IStorage key/value store through a matching Save and Load pair. The
 * Add and Remove methods change a balance, add the amount to profile statistics and then tell
 * every registered IMoneyListener. The server callback can replace the price fields, but only when
 * its balance version is strictly higher than the current one. Reward lookups read per-level lists
 * and clamp the index to the list's range.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Represents money, solves all objects links to money, and storage serialization
/// </summary>
[System.Serializable]
public class Money : IStorable
{
    /// <summary>
    /// Current balances. The Remove methods subtract without comparing against these, so callers
    /// must check affordability first.
    /// </summary>
    [SerializeField] int m_gold = 0;
    [SerializeField] int m_denarius = 0;

#region Balance money fields
    /// <summary>
    /// These four prices and the garlic prices are persisted by Save and Load and can be replaced
    /// from the server. The Facebook rewards, gold per level and the per-level lists below are
    /// filled only through Unity serialization, because Save and Load never touch them.
    /// </summary>
    [SerializeField] int m_goldBribery = 5;
    [SerializeField] int m_rentPrice = 5;
    [SerializeField] int m_goldResetSkill = 5;
    [SerializeField] int m_goldBuySkillPoints = 25;

    [SerializeField] int m_goldForFacebookLike = 10;
    [SerializeField] int m_boostersForFacebookLike = 30;
    [SerializeField] int m_goldForFacebookInvite = 10;

    [SerializeField] int m_goldForFacebookLike20130308 = 90;

    [SerializeField] GarlicPrices m_garlicPrices = new GarlicPrices();

    [SerializeField] int m_goldPerLevel = 3;
    /// <summary>
    /// The 50 is an initial capacity, not a count, so a new list is empty. Each per-level list
    /// needs at least one entry before its getter is called, or the clamped index is still out of
    /// range and indexing throws.
    /// </summary>
    [SerializeField] List<int> m_steamGoldPerLevel = new List<int>( 50 );

    [SerializeField] List<int> m_denariiInTimeShiftPerSingleLevel = new List<int>( 50 );
    [SerializeField] List<int> m_goldInTimeShiftPerSingleLevel = new List<int>( 50 );

    [SerializeField] List<int> m_denariiForKillInPvpPerSingleLevel = new List<int>( 50 );
    [SerializeField] List<int> m_denariiForStarInPvpPerSingleLevel = new List<int>( 50 );
    [SerializeField] List<int> m_goldForWinInPvpPerSingleLevel = new List<int>( 50 );

	/// <summary>
	/// Garlic costs are grouped in bands of five area levels, with a last band for 46 and above.
	/// GetGarlicPricesOnLevel picks the band, and each field is saved under its own suffixed key.
	/// </summary>
	[System.Serializable]
	public class GarlicPrices
	{
		public int m_garlicCostOnAreaLevel1to5		= 85;
		public int m_garlicCostOnAreaLevel6to10		= 110;
		public int m_garlicCostOnAreaLevel11to15	= 135;
		public int m_garlicCostOnAreaLevel16to20	= 160;
		public int m_garlicCostOnAreaLevel21to25	= 185;
		public int m_garlicCostOnAreaLevel26to30	= 205;
		public int m_garlicCostOnAreaLevel31to35	= 235;
		public int m_garlicCostOnAreaLevel36to40	= 260;
		public int m_garlicCostOnAreaLevel41to45	= 285;
		public int m_garlicCostOnAreaLevel46andMore = 310;
	}

    /// <summary>
    /// -1 means no balance has been received yet. OnUpdatedFromServer accepts a server result only
    /// if its version is greater than this value.
    /// </summary>
    public int BalanceVersion { get; private set; }

#endregion


    /// <summary>
    /// Constructor Balance version must be equal -1 because 
    /// when Money is laoded from server's permanent settings
    /// balance version still can be undefined, but there we definitely
    /// get balance version in "init" command from server, but 
    /// if  balance version isn't equal (!= -1) we consider balance has been
    /// already updated ( see Update method)
    /// </summary>
    public Money()
    {
        BalanceVersion = -1;
    }

    /// <summary>
    /// These key strings are what Save and Load read and write. Renaming one orphans the value
    /// already stored under the old key, and that field then loads its default.
    /// </summary>
    public static string sm_goldBribery = "money_gold_per_level";
    public static string sm_rentPrice = "money_rent_price";
    public static string sm_goldResetSkill = "money_gold_reset_skill";
    public static string sm_goldBuySkillPoints = "money_gold_buy_skill_points";
    public static string sm_garlicPrices = "money_garlic_prices";

    public static string sm_money_gold = "money_gold";
    public static string sm_money_denarius = "money_denarius";
    public static string sm_money_balance_version = "money_balance_version";

    /// <summary>
    /// Saves to storage.
    /// </summary>
    /// <param name="storage">Storage.</param>
    public void Save( IStorage storage )
    {
        // Writes each value under its own key, so the order of these calls is free. Only the key
        // strings have to match Load.
        storage.SetInt( sm_money_balance_version, BalanceVersion);
        storage.SetInt( sm_money_gold,                m_gold       );
        storage.SetInt( sm_money_denarius,            m_denarius   );

        storage.SetInt( sm_goldBribery,               m_goldBribery  );
        storage.SetInt( sm_rentPrice,                 m_rentPrice    );
        storage.SetInt( sm_goldResetSkill,            m_goldResetSkill    );
        storage.SetInt( sm_goldBuySkillPoints,        m_goldBuySkillPoints    );
        // Garlic keys are built by appending a band suffix to sm_garlicPrices, for example
        // "money_garlic_prices" plus "_1to5". Load must build exactly the same strings.
        storage.SetInt( sm_garlicPrices + "_1to5",    m_garlicPrices.m_garlicCostOnAreaLevel1to5     );
        storage.SetInt( sm_garlicPrices + "_6to10",   m_garlicPrices.m_garlicCostOnAreaLevel6to10    );
        storage.SetInt( sm_garlicPrices + "_11to15",  m_garlicPrices.m_garlicCostOnAreaLevel11to15   );
        storage.SetInt( sm_garlicPrices + "_16to20",  m_garlicPrices.m_garlicCostOnAreaLevel16to20   );
        storage.SetInt( sm_garlicPrices + "_21to25",  m_garlicPrices.m_garlicCostOnAreaLevel21to25   );
        storage.SetInt( sm_garlicPrices + "_26to30",  m_garlicPrices.m_garlicCostOnAreaLevel26to30   );
        storage.SetInt( sm_garlicPrices + "_31to35",  m_garlicPrices.m_garlicCostOnAreaLevel31to35   );
        storage.SetInt( sm_garlicPrices + "_36to40",  m_garlicPrices.m_garlicCostOnAreaLevel36to40   );
        storage.SetInt( sm_garlicPrices + "_41to45",  m_garlicPrices.m_garlicCostOnAreaLevel41to45   );
        storage.SetInt( sm_garlicPrices + "_46andMore", m_garlicPrices.m_garlicCostOnAreaLevel46andMore );
    }

    /// <summary>
    /// Loads the storage.
    /// </summary>
    /// <param name="storage">Storage.</param>
    public void Load( IStorage storage )
    {
        // A missing version key loads as -1, the same value the constructor sets, so an unsaved
        // profile still counts as having no balance. Missing currency keys load as zero.
        BalanceVersion = storage.GetInt( sm_money_balance_version, -1 );
        m_gold          = storage.GetInt( sm_money_gold,     	    0 );
        m_denarius      = storage.GetInt( sm_money_denarius, 	    0 );

        // Each price passes its current value as the fallback, so an absent key keeps what the
        // field already holds. For example, m_rentPrice stays 5 on a fresh store.
        m_goldBribery       = storage.GetInt( sm_goldBribery,      m_goldBribery       );
        m_rentPrice         = storage.GetInt( sm_rentPrice,        m_rentPrice         );
        m_goldResetSkill    = storage.GetInt( sm_goldResetSkill,   m_goldResetSkill    );
        m_goldBuySkillPoints = storage.GetInt( sm_goldBuySkillPoints, m_goldBuySkillPoints );
        m_garlicPrices.m_garlicCostOnAreaLevel1to5  = storage.GetInt( sm_garlicPrices + "_1to5",  m_garlicPrices.m_garlicCostOnAreaLevel1to5   );
        m_garlicPrices.m_garlicCostOnAreaLevel6to10 = storage.GetInt( sm_garlicPrices + "_6to10", m_garlicPrices.m_garlicCostOnAreaLevel6to10  );
        m_garlicPrices.m_garlicCostOnAreaLevel11to15 = storage.GetInt( sm_garlicPrices + "_11to15",  m_garlicPrices.m_garlicCostOnAreaLevel11to15   );
        m_garlicPrices.m_garlicCostOnAreaLevel16to20 = storage.GetInt( sm_garlicPrices + "_16to20",  m_garlicPrices.m_garlicCostOnAreaLevel16to20   );
        m_garlicPrices.m_garlicCostOnAreaLevel21to25 = storage.GetInt( sm_garlicPrices + "_21to25",  m_garlicPrices.m_garlicCostOnAreaLevel21to25   );
        m_garlicPrices.m_garlicCostOnAreaLevel26to30 = storage.GetInt( sm_garlicPrices + "_26to30",  m_garlicPrices.m_garlicCostOnAreaLevel26to30   );
        m_garlicPrices.m_garlicCostOnAreaLevel31to35 = storage.GetInt( sm_garlicPrices + "_31to35",  m_garlicPrices.m_garlicCostOnAreaLevel31to35   );     
        m_garlicPrices.m_garlicCostOnAreaLevel36to40 = storage.GetInt( sm_garlicPrices + "_36to40",  m_garlicPrices.m_garlicCostOnAreaLevel36to40   );     
        m_garlicPrices.m_garlicCostOnAreaLevel41to45 = storage.GetInt( sm_garlicPrices + "_41to45",  m_garlicPrices.m_garlicCostOnAreaLevel41to45   );     
        m_garlicPrices.m_garlicCostOnAreaLevel46andMore = storage.GetInt( sm_garlicPrices + "_46andMore", m_garlicPrices.m_garlicCostOnAreaLevel46andMore   );
    }

    /// <summary>
    /// Resets system to it's initial state.
    /// </summary>
    public void Reset()
    {
        // Clears only the two balances. Prices, BalanceVersion and listeners are kept, and neither
        // statistics nor listeners hear about this change.
        m_gold     = 0;
        m_denarius = 0;
    }

    /// <summary>
    /// Adds the gold.
    /// </summary>
    /// <param name="value">Value.</param>
    public void AddGold( int value )
    {
        // Добавим в статистику
        Profile.Instance.GetStatistics()[StGeneral.Key.st_gold_sum] += value;

        // The value is not checked, so zero or negative amounts still reach the statistic, the
        // balance and the listeners. Listeners run after the balance changes, so GetGold inside
        // OnAddGold already returns the new total.
        m_gold += value;

        m_listeners.CallMethod( ( IMoneyListener i ) => { i.OnAddGold( value ); } );
    }

    /// <summary>
    /// Removes the gold.
    /// </summary>
    /// <param name="value">Value.</param>
    public void RemoveGold( int value )
    {
        // Removing zero returns before anything is touched: no statistic, no balance change, no
        // listener call. AddGold has no such guard.
        if ( value == 0 )
            return;

        // Добавим в статистику
        Profile.Instance.GetStatistics()[StGeneral.Key.st_gold_spent_sum] += value;

        // No lower bound is applied here. Removing 5 from a balance of 3 leaves -2.
        m_gold -= value;

        m_listeners.CallMethod( ( IMoneyListener i ) => { i.OnRemoveGold( value ); } );
    }

    /// <summary>
    /// Adds the denarius.
    /// </summary>
    /// <param name="value">Value.</param>
    public void AddDenarius( int value )
    {
        // Unlike AddGold, the balance is changed before the statistic is updated. Listeners are
        // still called last.
        m_denarius += value;

        // Добавим в статистику
        Profile.Instance.GetStatistics()[StGeneral.Key.st_money_sum] += value;

        m_listeners.CallMethod( ( IMoneyListener i ) => { i.OnAddDenarius( value ); } );
    }

    /// <summary>
    /// Removes the denarius.
    /// </summary>
    /// <param name="value">Value.</param>
    public void RemoveDenarius( int value )
    {
        // Same zero short-circuit as RemoveGold: nothing is recorded or announced for an amount of
        // 0.
        if ( value == 0 )
            return;

        // Добавим в статистику
        Profile.Instance.GetStatistics()[StGeneral.Key.st_money_spent_sum] += value;

        m_denarius -= value;

        m_listeners.CallMethod( ( IMoneyListener i ) => { i.OnRemoveDenarius( value ); } );
    }

    /// <summary>
    /// Gets the listeners.
    /// </summary>
    /// <returns>The listeners.</returns>
    public ListenersContainer<IMoneyListener> GetListeners()
    {
        // Returns the live container itself, so listeners added through it receive the callbacks
        // made by the Add and Remove methods.
        return m_listeners;
    }

    /// <summary>
    /// Gets the gold.
    /// </summary>
    /// <returns>The gold.</returns>
    public int GetGold()
    {
        return m_gold;
    }

    /// <summary>
    /// Returns how much golds to pay for one bribe
    /// </summary>
    /// <returns></returns>
    public int GetGoldBribery()
    {
        return m_goldBribery;
    }

    /// <summary>
    /// Returns how much golds to pay to reset points of specific skill
    /// </summary>
    /// <returns></returns>
    public int GetGoldResetSkill()
    {
        return m_goldResetSkill;
    }

    /// <summary>
    /// Returns how much golds to pay to buy skill points
    /// </summary>
    /// <returns></returns>
    public int GetGoldBuySkillPoints()
    {
        return m_goldBuySkillPoints;
    }


    /// <summary>
    /// Gets the denarius.
    /// </summary>
    /// <returns>The denarius.</returns>
    public int GetDenarius()
    {
        return m_denarius;
    }

    /// <summary>
    /// Gets the gold per level.
    /// </summary>
    /// <returns>The gold per level.</returns>
    /// <param name="forPlayerLevel">For player level.</param>
    public int GetGoldPerLevel( int forPlayerLevel )
    {
        // forPlayerLevel is not used. Every level gets the flat m_goldPerLevel, which is 3 by
        // default.
        return GoldPerLevel;
    }

    /// <summary>
    /// Gets the rent price.
    /// </summary>
    /// <returns>The rent price.</returns>
    public int GetRentPrice()
    {
        return m_rentPrice;
    }

    public int GetGoldForFacebookLike()
    {
        return m_goldForFacebookLike;
    }

    public int GetBoostersForFacebookLike()
    {
        return m_boostersForFacebookLike;
    }

    public int GetGoldForFacebookInvite()
    {
        return m_goldForFacebookInvite;
    }

    public int GetGoldForFacebookLike20130308()
    {
        return m_goldForFacebookLike20130308;
    }

    /// <summary>
    /// Returns the field's own list, so any change a caller makes to it changes this object's
    /// table.
    /// </summary>
    public List<int> SteamGoldPerLevel { get { return m_steamGoldPerLevel; } }
    private int GoldPerLevel { get { return m_goldPerLevel; } }

    public int GetDenariiForTimeshift( int singleLevel )
    {
        // The level is clamped into the list's index range. With 10 entries, level 12 reads index
        // 9 and level -1 reads index 0. An empty list throws.
        singleLevel = Mathf.Clamp( singleLevel, 0, m_denariiInTimeShiftPerSingleLevel.Count - 1 );
        return m_denariiInTimeShiftPerSingleLevel[singleLevel];
    }


	public int GetGoldForTimeshift( int singleLevel )
	{
		// Same clamping as GetDenariiForTimeshift, applied to the gold table.
		singleLevel = Mathf.Clamp( singleLevel, 0, m_goldInTimeShiftPerSingleLevel.Count - 1 );
		return m_goldInTimeShiftPerSingleLevel[singleLevel];
    }

    /// <summary>
    /// Each PvP lookup clamps the level into its own list's range, so the three PvP lists may
    /// differ in length.
    /// </summary>
    public int GetDenariiForKillInPvp( int singleLevel )
    {
        singleLevel = Mathf.Clamp( singleLevel, 0, m_denariiForKillInPvpPerSingleLevel.Count - 1 );
        return m_denariiForKillInPvpPerSingleLevel[singleLevel];
    }

    public int GetDenariiForStarInPvp( int singleLevel )
    {
        singleLevel = Mathf.Clamp( singleLevel, 0, m_denariiForStarInPvpPerSingleLevel.Count - 1 );
        return m_denariiForStarInPvpPerSingleLevel[singleLevel];
    }

    public int GetGoldForWinInPvp( int singleLevel )
    {
        singleLevel = Mathf.Clamp( singleLevel, 0, m_goldForWinInPvpPerSingleLevel.Count - 1 );
        return m_goldForWinInPvpPerSingleLevel[singleLevel];
    }

    public GarlicPrices GetGarlicPrices()
    {
        return m_garlicPrices;
    }

    /// <summary>
    /// Get specific price for opening area in arena game mode
    /// </summary>
    /// <param name="levelScene"></param>
    public int GetGarlicPricesOnLevel( int levelScene )
    {
        // Level 0 falls into the first band along with 1 to 5. Each later test only needs an upper
        // bound, because earlier returns have already removed lower levels. For example, level 7
        // returns the 6to10 price of 110 by default, and level 50 reaches the final return, 310.
        if ( levelScene >= 0 && levelScene <= 5 )
            return m_garlicPrices.m_garlicCostOnAreaLevel1to5;
        if ( levelScene <= 10 )
            return m_garlicPrices.m_garlicCostOnAreaLevel6to10;
        if ( levelScene <= 15 )
            return m_garlicPrices.m_garlicCostOnAreaLevel11to15;
        if ( levelScene <= 20 )
            return m_garlicPrices.m_garlicCostOnAreaLevel16to20;
        if ( levelScene <= 25 )
            return m_garlicPrices.m_garlicCostOnAreaLevel21to25;
        if ( levelScene <= 30 )
            return m_garlicPrices.m_garlicCostOnAreaLevel26to30;
        if ( levelScene <= 35 )
            return m_garlicPrices.m_garlicCostOnAreaLevel31to35;
        if ( levelScene <= 40 )
            return m_garlicPrices.m_garlicCostOnAreaLevel36to40;
        if ( levelScene <= 45 )
            return m_garlicPrices.m_garlicCostOnAreaLevel41to45;
        
        return m_garlicPrices.m_garlicCostOnAreaLevel46andMore;
    }

    /// <summary>
    /// Callback from server that returns result about updated money balance.
    /// </summary>
    /// <param name="errorType"></param>
    /// <param name="result"></param>
    private void OnUpdatedFromServer( HTTPServer.Error errorType, BalanceMoneyParsingItem result )
    {
        // A result that came with any error is dropped without changing anything.
        if ( !(errorType == HTTPServer.Error.None) )
            return;

        // The version must be strictly greater. With a current version of 4, a result of 4 is
        // rejected and 5 is accepted. From the initial -1, any version of 0 or more is accepted.
        if ( !(result.m_balanceVersion > BalanceVersion) )
        {
            // After the assertion the method returns, so a rejected result leaves every field
            // unchanged.
            Assert.Throw( "New version of the balance money " + result.m_balanceVersion +
                         " must be greater then old version " + BalanceVersion, null );
            return;
        }

        BalanceVersion = result.m_balanceVersion;

        // Only bribery, rent, skill reset, skill-point prices and garlic prices are replaced. The
        // Facebook rewards, gold per level and per-level lists keep their values.
        m_goldBribery = result.m_goldBribery;
        m_rentPrice = result.m_rentPrice;
        m_goldResetSkill = result.m_goldResetSkill;
        m_goldBuySkillPoints = result.m_goldBuySkillPoints;

        // The result's GarlicPrices object is assigned by reference and becomes this object's
        // price table. It is not copied field by field.
        m_garlicPrices = result.m_garlicPrices;
    }

    /// <summary>
    /// Private and without SerializeField, so Unity does not serialize it and Save does not store
    /// it. Listeners must register with each Money instance at runtime.
    /// </summary>
    ListenersContainer<IMoneyListener> m_listeners = new ListenersContainer<IMoneyListener>();
}
