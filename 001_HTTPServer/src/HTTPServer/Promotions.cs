/*
 * Talks to the promotion server through Unity coroutines: it fetches one award by its request
 * string, fetches the list of active promotions, and creates new awards. Each call builds a
 * Hashtable of fields and packs it into an RSA-signed WWWForm. It then yields until the WWW
 * request finishes, parses the signed answer and reports the outcome through the caller's
 * callback. Awards are created in two server round trips: first a fresh request string is fetched,
 * then the signed award is posted. The award payload is signed either locally with an XML private
 * key or by a remote signing service that takes a password.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using UnityEngine;



namespace HTTPServer
{
    public class Promotions : Utils
    {
        public Promotions()
        { }

        /// <summary>
        /// Because of the Conditional attribute, calls to Log are removed at compile time unless
        /// DEBUG_HTTP_SERVER_PROMOTIONS is defined, and their string arguments are then never
        /// built.
        /// </summary>
        [Conditional("DEBUG_HTTP_SERVER_PROMOTIONS")]
        private static void Log( string msg ) { Utils.Log( "Promotions: " + msg ); }



        //---------------------------------------------------------------------
        public static string GetAdvertisementUrl()
        { return Utils.ServerUrl + "promotion/advertisement.php?"; }

        //---------------------------------------------------------------------
        public static string GetAwardUrl()
        { return Utils.ServerUrl + "promotion/award.php?"; }

        //---------------------------------------------------------------------
        public static string GetRemoteSignUrl()
        { return Utils.LicenseServerUrl + "promotion/remote_sign.php?"; }

        //---------------------------------------------------------------------
        public static string GetPromotionsUrl()
        { return Utils.ServerUrl + "promotion/promotions.php?"; }



        ///////////////////////////////////////////////////////////////////////
        //
        //  GET AWARD SINGLE
        //
        ///////////////////////////////////////////////////////////////////////
        public static void GetAwardSingle( string request, string uid, string advId, string venId,
            Action<bool, AwardSingleParsingItem> callback )
        {
            // Returns at once without waiting; the callback fires later from the coroutine, once
            // the request has completed or failed.
            Utils.StartCoroutine( GetAwardSingleAsync( request, uid, advId, venId, callback ) );
        }

        //---------------------------------------------------------------------
        public static IEnumerator GetAwardSingleAsync( string request, string uid, string advId, string venId,
            Action<bool, AwardSingleParsingItem> callback )
        {
            // Hashtable.Add throws on duplicate keys, but these four keys are fixed and distinct.
            Hashtable data = new Hashtable();
            data.Add( "request", request );
            data.Add( "uid", uid );
            data.Add( "adv_id", advId );
            data.Add( "ven_id", venId );

            WWWForm form = PackDataSignRSA( data, IGCryptoUtils.DataType.ClientToServer );

            string url = GetAwardUrl() + "mode=request";

            WWW www = new WWW( url, form );

            // Yielding a WWW suspends the coroutine until the download finishes. C# forbids yield
            // inside a try block that has a catch, so all parsing is kept in the try below.
            yield return www;

            try
            {
                // Any exception here leads to callback(false, null): a bad transport signature, a
                // server error raised by CheckError, a failed inner signature check or a request
                // mismatch.
                Answer answer = ParseAnswerSignRSA( www );
                answer.CheckError();

                // The payload carries its own signature, checked with the Promotions data type.
                // This is separate from the RSA signature on the whole answer.
                IDictionary htAward = ParseJsonSign( answer.m_data,
                    IGCryptoUtils.DataType.Promotions );

                AwardSingleParsingItem award = new AwardSingleParsingItem( htAward );

                // Rejects an award whose request differs from the string that was sent, so a
                // caller never receives an award for another code.
                if( award.m_request != request )
                    throw new Answer.Exception( Error.WrongAwardRequest,
                        "Wrong award request " + award.m_request + " != " + request );

                callback( true, award );
            }
            catch( Exception ex )
            {
                // The exception is discarded, so the caller only learns that the call failed, not
                // why.
                callback( false, null );
            }
        }


        ///////////////////////////////////////////////////////////////////////
        //
        //  GET PROMOTIONS LIST
        //
        ///////////////////////////////////////////////////////////////////////
        public static void GetPromotions( Action<Error, List<PromotionDesc>> callback )
        {
            Utils.StartCoroutine( GetPromotionsAsync( callback ) );
        }

        //---------------------------------------------------------------------
        public static IEnumerator GetPromotionsAsync( Action<Error,
            List<PromotionDesc>> callback )
        {
            string url = GetPromotionsUrl() + "mode=request";

            // This request is polled every frame through IsDone instead of being yielded directly.
            WWWTimeout www = new WWWTimeout( url, 5 );

            while( !www.IsDone )
                yield return 0;

            Answer answer;

            // Failing to read or verify the answer is reported as ConnectionError, unlike the
            // AnswerError cases below.
            if( !TryParseAnswerSign( www, out answer ) )
            {
                callback( Error.ConnectionError, null );
                yield break;
            }

            // Whatever error the server sent, the caller only sees UnknownError; the specific code
            // is only logged.
            if( answer.m_error != Error.None )
            {
                Log( "Promotions.GetPromotions: error " +
                    answer.m_error );

                callback( Error.UnknownError, null );
                yield break;
            }

            DateTime utcTime;

            // The server's own clock at answer time. Below it turns each promotion's server-side
            // end time into a local one.
            if( !answer.m_data.GetDateTime(
                "utc_time", out utcTime, true ) )
            {
                callback( Error.AnswerError, null );
                yield break;
            }

            IList promotionsList;

            if( !answer.m_data.GetList(
                "promotions", out promotionsList, true ) )
            {
                callback( Error.AnswerError, null );
                yield break;
            }

            List<PromotionDesc> promotions = new List<PromotionDesc>();

            foreach( IDictionary item in promotionsList )
            {
                // A single bad entry ends the whole call with AnswerError; a partial list is never
                // returned.
                if( item == null )
                {
                    callback( Error.AnswerError, null );
                    yield break;
                }

                // verify sign and leave only data to parse
                IDictionary promotion;

                // Each list entry is signed on its own, so every promotion is verified separately
                // before it is parsed.
                if( !TryParseJsonSign( item, out promotion,
                    IGCryptoUtils.DataType.Promotions ) )
                {
                    callback( Error.AnswerError, null );
                    yield break;
                }

                PromotionDesc newPromo = PromotionDesc.CreateFromDictionaryBase( promotion );

                if( newPromo == null )
                {
                    callback( Error.AnswerError, null );
                    yield break;
                }

                // Keeps the remaining duration and not the absolute time, so a skewed client clock
                // does not matter. Example: utc_time 12:00 and end 14:00 leave 2 hours; with a
                // local Now of 09:30 the stored end becomes 11:30.
                newPromo.SetEndTime( DateTime.Now + (newPromo.GetEndTime() - utcTime ) );

                promotions.Add( newPromo );
            }

            // An empty "promotions" array still succeeds, with Error.None and an empty list.
            callback( Error.None, promotions );
        }



        ///////////////////////////////////////////////////////////////////////
        public enum Operation
        {
            LessEqual,
            GreaterEqual,
            Equal
        }



        /// <summary>
        /// Plain holder for three strings, all set by the constructor.
        /// </summary>
        public class TitleDescriptionTexture
        {
            public TitleDescriptionTexture( string title, string desc, string textureLink )
            {
                m_title = title;
                m_description = desc;
                m_textureLink = textureLink;
            }

            public string m_title;
            public string m_description;
            public string m_textureLink;
        }


        ///////////////////////////////////////////////////////////////////////
        //
        //  SEND AWARD SINGLE
        //
        ///////////////////////////////////////////////////////////////////////
        public static IEnumerator SendAwardSingleAsync( AwardSingleParsingItem award,
            string desc, DateTime start, DateTime end, bool tempAward, bool notBind,
            string xmlPrivateKey, Action<bool, string> callback )
        {
            // First round trip: the server issues a new request string, which becomes the
            // identifier of the award being created.
            string url = GetAwardUrl() + "mode=get_new_request";

            WWW www = new WWW( url );

            yield return www;

            string request;

            try
            {
                Answer answer = ParseAnswerSignRSA( www );
                answer.CheckError();

                // Since the catch always ends with yield break, request is definitely assigned
                // after the try.
                request = answer.m_data.GetString( "new_request" );
            }
            catch( Exception ex )
            {
                callback( false, null );
                yield break;
            }

            Hashtable htAward = new Hashtable();
            htAward.Add( "request", request );
            htAward.Add( "gold_count", award.m_goldCount );
            // The dinarius count is sent under the key "silver_count".
            htAward.Add( "silver_count", award.m_dinariusCount );

            Hashtable htShopItems = new Hashtable();

            foreach( AwardSingleParsingItem.ShopItem si in award.m_shopItems )
            {
                // Keyed by ShopItemId, so each id in m_shopItems must be unique; Hashtable.Add
                // throws on a duplicate, and this line is outside any try.
                htShopItems.Add( si.ShopItemId, si.Count );
            }

            htAward.Add( "shop_items", htShopItems );

            // Signs the award fields locally with the given private key. The start, end, not_bind
            // and desc fields added afterwards are outside that signature and are covered only by
            // the RSA form packing.
            Hashtable data = PackJsonSign( htAward,
                IGCryptoUtils.DataType.Promotions, xmlPrivateKey );

            if( tempAward )
            {
                // The "u" format writes the DateTime as "yyyy-MM-dd HH:mm:ssZ" without converting
                // it to UTC first.
                data.Add( "start", start.ToString( "u" ) );
                data.Add( "end", end.ToString( "u" ) );
            }
            else
            {
                // Null start and end mark an award with no time limit.
                data.Add( "start", null );
                data.Add( "end", null );
            }

            data.Add( "not_bind", notBind );
            data.Add( "desc", desc );

            // Packed as EditorToServer, unlike GetAwardSingleAsync, which uses ClientToServer.
            WWWForm form = PackDataSignRSA( data, IGCryptoUtils.DataType.EditorToServer );

            url = GetAwardUrl() + "mode=add";

            www = new WWW( url, form );

            yield return www;

            try
            {
                Answer answer = ParseAnswerSignRSA( www );
                answer.CheckError();

                // The caller gets the request string on success so it can pass the award code on.
                callback( true, request );
            }
            catch( Exception ex )
            {
                // Once a request string has been obtained, it is returned even on failure, so the
                // caller knows which code was involved.
                callback( false, request );
            }
        }


        ///////////////////////////////////////////////////////////////////////
        //
        //  SEND AWARD SINGLE REMOTE
        //
        ///////////////////////////////////////////////////////////////////////
        public static IEnumerator SendAwardSingleRemoteAsync( AwardSingleParsingItem award,
            string desc, DateTime start, DateTime end, bool tempAward, bool notBind,
            string remotePW, Action<bool, string> callback )
        {
            Log( "SendAwardSingleRemoteAsync: start, requesting Award request..." );

            string url = GetAwardUrl() + "mode=get_new_request";

            WWW www = new WWW( url );

            yield return www;

            Log( "SendAwardSingleRemoteAsync: done, parsing Award request..." );

            string request;

            try
            {
                Answer answer = ParseAnswerSignRSA( www );
                answer.CheckError();

                request = answer.m_data.GetString( "new_request" );

                Log( "SendAwardSingleRemoteAsync: success, requestAward = " + request );
            }
            catch( Exception ex )
            {
                Log( "SendAwardSingleRemoteAsync: " + ex );

                callback( false, null );
                yield break;
            }

            Hashtable htAward = new Hashtable();
            htAward.Add( "request", request );
            htAward.Add( "gold_count", award.m_goldCount );
            htAward.Add( "silver_count", award.m_dinariusCount );

            Hashtable htShopItems = new Hashtable();

            foreach( AwardSingleParsingItem.ShopItem si in award.m_shopItems )
            {
                htShopItems.Add( si.ShopItemId, si.Count );
            }

            htAward.Add( "shop_items", htShopItems );

            Hashtable data = new Hashtable();
            // Instead of signing locally, the award is sent as JSON together with the password to
            // the license server, which signs it.
            data.Add( "data_to_sign", JsonFxExtensions.ToJson( htAward ) );
            data.Add( "password", remotePW );

            WWWForm form = PackDataSignRSA( data, IGCryptoUtils.DataType.EditorToServer );

            // Uses the license server base URL, not the promotion server used by the other calls.
            url = GetRemoteSignUrl() + "mode=sign_award";

            www = new WWW( url, form );

            yield return www;

            Hashtable signedData = new Hashtable();

            Log( "SendAwardSingleRemoteAsync: done, parsing RemoteAdv answer..." );

            try
            {
                Answer answer = ParseAnswerSignRSA( www );
                answer.CheckError();

                // The returned data_json and data_sign take the place of what PackJsonSign
                // produces in the local-key variant.
                signedData.Add( "data_json", answer.m_data.GetString( "data_json" ) );
                signedData.Add( "data_sign", answer.m_data.GetString( "data_sign" ) );

                Log( "SendAwardSingleRemoteAsync: success" );
            }
            catch( Exception ex )
            {
                Log( "SendAwardSingleRemoteAsync: exception " + ex );

                // A signing failure still passes the already obtained request string back to the
                // caller.
                callback( false, request );
                yield break;
            }

            if( tempAward )
            {
                signedData.Add( "start", start.ToString( "u" ) );
                signedData.Add( "end", end.ToString( "u" ) );
            }
            else
            {
                signedData.Add( "start", null );
                signedData.Add( "end", null );
            }

            signedData.Add( "not_bind", notBind );
            signedData.Add( "desc", desc );

            // From here the flow matches SendAwardSingleAsync: the signed award, plus the unsigned
            // time window, not_bind and desc fields, is posted in mode=add.
            form = PackDataSignRSA( signedData, IGCryptoUtils.DataType.EditorToServer );

            Log( "SendAwardSingleRemoteAsync: sending signedAward..." );

            url = GetAwardUrl() + "mode=add";

            www = new WWW( url, form );

            yield return www;

            Log( "SendAwardSingleRemoteAsync: done, parsing AddAward answer..." );

            try
            {
                Answer answer = ParseAnswerSignRSA( www );
                answer.CheckError();

                Log( "SendAwardSingleRemoteAsync: success, request = " + request );

                callback( true, request );
            }
            catch( Exception ex )
            {
                Log( "SendAwardSingleRemoteAsync: exception: " + ex );

                // A failure on the final add also returns the request, since the code was issued
                // even though the award may not have been stored.
                callback( false, request );
            }
        }
    }
}
