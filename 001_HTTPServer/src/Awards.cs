/*
 * Handles one-time reward claims and persists which claims were already used. A single award code
 * goes from AwardSingle through the server promotions call to OnAwardSingle, which records the
 * code and grants gold, denarius and shop items. The like reward runs as a coroutine that issues a
 * Graph request, and FBLikeHandler checks the response shape and like time before granting gold
 * once. The used codes, the hash flags and the like flag are written and restored through the
 * IStorable Save and Load pair. Serialized settings also supply booster and gold counts to other
 * code through small getters.
 */
#define DEBUG_AWARDS
#define NOT_IG_FREE
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

[System.Serializable]
public class Awards : IStorable
{
    /// <summary>
    /// Pairs a hash with gold and denarius amounts; the serialized list of these entries provides
    /// the keys that Load puts into m_hashsForMoney.
    /// </summary>
    [Serializable]
    public class HashAndMoney
    {
        public string m_hash = string.Empty;
        public int m_countOfGold;
        public int m_countOfDenarius;
    }

    /// <summary>
    /// Starts as null and stays null unless serialized data fills it; RealtimeSteamGold returns it
    /// as is.
    /// </summary>
    [SerializeField]
    int[] m_realtimeSteamGold = null;

    [SerializeField]
    List<HashAndMoney> m_validURLsForAddMoney = new List<HashAndMoney>();

    [SerializeField]
    int m_countGeneratedDenariiUrls = 400;
    [SerializeField]
    int m_countGeneratedGoldUrls = 100;

    [SerializeField]
    int m_minGenerateMountOfDenarii = 100;

    [SerializeField]
    int m_maxGenerateMountOfDenarii = 500;

    [SerializeField]
    int m_minGenerateMountOfGold = 1;

    [SerializeField]
    int m_maxGenerateMountOfGold = 10;

    [SerializeField]
    int m_timeshiftBoosterCount = 2;
    
    [SerializeField]
    int m_realtimeNonSteamGold = 1;
    
    /// <summary>
    /// One key per hash from m_validURLsForAddMoney, set to true when storage holds a positive
    /// "hash_&lt;hash&gt;" value. Save writes only the true entries, so a false entry never
    /// overwrites a stored 1.
    /// </summary>
    Dictionary<string, bool> m_hashsForMoney = new Dictionary<string, bool>();

    /// <summary>
    /// Request codes already redeemed. They are checked before the server call and again when the
    /// answer arrives.
    /// </summary>
    HashSet<string> m_singleAwards = new HashSet<string>();

    /// <summary>
    /// Set only after a successful like reward, and persisted as award_like_used.
    /// </summary>
    bool m_awardLikeUsed = false;

    #region Public interface
	
    /// <summary>
    /// The Conditional attribute removes calls to this method, including the string building in
    /// their arguments, when DEBUG_AWARDS is not defined; it is defined at the top of this file.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_AWARDS")]
    void Log(string msg)
    {
    }

    public void AwardHash(string[] splits)
    {
    }

    /// <summary>
    /// Expects exactly two elements, the second being the request code. Any other length logs an
    /// error analytics event and shows the error message without contacting the server.
    /// </summary>
    public void AwardSingle(string[] splits)
    {
        if (splits.Length != 2)
        {
            Flurry.LogEvent("ReciveAward.Single.Error.Cheater");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardError);
            return;
        }
        
        string request = splits[1];
        
        // This local check avoids a server round trip for a code that was already redeemed.
        if (m_singleAwards.Contains(request))
        {
            Log("Request already used! " + request);
            Flurry.LogEvent("ReciveAward.Single.Error.Already");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardAlready);
            return;
        }
        
        // The result arrives later in OnAwardSingle, together with the device, advertising and
        // vendor identifiers sent along.
        HTTPServer.Promotions.GetAwardSingle( request, 
		                                      SecurityManager.GetDeviceUniqueIdentifier(), 
		                                      InfoHelper.AdvertisingIdentifier, 
		                                      InfoHelper.VendorId, 
		                                      OnAwardSingle );
    }
    
    public int GetBoosterCountInTimeshift() {
        return m_timeshiftBoosterCount;   
    }
    
    public int GetGoldForRealtimeWin() {
        return m_realtimeNonSteamGold;   
    }
    
    /// <summary>
    /// Repeats the used-code check because AwardSingle only checks before the call, so two requests
    /// for the same code can both be pending. The code is recorded before anything is granted.
    /// </summary>
    void OnAwardSingle( bool isSuccess, AwardSingleParsingItem answer ) {
        
        if( !isSuccess ) {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive( MessageBoardManager.Messages.ReciveAwardError );
            return;
        }
        
        if( m_singleAwards.Contains( answer.m_request )) {
            Log( "Request already used! " + answer.m_request );
            Flurry.LogEvent( "ReciveAward.Single.Error.Already" );
            SingletonGameObject<MessageBoardManager>.Instance.SetActive( MessageBoardManager.Messages.ReciveAwardAlready );
            return;
        }
        
        m_singleAwards.Add( answer.m_request );
        
        SingletonGameObject<Profile>.Instance.GetMoney().AddGold( answer.m_goldCount );
        SingletonGameObject<Profile>.Instance.GetMoney().AddDenarius( answer.m_dinariusCount );        

        // Boosters are bought with the item's Count. Other items are skipped when already owned,
        // so no second copy is added. Otherwise they are bought once and, in the main menu, also
        // added to the shop screen inventory. An unknown id is reported through Assert.Throw, and
        // the continue skips that item if the call returns.
        foreach( AwardSingleParsingItem.ShopItem item in answer.m_shopItems ) {
            ShopItem shopItem = Singleton<ShopManager>.Instance.GetItemById( item.ShopItemId );
            if( shopItem == null ) {
                Assert.Throw( "Wrong shop item id " + item.ShopItemId, null );
                continue;
            }
            Log( "Add shopitem " + shopItem.m_group + "  " + shopItem.m_name + " (" + shopItem.m_id + ")" );
            
            var booster = shopItem as ShopItemBooster;
            if( booster != null ) {
                booster.Buy( null, item.Count );
                continue;
            }
            
            if( SingletonGameObject<Profile>.Instance.GetInventory().IsOwned( shopItem.m_id )) {
                continue;
            }
            
            shopItem.Buy( null );
            if( SingletonGameObject<GameManager>.Instance.IsMainMenu() ) {
                FrontendManager.Instance().AddShopItemInInventoryInShopScreen( shopItem.m_id );   
            }
        }
        
        // Money and items are granted before this single profile save, and the analytics event and
        // success message follow it.
        SingletonGameObject<Profile>.Instance.SaveAll();
        Log( "Added " + answer.m_goldCount + " golds, " + answer.m_dinariusCount + " dinarius and " + answer.m_shopItems.Count + " shopitems!" );
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        
        flurryParams.Add( "request", answer.m_request );
        flurryParams.Add( "gold", answer.m_goldCount.ToString() );
        flurryParams.Add( "denarius", answer.m_dinariusCount.ToString() );
        flurryParams.Add( "shop_items_count", answer.m_shopItems.Count.ToString() );
        
        
        Flurry.LogParams( "ReciveAward.Single.Successful", flurryParams );
        SingletonGameObject<MessageBoardManager>.Instance.SetActive( MessageBoardManager.Messages.ReciveAwardSuccessful, 
                                                                     answer ); 
    }

    /// <summary>
    /// Coroutine that ends with yield break on each early exit. When the user is not logged in, it
    /// starts the login and site flow and ends without checking the like, so the check only happens
    /// on a later call.
    /// </summary>
    public IEnumerator AwardLike()
    {
        Log("AwardLike. Started");
        
        if (m_awardLikeUsed)
        {
            Log("AwardLike already used!");
            Flurry.LogEvent("ReciveAward.FBLike.Error.Already");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardAlready);
            yield break;
        }
        
        if (!SingletonGameObject<SNManager>.Instance.IsLoggedIn())
        {            
            // facebook try loggin.
            Log("AwardLike. FaceBook try loggin");
            
            SingletonGameObject<SNManager>.Instance.LoginAndShowSite();
            yield break;
        }

        // Asks the Graph API for the current user's likes of a given page; the answer goes to
        // FBLikeHandler.
        string req = SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetUID() + "/likes/YOUR_FACEBOOK_PAGE_ID";
        Facebook.instance.graphRequest( req, HTTPVerb.GET, FBLikeHandler );
    }
    
	/// <summary>
	/// Repeats the used check for requests that were started before the flag was set. Every
	/// malformed step shows the same generic error and logs the same error event. An empty data
	/// list means the page is not liked.
	/// </summary>
	void FBLikeHandler( string error, object obj ) {
            
        if (m_awardLikeUsed)
        {
            Log("FBLikeHandler. AwardLike already used");
            Flurry.LogEvent("ReciveAward.FBLike.Error.Already");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardAlready);
            return;
        }
        
        if( error != null )
        {
            Log("FBLikeHandler. error != null. " + error);
            Flurry.LogEvent("ReciveAward.FBLike.Error.Small");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardError);
            return;
        }
        
        if (obj == null)
        {
            Log("FBLikeHandler. obj == null");
            Flurry.LogEvent("ReciveAward.FBLike.Error.Small");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardError);
            return;
        }
        
        IDictionary ht = obj as IDictionary;        
		if( ht == null ) {
            Log("FBLikeHandler. ht == null");
            Flurry.LogEvent("ReciveAward.FBLike.Error.Small");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardError);
            return;
        }
        
        object htdataobj = ht["data"];
        if ( htdataobj == null ) {
            Log("FBLikeHandler. htdataobj == null");
            Flurry.LogEvent("ReciveAward.FBLike.Error.Small");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardError);
            return;
        }
        
        IList htdata = htdataobj as IList;
        if( htdata == null ) {
            Log("FBLikeHandler. htdata == null");
            Flurry.LogEvent("ReciveAward.FBLike.Error.Small");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardError);
            return;
        }
        
        if (htdata.Count == 0)
        {
            Log("FBLikeHandler. Don't like our game");
            Flurry.LogEvent("ReciveAward.FBLike.Error.NotLiked");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardError);
            return;
        }
        
        // Only the first entry of the data list is inspected.
        IDictionary htdatatable = htdata[0] as IDictionary;
        if (htdatatable == null)
        {
            Log("FBLikeHandler. htdatatable == null");
            Flurry.LogEvent("ReciveAward.FBLike.Error.Small");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardError);
            return;
        }
        
        // Converted with Convert.ToDateTime and then to UTC, so the offset in the string is taken
        // into account before the comparison.
        string createdTimeString = htdatatable["created_time"].ToString();
        
        // parse cretated_time:
        //"created_time":"2012-11-27T21:23:27+0000"

        DateTime likeTime = Convert.ToDateTime(createdTimeString).ToUniversalTime();
        
        DateTime deadLine = new DateTime( 2013, 3, 8, 0, 0, 0, DateTimeKind.Utc );
        
        // Uses a strict greater-than, so a like at exactly the fixed UTC cutoff is still rewarded,
        // while any later like is rejected with its own message.
        if( likeTime > deadLine ) {
            Log( "FBLikeHandler. likeTime > deadLine. " + likeTime + " > " + deadLine );
            Flurry.LogEvent("ReciveAward.FBLike.Error.NotLikedBefore20130308");
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardNotLikedBefore20130308);
            return;
        }
        
        Log("FBLikeHandler. Liked id" + htdatatable["id"].ToString() );  
        
        // The flag is set before gold is granted and the profile is saved, so the saved profile
        // already marks the reward as used.
        m_awardLikeUsed = true; 
        
        int goldForLike = SingletonGameObject<Profile>.Instance.GetMoney().GetGoldForFacebookLike20130308();
        SingletonGameObject<Profile>.Instance.GetMoney().AddGold( goldForLike );
        SingletonGameObject<Profile>.Instance.SaveAll();
        Flurry.LogEvent("ReciveAward.FBLike.Successful");
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ReciveAwardSuccessful, 0, goldForLike);
    }
    
    public int[] RealtimeSteamGold {
        get {
            return m_realtimeSteamGold;   
        }
    }
    #endregion

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void GenerateURLs()
    {
    }

    #region IStorable implementation
    /// <summary>
    /// Dictionary.Add throws if the serialized list contains the same hash twice. Single awards are
    /// read from award_single_0 up to award_single_(count-1); a missing count gives 0, so nothing
    /// is read.
    /// </summary>
    public void Load(IStorage storage)
    {
        m_hashsForMoney.Clear();
        foreach (HashAndMoney hm in m_validURLsForAddMoney)
        {
            m_hashsForMoney.Add(hm.m_hash, storage.GetInt("hash_" + hm.m_hash, 0) > 0);
        }
        
        m_singleAwards.Clear();
        int notempty_counter = storage.GetInt( "award_single_count", 0 );
        for( int i = 0; i < notempty_counter; ++i ) {
            string request = storage.GetString( "award_single_" + i );
            m_singleAwards.Add( request );
        }
        
        m_awardLikeUsed = storage.GetInt("award_like_used", 0) != 0;
    }
    public void Reset()
    {
    }
    /// <summary>
    /// Writes the single awards with indices in HashSet enumeration order. The order does not
    /// matter because Load puts them back into a set. Stored keys above the new count stay in
    /// storage, but Load reads only up to the count.
    /// </summary>
    public void Save(IStorage storage)
    {
        foreach (KeyValuePair<string, bool> tmp in m_hashsForMoney)
        {
            if (tmp.Value)
            {
                storage.SetInt("hash_" + tmp.Key, 1);
            }
        }
        
        storage.SetInt( "award_single_count", m_singleAwards.Count );
        int iter = 0;
        foreach( string request in m_singleAwards ) {
            storage.SetString( "award_single_" + iter, request );
            iter++;
        }
        
        storage.SetInt( "award_like_used", m_awardLikeUsed ? 1 : 0 );
    }
    #endregion
}
