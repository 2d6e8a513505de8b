/*
 * Builds request URLs for the server's misc/ scripts and runs the coroutines that talk to them:
 * connectivity checks, server-URL lookup and change, debug-device registration, OBB and updater
 * metadata, purchase checks for several stores, cloud save download, logs, ads and Steam
 * transactions. Most public void methods only hand the matching ...Async iterator to
 * Utils.StartCoroutine and return at once. Each iterator fills a Hashtable, packs it into a
 * WWWForm with PackData or PackDataSign, and polls a UnityEngine.WWW or WWWTimeout until it is
 * done. It then parses the Answer and reports through a callback. Every URL getter except the
 * server-URL one reads the shared ServerUrl when called, so a new ServerUrl affects all later
 * requests. Network waits sit before the try blocks because C# forbids yield return inside a try
 * that has a catch.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;

namespace HTTPServer
{
    /// <summary>
    /// Static-only helper; ServerUrl, StableServerUrl, PackData, PackDataSign, ParseAnswer,
    /// ParseAnswerSign and the other unqualified helpers used below resolve through the Utils base.
    /// </summary>
    public class Misc : Utils
    {
        //--------------------------------------------------------------------------

        [Conditional("DEBUG_HTTP_SERVER_MISC")]
        static void Log(string msg)
        {
        }

        //--------------------------------------------------------------------------

        public static string GetDebugMenuUrl()
        {
            // Endpoints ending in '?' expect the caller to append query arguments such as
            // 'mode=get_sign' directly after them.
            return ServerUrl + "misc/debug_menu.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetOfferUrl()
        {
            // No trailing '?': GetOfferAsync requests this URL as it is, with a plain GET and no
            // form.
            return ServerUrl + "misc/offer.php";
        }

        //--------------------------------------------------------------------------

        public static string GetServerUrlUrl()
        {
            // The only getter built from StableServerUrl instead of ServerUrl, so requests for a
            // new server URL, and changes to it, go to a fixed host whatever ServerUrl currently
            // holds.
            return StableServerUrl + "misc/server_url.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetCheckStoreKitUrl()
        {
            // Shared by CheckStoreKitAsync with mode=check and SendStoreKitAsync with mode=add.
            return ServerUrl + "misc/storekit_checker.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetCheckSamsungAppsUrl()
        {
            // Used with mode=check by CheckSamsungIdsAsync.
            return ServerUrl + "misc/samsungapps_checker.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetCheckGoogleUrl()
        {
            // Used with mode=check by CheckGoogleIdsAsync.
            return ServerUrl + "misc/google_checker.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetCheckAmazonUrl()
        {
            // Used with mode=check by CheckAmazonIdsAsync.
            return ServerUrl + "misc/amazon_checker.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetCheckServerUrl()
        {
            // Queried by CheckServerConnectionAsync, which counts only the exact quoted body "ok"
            // as success.
            return ServerUrl + "misc/status.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetGetOBBInfo()
        {
            // Posted to without any query string by GetOBBInfoAsync.
            return ServerUrl + "misc/get_obb_info.php";
        }

        //--------------------------------------------------------------------------

        public static string GetUpdaterLoaderUrl()
        {
            // Posted to without any query string by GetUpdaterLoaderAsync.
            return ServerUrl + "misc/updater_loader.php";
        }

        //--------------------------------------------------------------------------

        public static string GetSaveFileOnServerURL()
        {
            // No trailing '?', so LoadProfileSaveFromServerAsync and SendEndSaveFileAsync add
            // '?mode=...' themselves.
            return ServerUrl + "misc/save_file_loader.php";
        }

        //--------------------------------------------------------------------------

        public static string GetStorageLogUrl()
        {
            // Target of SendStorageLogAsync, which posts to it without a mode argument.
            return ServerUrl + "misc/save_file_log.php";
        }

        //--------------------------------------------------------------------------

        public static string GetChinaTelecomUrl()
        {
            // Used with mode=check by CheckChinaTelecomIdsAsync.
            return ServerUrl + "misc/chinatelecom_checker.php?";
        }
        /// <summary>
        /// Used with mode=check by CheckTStoreIdsAsync.
        /// </summary>
        public static string GetTStoreUrl()
        {
            return ServerUrl + "misc/tstore_checker.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetWP8StoreUrl()
        {
            // Used with mode=check by CheckWP8StoreIdsAsync.
            return ServerUrl + "misc/wp8_checker.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetWinMetroStoreUrl()
        {
            // Used with mode=check by CheckWinMetroStoreIdsAsync.
            return ServerUrl + "misc/win_metro_checker.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetChinaTelecomRealUrl()
        {
            // Serves three modes: check for CheckCTRealStoreIdsAsync, and start_transaction and
            // get_transaction for the CTCreateTransaction and CTGetTransaction pair.
            return ServerUrl + "misc/chinatelecom_real_checker.php?";
        }
        //--------------------------------------------------------------------------
        public static string GetAdvirtesmentBunnerUrl()
        {
            // Serves two modes: get_bunner for LoadAdvirtesmentBunnerAsync and get_server_ads for
            // LoadServerAdvertisementAsync.
            return ServerUrl + "misc/advirtesment_bunner.php?";
        }
        //--------------------------------------------------------------------------
        public static string GetThumzapPurchaseRequestedUrl()
        {
            // Called with mode=log by LogThumzapPurchaseRequestedAsync.
            return ServerUrl + "misc/thumzap_purchase_request_sent.php?";
        }



        //--------------------------------------------------------------------------

        public static string GetSendCrashLogUrl()
        {
            // Posted to by SendCrashLogAsync without a mode argument.
            return ServerUrl + "misc/save_crash_log.php";
        }

        //--------------------------------------------------------------------------

        public static string GetSteamTransactionUrl()
        {
            // Serves mode=new_transaction and mode=finish_transaction for the two Steam
            // transaction coroutines.
            return ServerUrl + "misc/steam_transaction.php?";
        }

        //--------------------------------------------------------------------------

        public static string GetLoggerLogUrl()
        {
            // LogEventAsync appends 'mode=' plus whatever event name its caller passes.
            return ServerUrl + "misc/logger_log.php?";
        }

        /// <summary>
        /// Queried with mode=check by CheckAdvertisementUsageAsync.
        /// </summary>
        public static string GetAdvertisementUsageUrl()
        {
            return ServerUrl + "misc/advertisement_usage.php?";
        }
        

        public static void PingServer(int timeout, Action<bool> callbackPingingEnd)
        {
            // Hands PingServerAsync to Utils.StartCoroutine and returns immediately; the result
            // arrives only through callbackPingingEnd.
            Utils.StartCoroutine(PingServerAsync(timeout: timeout, 
                                                 callbackPingingEnd: callbackPingingEnd));
        }
        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator PingServerAsync(int timeout, Action<bool> callbackPingingEnd)
        {
            // The start time is wall-clock DateTime.Now, so the timeout (whole seconds) is
            // measured in real time and does not depend on frame rate or Time.timeScale.
            DateTime startPimgTime = DateTime.Now;

            string serverIP = ServerUrl.Split('/')[2];
            UnityEngine.Ping ping = new UnityEngine.Ping(serverIP);

            // Polls once per frame; with timeout 3 the callback receives false on the first frame
            // where more than 3 seconds have passed, and the iterator ends without reading the
            // ping again.
            while (!ping.isDone)
            {
                if (timeout < (DateTime.Now - startPimgTime).TotalSeconds)
                {
                    callbackPingingEnd(false);
                    yield break;
                }

                yield return 0;
            }

            // Ping.time stays -1 when no reply came back, which is reported as failure in the same
            // way as the timeout.
            if (ping.time == -1)
            {
                callbackPingingEnd(false);
                yield break;
            }

            // Reached only when a reply time was recorded; callbackPingingEnd is invoked exactly
            // once on each of the three exits.
            callbackPingingEnd(true);
        }

        //--------------------------------------------------------------------------

        public static void GetDebugSign(string uid, Action<bool, string> callback)
        {
            // Starts GetDebugSignAsync and returns; callback later receives (true, sign) or
            // (false, null).
            Utils.StartCoroutine(GetDebugSignAsync(uid, callback));
        }

        //--------------------------------------------------------------------------
        public static System.Collections.IEnumerator GetDebugSignAsync(string uid, Action<bool, string> callback)
        {
            // Only the uid is sent, through the unsigned PackData and ParseAnswer pair rather than
            // the signed variants used by most requests here.
            Hashtable data = new Hashtable();
            data.Add("uid", uid);

            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer);
            // The mode travels in the query string while the packed uid goes in the POST body.
            UnityEngine.WWW www = new UnityEngine.WWW(GetDebugMenuUrl() + "mode=get_sign", form);
            // The wait loop sits before the try because yield return is not allowed inside a try
            // that has a catch.
            while (!www.isDone)
                yield return 0;
            try
            {
                // An exception from parsing, CheckError or the 'sign' lookup lands in the catch,
                // which drops the exception detail and reports (false, null).
                Answer answer = ParseAnswer(www);
                answer.CheckError();

                string sign = answer.m_data.GetString("sign");
                callback(true, sign);
            } catch (System.Exception ex)
            {
                callback(false, null);
            }
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator AddDebugDevice(string uid,
                                                                    string xmlPrivateKey)
        {
            // Unlike the store checks, this coroutine has no callback and no starter wrapper here:
            // the caller must run the returned iterator, and the outcome only reaches the Unity
            // console.
            Hashtable data = new Hashtable();
            data.Add("uid", uid);

            // The signature covers the UTF-8 bytes of uid alone, under the ServerConfig data type,
            // made with the caller's XML private key; it is sent base64-encoded next to the uid.
            byte[] signature = IGCryptoUtils.SignData(data: uid.ToBytesFromUTF8(), 
                                                      dataType: IGCryptoUtils.DataType.ServerConfig, 
                                                      xmlPrivateKey: xmlPrivateKey);
            data.Add("sign", signature.ToBase64String());

            // The form is packed with the signed variant as EditorToServer, while the reply is
            // read with the unsigned TryParseAnswer.
            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.EditorToServer);
			string url = GetDebugMenuUrl() + "mode=add_device";
			UnityEngine.WWW www = new UnityEngine.WWW(url, form);
            while (!www.isDone)
                yield return 0;

            Answer ans;
            // TryParseAnswer reports failure by its return value instead of throwing, so no
            // try/catch is needed and the iterator just stops after a warning.
            if (!TryParseAnswer(www, out ans))
            {
                UnityEngine.Debug.LogWarning("!TryParseAnswer");
                yield break;
            }

            // A successful add produces no output; only a rejection is logged, with the server's
            // error text.
            if (ans.m_error == Error.None)
            {
            }
            else
            {
                UnityEngine.Debug.LogWarning("Device '" + uid + "' not added! Error is '" + ans.m_errorText + "'");
            }
        }

        //--------------------------------------------------------------------------
        public static System.Collections.IEnumerator DeleteDebugDevice(string uid,
                                                                    string xmlPrivateKey)
        {
            // Same steps as AddDebugDevice, with mode=delete_device: the uid is signed under
            // ServerConfig, and the outcome is only logged.
            Hashtable data = new Hashtable();
            data.Add("uid", uid);

            byte[] signature = IGCryptoUtils.SignData(uid.ToBytesFromUTF8(), IGCryptoUtils.DataType.ServerConfig, xmlPrivateKey);
            data.Add("sign", signature.ToBase64String());

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.EditorToServer);
	        string url = GetDebugMenuUrl() + "mode=delete_device";
	        UnityEngine.WWW www = new UnityEngine.WWW(url, form);
            while (!www.isDone)
                yield return 0;

            Answer ans;
            if (!TryParseAnswer(www, out ans))
            {
                UnityEngine.Debug.LogWarning("!TryParseAnswer");
                yield break;
            }

            if (ans.m_error == Error.None)
            {
            }
            else
            {
                // Only a rejection is logged; success is silent.
                UnityEngine.Debug.LogWarning("Device '" + uid + "' not deleted! Error is '" + ans.m_errorText + "'");
            }
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator GetOBBInfoAsync(StoreManager.StoreType storeType,
                                                                    string uid,
                                                                    int bundleVersionCode,
                                                                    string bundleVersion,
                                                                    string bundleIdentifier,
                                                                    string androidId,
                                                                    string imei,
                                                                    string serialNumber,
                                                                    Action<Error, string, int> callback)
        {
            // The store enum is sent by name through ToString; bundleVersionCode goes in as an int
            // and the other values as strings.
            Hashtable data = new Hashtable();
            data.Add("store_type", storeType.ToString());
            data.Add("uid", uid);
            data.Add("bundle_version_code", bundleVersionCode);
            data.Add("bundle_version", bundleVersion);
            data.Add("bundle_identifier", bundleIdentifier);
            data.Add("android_id", androidId);
            data.Add("imei", imei);
            data.Add("serial_number", serialNumber);

            // Signed packing is paired here with ParseAnswerSign on the reply.
            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            UnityEngine.WWW www = new UnityEngine.WWW(GetGetOBBInfo(), form);
            // Waiting happens before the try, since yield return cannot sit inside a try with a
            // catch.
            while (!www.isDone)
                yield return 0;

            try
            {
                // On success the callback gets the OBB URL and its size as an int; any exception
                // is mapped through GetErrorType and reported as (error, null, 0).
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                string url = answer.m_data.GetString("obb_url");
                int size = answer.m_data.GetInt("obb_size");
                
                callback(Error.None, url, size);
            } catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), null, 0);
            }
        }
        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator GetOfferAsync(Action<bool, bool> callback)
        {
            // Plain GET with no form and no Answer parsing: the raw response body is read
            // directly.
            UnityEngine.WWW www = new UnityEngine.WWW(GetOfferUrl());
            while (!www.isDone)
                yield return 0;

            // A transport failure reports (false, false), so the second argument only means
            // something when the first is true.
            if (www.error != null)
            {
                callback(false, false);
                yield break;
            }

            // Only the exact body '0' counts as a free game; '1', an empty body or any other text
            // gives false.
            bool isFreeGame = www.text == "0";

            callback(arg1: true, arg2: isFreeGame);
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator GetServerUrlAsync(string uid,
                                                                        string advId,
                                                                        string venId,
                                                                        string platform,
                                                                        string version,
                                                                        Action<Error, string> callback)
        {
            // The fields go out through unsigned PackData with both flags false, but the reply is
            // read with ParseAnswerSign and its payload checked again by ParseJsonSign.
            Hashtable data = new Hashtable();
            data.Add("uid", uid);
            data.Add("adv_id", advId);
            data.Add("ven_id", venId);
            data.Add("platform", platform);
            data.Add("version", version);

            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, false, false);
            string requestUrl = GetServerUrlUrl() + "mode=request";
            // Fixed 5 second limit; whatever state the request ends in is handed straight to
            // ParseAnswerSign inside the try.
            WWWTimeout www = new WWWTimeout(requestUrl, form, timeout: 5.0f);
            while (!www.IsDone)
                yield return 0;

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                // The answer data is read as signed JSON under the ServerConfig data type, the
                // same type SendServerUrlAsync uses when it signs url_json.
                IDictionary urlHt = ParseJsonSign(answer.m_data, IGCryptoUtils.DataType.ServerConfig);
                string newUrl = urlHt.GetString("url");

                // The new URL is only passed to the callback; this method does not assign
                // ServerUrl itself.
                callback(Error.None, newUrl);
            } catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), null);
            }
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator GetUpdaterLoaderAsync(float timeout,
                                                                            int fileShopVersion,
                                                                            int formatFileShopVersion,
                                                                            int moneyBalanceVersion,
                                                                            int expirienceBalanceVersion,
                                                                            int TSOfflineDBVersion, 
                                                                            int clientMpuId,
                                                                            string clientLang,
                                                                            string clientStoreType,
                                                                            string clientBuildVersion,
                                                                            Action<Error, UpdaterLoaderParsingItem> callback,
                                                                            Action<float> progress)
        {
            // Each parameter maps to one key, so the key names here, including their spelling,
            // define what the updater script receives.
            Hashtable data = new Hashtable();
            data.Add("format_file_shop_version", formatFileShopVersion);
            data.Add("file_shop_version", fileShopVersion);
            data.Add("money_balance_version", moneyBalanceVersion);
            data.Add("expirience_balance_version", expirienceBalanceVersion);
            data.Add("mpu_id", clientMpuId);
            data.Add("client_lang", clientLang);
            data.Add("client_store_type", clientStoreType);
            data.Add("client_build_version", clientBuildVersion);
            data.Add("ts_offline_db_version", TSOfflineDBVersion);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            // Unlike the fixed 5 or 10 second limits elsewhere, the timeout for this request comes
            // from the caller.
            WWWTimeout www = new WWWTimeout(GetUpdaterLoaderUrl(), form, timeout);
            while (!www.IsDone)
            {
                progress(www.WWW.progress);
                yield return 0;
            }

            Answer answer;
            // Error mapping: a reply that cannot be parsed gives ConnectionError, any server-side
            // error gives UnknownError whatever its kind, and a payload that CreateFromDictionary
            // turns into null gives AnswerError.
            if (!TryParseAnswerSign(www, out answer))
            {
                callback(Error.ConnectionError, null);
                yield break;
            }

            if (answer.m_error != Error.None)
            {
                callback(Error.UnknownError, null);
                yield break;
            }
                
            UpdaterLoaderParsingItem res = UpdaterLoaderParsingItem.CreateFromDictionary(answer.m_data);
            if (res == null)
            {
                callback(Error.AnswerError, null);
                yield break;
            }

            // Optional second download: the image is fetched only when the item carries an
            // advertisement with a non-empty texture link, and a failure there fails the whole
            // call with ConnectionError even though the main data parsed.
            if (res.m_advertisement != null && res.m_advertisement.LinkToTexture != null && res.m_advertisement.LinkToTexture.Length > 0)
            {
                UnityEngine.WWW www2 = new UnityEngine.WWW(res.m_advertisement.LinkToTexture);
                while (!www2.isDone)
                    yield return 0;
                if (www2.error != null)
                {
                    callback(Error.ConnectionError, null);
                    yield break;
                }
                // The downloaded texture is stored on the item before the item reaches the
                // callback.
                res.m_advertisement.AdvertisementTexture = www2.texture;
            }

            // One last progress report from the main request, made after the optional image
            // download has finished.
            progress(www.WWW.progress);

            callback(Error.None, res);

        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator SendServerUrlAsync(string newUrl,
                                                                        string xmlPrivateKey)
        {
            // The URL is wrapped in a one-key JSON object and serialized once; that same string is
            // both sent as url_json and signed, so the signed bytes are exactly the text sent.
            Hashtable data = new Hashtable();

            Hashtable urlData = new Hashtable();
            urlData.Add("url", newUrl);
            string dataJson = urlData.ToJson();
            data.Add("url_json", dataJson);

            byte[] signature = IGCryptoUtils.SignData(data: dataJson.ToBytesFromUTF8(), 
                                                      dataType: IGCryptoUtils.DataType.ServerConfig,
                                                      xmlPrivateKey: xmlPrivateKey);
            // JSON and signature travel as separate fields; the outer form is then packed as
            // EditorToServer.
            data.Add("url_signature", signature.ToBase64String());

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.EditorToServer);
            // Same stable endpoint as GetServerUrlAsync, with mode=change_url.
            string url = GetServerUrlUrl() + "mode=change_url";
            UnityEngine.WWW www = new UnityEngine.WWW(url, form);

            while (!www.isDone)
                yield return 0;

            Answer answerBalanceExp;
            // The result is only logged: a parse failure stops with a warning, a rejection logs
            // the URL and the server's error text, and success is silent.
            if (!TryParseAnswerSign(www, out answerBalanceExp))
            {
                UnityEngine.Debug.LogWarning("!TryParseAnswerSign");
                yield break;
            }

            if (answerBalanceExp.m_error == Error.None)
            {
            }
            else
            {
                UnityEngine.Debug.LogWarning("Request '" + url + "' rejected! Error is '" + answerBalanceExp.m_errorText + "'");
            }
        }

        //--------------------------------------------------------------------------

        public static void CheckSamsungIds(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Starts the coroutine and returns; the outcome and the same info object come back
            // through callback.
            Utils.StartCoroutine(CheckSamsungIdsAsync(callback, info));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator CheckSamsungIdsAsync(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // The same keys as PackTransactionInfoData except that android_id is not sent.
            Hashtable data = new Hashtable();
            data.Add("product_id", info.m_productId);
            data.Add("transaction_id", info.m_transactionId);
            data.Add("mpu_id", info.m_mpuId);
            data.Add("uid", info.m_uid);
            data.Add("adv_id", info.m_advId);
            data.Add("ven_id", info.m_venId);
            data.Add("receipt_json", info.m_receiptJson);
            data.Add("transaction_receipt_json", info.m_transactionReceipt);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            UnityEngine.WWW www = new UnityEngine.WWW(GetCheckSamsungAppsUrl() + "mode=check", form);
            // Yielding the WWW itself makes the Unity coroutine resume once the request has
            // completed, with the same effect as polling isDone each frame.
            yield return www;

            try
            {
                // The signed reply must echo the transaction id that was sent; a mismatch is
                // thrown as UnknownError so that it takes the same catch path as the other
                // failures.
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                string transactionId = answer.m_data.GetString("transaction_id");
                if (transactionId != info.m_transactionId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong transactionId " + transactionId + " != " + info.m_transactionId);
                }

                // info is returned on success and on failure alike, so the caller can match the
                // result to the purchase it started.
                callback(Error.None, info);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), info);
            }
        }

        //--------------------------------------------------------------------------

        public static void CheckGoogleIds(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Starts CheckGoogleIdsAsync and returns; results come back only through callback.
            Utils.StartCoroutine(CheckGoogleIdsAsync(callback, info));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator CheckGoogleIdsAsync(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Exactly the key set that PackTransactionInfoData builds, written out inline.
            Hashtable data = new Hashtable();
            data.Add("product_id", info.m_productId);
            data.Add("transaction_id", info.m_transactionId);
            data.Add("mpu_id", info.m_mpuId);
            data.Add("uid", info.m_uid);
            data.Add("adv_id", info.m_advId);
            data.Add("ven_id", info.m_venId);
            data.Add("receipt_json", info.m_receiptJson);
            data.Add("transaction_receipt_json", info.m_transactionReceipt);
            data.Add("android_id", info.m_androidId);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            UnityEngine.WWW www = new UnityEngine.WWW(GetCheckGoogleUrl() + "mode=check", form);
            yield return www;

            try
            {
                // Same check as the Samsung request: the reply must echo transaction_id or the
                // call fails with UnknownError.
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                string transactionId = answer.m_data.GetString("transaction_id");
                if (transactionId != info.m_transactionId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong transactionId " + transactionId + " != " + info.m_transactionId);
                }

                callback(Error.None, info);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), info);
            }
        }

        //--------------------------------------------------------------------------

        public static void CheckAmazonIds(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Starts CheckAmazonIdsAsync and returns; results come back only through callback.
            Utils.StartCoroutine(CheckAmazonIdsAsync(callback, info));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator CheckAmazonIdsAsync(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // The same values as PackTransactionInfoData, but the receipt goes under
            // 'transaction_receipt' instead of 'transaction_receipt_json'.
            Hashtable data = new Hashtable();
            data.Add("product_id", info.m_productId);
            data.Add("transaction_id", info.m_transactionId);
            data.Add("receipt_json", info.m_receiptJson);
            data.Add("transaction_receipt", info.m_transactionReceipt);
            data.Add("mpu_id", info.m_mpuId);
            data.Add("uid", info.m_uid);
            data.Add("adv_id", info.m_advId);
            data.Add("ven_id", info.m_venId);
            data.Add("android_id", info.m_androidId);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            UnityEngine.WWW www = new UnityEngine.WWW(GetCheckAmazonUrl() + "mode=check", form);
            yield return www;

            try
            {
                // As with the other receipt checks, the echoed transaction_id must equal the one
                // sent.
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                string transactionId = answer.m_data.GetString("transaction_id");
                if (transactionId != info.m_transactionId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong transactionId " + transactionId + " != " + info.m_transactionId);
                }

                callback(Error.None, info);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), info);
            }
        }

        //--------------------------------------------------------------------------

        public static void CheckStoreKitIds(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Starts CheckStoreKitAsync and returns; results come back only through callback.
            Utils.StartCoroutine(CheckStoreKitAsync(callback, info));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator CheckStoreKitAsync(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Compared with PackTransactionInfoData this adds item_id and leaves out android_id.
            Hashtable data = new Hashtable();
            data.Add("product_id", info.m_productId);
            data.Add("item_id", info.m_itemId);
            data.Add("transaction_id", info.m_transactionId);
            data.Add("mpu_id", info.m_mpuId);
            data.Add("uid", info.m_uid);
            data.Add("adv_id", info.m_advId);
            data.Add("ven_id", info.m_venId);
            data.Add("receipt_json", info.m_receiptJson);
            data.Add("transaction_receipt_json", info.m_transactionReceipt);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            UnityEngine.WWW www = new UnityEngine.WWW(GetCheckStoreKitUrl() + "mode=check", form);
            yield return www;

            try
            {
                // The transaction_id echo decides success, as in the Samsung, Google and Amazon
                // checks.
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                string transactionId = answer.m_data.GetString("transaction_id");
                if (transactionId != info.m_transactionId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong transactionId " + transactionId + " != " + info.m_transactionId);
                }

                callback(Error.None, info);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), info);
            }
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator SendStoreKitAsync(string itemId,
                                                                        string productId,
                                                                        string xmlPrivateKey)
        {
            // Registers an item_id and product_id pairing with mode=add; the pair is serialized
            // once, and that exact string is both sent as ids_json and signed under ServerConfig
            // with the caller's private key.
            Hashtable data = new Hashtable();

            Hashtable idPack = new Hashtable();
            idPack.Add("item_id", itemId);
            idPack.Add("product_id", productId);
            string idsJson = idPack.ToJson();

            data.Add("ids_json", idsJson);

            byte[] signature = IGCryptoUtils.SignData(data: idsJson.ToBytesFromUTF8(), 
                                                      dataType: IGCryptoUtils.DataType.ServerConfig,
                                                      xmlPrivateKey: xmlPrivateKey);
            data.Add("signature", signature.ToBase64String());

            // The form is packed as EditorToServer, like the other requests here that carry a
            // private-key signature.
            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.EditorToServer);
            string url = GetCheckStoreKitUrl() + "mode=add";
            UnityEngine.WWW www = new UnityEngine.WWW(url, form);

            while (!www.isDone)
                yield return 0;

            Answer answer;
            // The outcome is only logged; this rejection message prints the Error value rather
            // than m_errorText.
            if (!TryParseAnswerSign(www, out answer))
            {
                UnityEngine.Debug.LogWarning("!TryParseAnswerSign  mode=add");
                yield break;
            }

            if (answer.m_error == Error.None)
            {
            }
            else
            {
                UnityEngine.Debug.LogWarning("Request '" + url + "' rejected! Error is '" + answer.m_error + "'");
            }
        }

        //--------------------------------------------------------------------------

        public static void CheckChinaTelecomIds(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Starts CheckChinaTelecomIdsAsync and returns; callback gets the error and the same
            // info.
            Utils.StartCoroutine(CheckChinaTelecomIdsAsync(callback, info));
        }
        public static void CheckTStoreIds(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Starts CheckTStoreIdsAsync and returns; callback gets the error and the same info.
            Utils.StartCoroutine(CheckTStoreIdsAsync(callback, info));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator CheckChinaTelecomIdsAsync(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Uses the shared PackTransactionInfoData key set, and the reply must echo product_id
            // rather than transaction_id.
            Hashtable data = PackTransactionInfoData(info);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            UnityEngine.WWW www = new UnityEngine.WWW(GetChinaTelecomUrl() + "mode=check", form);
            yield return www;

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                string productId = answer.m_data.GetString("product_id");
                // For example, sending product 'a' and getting back 'b' raises UnknownError with
                // the message 'Wrong m_productId b != a'.
                if (productId != info.m_productId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong m_productId " + productId + " != " + info.m_productId);
                }

                callback(Error.None, info);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), info);
            }
        }

        //--------------------------------------------------------------------------

        public static void CheckWP8StoreIds(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            Utils.StartCoroutine(CheckWP8StoreIdsAsync(callback, info));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator CheckWP8StoreIdsAsync(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Same steps as CheckChinaTelecomIdsAsync; only the endpoint differs.
            Hashtable data = PackTransactionInfoData(info);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            UnityEngine.WWW www = new UnityEngine.WWW(GetWP8StoreUrl() + "mode=check", form);
            yield return www;

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                string productId = answer.m_data.GetString("product_id");
                if (productId != info.m_productId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong m_productId " + productId + " != " + info.m_productId);
                }

                callback(Error.None, info);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), info);
            }
        }

        //--------------------------------------------------------------------------

        public static void CheckWinMetroStoreIds(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            Utils.StartCoroutine(CheckWinMetroStoreIdsAsync(callback, info));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator CheckWinMetroStoreIdsAsync(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Same steps as CheckChinaTelecomIdsAsync; only the endpoint differs.
            Hashtable data = PackTransactionInfoData(info);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            UnityEngine.WWW www = new UnityEngine.WWW(GetWinMetroStoreUrl() + "mode=check", form);
            yield return www;

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                string productId = answer.m_data.GetString("product_id");
                if (productId != info.m_productId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong m_productId " + productId + " != " + info.m_productId);
                }

                callback(Error.None, info);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), info);
            }
        }

        //--------------------------------------------------------------------------
        public static System.Collections.IEnumerator CheckTStoreIdsAsync(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Same steps as CheckChinaTelecomIdsAsync; only the endpoint differs.
            Hashtable data = PackTransactionInfoData(info);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            UnityEngine.WWW www = new UnityEngine.WWW(GetTStoreUrl() + "mode=check", form);
            yield return www;

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                string productId = answer.m_data.GetString("product_id");
                if (productId != info.m_productId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong m_productId " + productId + " != " + info.m_productId);
                }

                callback(Error.None, info);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), info);
            }
        }

        //--------------------------------------------------------------------------

        //-----------------------------------------------------------
        public static void CheckCTRealStoreIds(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Starts CheckCTRealStoreIdsAsync and returns; callback gets the error and the same
            // info.
            Utils.StartCoroutine(CheckCTRealStoreIdsAsync(callback, info));
        }

        //-----------------------------------------------------------
        public static System.Collections.IEnumerator CheckCTRealStoreIdsAsync(Action<Error, StoreManager.TransactionInfo> callback, StoreManager.TransactionInfo info)
        {
            // Same product_id echo check as the other PackTransactionInfoData requests, on the
            // endpoint shared with the CT transaction calls.
            Hashtable data = PackTransactionInfoData(info);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
            UnityEngine.WWW www = new UnityEngine.WWW(GetChinaTelecomRealUrl() + "mode=check", form);
            yield return www;

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                string productId = answer.m_data.GetString("product_id");
                if (productId != info.m_productId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong m_productId " + productId + " != " + info.m_productId);
                }

                callback(Error.None, info);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), info);
            }
        }

        //--------------------------------------------------------------------------
        public static void CheckServerConnection(Action<Error, string> callback, string param1)
        {
            // param1 is not sent anywhere; it is only handed back to the callback.
            Utils.StartCoroutine(CheckServerConnectionAsync(callback, param1));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator CheckServerConnectionAsync(Action<Error, string> callback, string param1)
        {
			// Uses the WWWTimeout constructor without a form, with a fixed 5 second limit.
			string requestUrl = GetCheckServerUrl()+"mode=check";
            WWWTimeout www = new WWWTimeout(requestUrl, 5.0f);
            while (!www.IsDone)
                yield return 0;

            // Checks run in order: timeout first (reported with null instead of param1), then
            // transport error, then body content; each path calls callback once and stops.
            if (www.IsTimeoutEnd)
            {
                callback(Error.ConnectionError, null);
                yield break;
            }

            if (www.WWW.error != null)
            {
                callback(Error.ConnectionError, param1);
                yield break;
            }

            // The body must be exactly the quoted JSON string "ok"; an unquoted ok or trailing
            // whitespace gives UnknownError.
            if (www.WWW.text != "\"ok\"")
            {
                callback(Error.UnknownError, param1);
                yield break;
            }

            callback(Error.None, param1);
        }

        //--------------------------------------------------------------------------

        // ------------------------------------------------------------------
        // --------------Save on server section------------------
        // ------------------------------------------------------------------
        public static void LoadSaveFromServer(Action<Error, byte[], DateTime, string> callback, string request, string advId, string venId, string uid, string facebookId, int mpuId)
        {
            // Starts LoadProfileSaveFromServerAsync; callback gets the error, the decrypted bytes,
            // the save time and the request token.
            Utils.StartCoroutine(LoadProfileSaveFromServerAsync(callback, request, advId, venId, uid, facebookId, mpuId));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator LoadProfileSaveFromServerAsync(Action<Error, byte[], DateTime, string> callback, string request, string advId, string venId, string uid, string facebookId, int mpuId)

        {
            // The request token and identity values are sent so the reply can be checked against
            // each of them below.
            Hashtable data = new Hashtable();
            data.Add("adv_id", advId);
            data.Add("ven_id", venId);
            data.Add("request", request);
            data.Add("uid", uid);
            data.Add("facebook_id", facebookId);
            data.Add("mpu_id", mpuId);

            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
			
            // GetSaveFileOnServerURL has no trailing '?', which is why '?mode=request' is appended
            // here.
            UnityEngine.WWW www = new UnityEngine.WWW(GetSaveFileOnServerURL()+"?mode=request", form);
            while (!www.isDone)
                yield return 0;

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                // The raw save bytes are read first, but they are only decrypted and returned once
                // all four echo checks pass.
                byte[] saveData = answer.m_data.GetBytes("bin_save");

                string answerRequest = answer.m_data.GetString("request");

                // Four echo checks run in order: request, uid, facebook_id, mpu_id. For example,
                // sending mpuId 7 and receiving 8 throws UnknownRequest with 'Wrong answerMpuId 8
                // != 7'.
                if (request != answerRequest)
                {
                    throw new Answer.Exception(Error.UnknownRequest, "Wrong answerRequest " + answerRequest + " != " + request);
                }
                string answerUid = answer.m_data.GetString("uid");
                if (uid != answerUid)
                {
                    throw new Answer.Exception(Error.UnknownRequest, "Wrong answerUid " + answerUid + " != " + uid);
                }

                string answerFbid = answer.m_data.GetString("facebook_id");
                if (answerFbid != facebookId)
                {
                    throw new Answer.Exception(Error.UnknownRequest, "Wrong answerFbid " + answerFbid + " != " + facebookId);
                }

                int answerMpuId = answer.m_data.GetInt("mpu_id");
                if (answerMpuId != mpuId)
                {
                    throw new Answer.Exception(Error.UnknownRequest, "Wrong answerMpuId " + answerMpuId + " != " + mpuId);
                }

                // The save time comes from the server's save_date_time field, not from the device
                // clock.
                DateTime dateTime = answer.m_data.GetDateTime("save_date_time");

                // Decryption uses the reply's uid_old and ven_id_old, not the uid and venId that
                // were sent, so the key material is whatever the server records for that save.
                string uidOld = answer.m_data.GetString("uid_old");
                string venIdOld = answer.m_data.GetString("ven_id_old");

                byte[] decryptedSaveData;
                // The inner try turns any decryption exception into UnknownRequest carrying the
                // original exception text, which the outer catch then reports.
                try
                {
                    decryptedSaveData = IGCryptoUtils.Decrypt(saveData, IGCryptoUtils.DataType.SaveFile, uidOld, venIdOld);
                }
                catch (System.Exception ex)
                {
                    throw new Answer.Exception(Error.UnknownRequest, "Wrong decryptedSaveData " + ex);
                }

                // Both outcomes go through SafeInvoke rather than a direct callback call.
                callback.SafeInvoke(Error.None, decryptedSaveData, dateTime, request);
            }
            catch (System.Exception ex)
            {
                // Failure still returns the request token so the caller can tell which load
                // failed; the date is new DateTime(), which equals DateTime.MinValue.
                callback.SafeInvoke(arg1: ex.GetErrorType(), 
                                    arg2: null, 
                                    arg3: new DateTime(),
                                    arg4: request);
            }
        }

        //--------------------------------------------------------------------------

        public static void SendEndSaveFile(Action<Error, string> callback, string request, string advId, string venId, string uid, string facebookId, int mpuId)
        {
            // Starts SendEndSaveFileAsync; callback gets the error and the request token.
            Utils.StartCoroutine(SendEndSaveFileAsync(callback, request, advId, venId, uid, facebookId, mpuId));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator SendEndSaveFileAsync(Action<Error, string> callback, string request, string advId, string venId, string uid, string facebookId, int mpuId)

        {
            // Same identity fields as the load request, sent to mode=end_request; the reply is
            // checked only for errors, with no echo checks.
            Hashtable data = new Hashtable();
            data.Add("adv_id", advId);
            data.Add("ven_id", venId);
            data.Add("request", request);
            data.Add("uid", uid);
            data.Add("facebook_id", facebookId);
            data.Add("mpu_id", mpuId);
            
            UnityEngine.WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);

            UnityEngine.WWW www = new UnityEngine.WWW(GetSaveFileOnServerURL() + "?mode=end_request", form);
            
            while (!www.isDone)
                yield return 0;

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                callback.SafeInvoke(Error.None, request);
            }
            catch (System.Exception ex)
            {
                // The request token is echoed on failure as well, through SafeInvoke.
                callback.SafeInvoke(ex.GetErrorType(), request);
            }
        }

        //--------------------------------------------------------------------------

        public static void SendStorageLog
            (
                StorageLogger.MessageType sendType, 
                ArrayList messages,
                StorageLogger.IDItem ids,
                Action<Error> callback
            )
        {
            // Starts SendStorageLogAsync and returns; only an Error comes back.
            Utils.StartCoroutine(SendStorageLogAsync(sendType, messages, ids, callback));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator SendStorageLogAsync
            (
                StorageLogger.MessageType sendType, 
                ArrayList messages, 
                StorageLogger.IDItem ids,
                Action<Error> callback
            )
        {
            Hashtable data = new Hashtable();
            // The send type is sent twice, as the enum name and as its int value.
            data.Add("send_type", sendType.ToString());
            data.Add("send_type_int", (int)sendType);
            // The whole messages ArrayList is stored as one value under message_array.
            data.Add("message_array", messages);
            data.Add("uid", ids.m_uid);
            data.Add("build_version", ids.m_buildVersion);
            data.Add("os", ids.m_os);
            data.Add("advertising_id", ids.m_advertisingID);
            data.Add("vendor_id", ids.m_vendorID);
            data.Add("android_id", ids.m_androidID);
            data.Add("device_serial_number", ids.m_deviceSerialNumber);
            // Unsigned packing with both flags false, matched by ParseAnswer(www, false, false) on
            // the reply.
            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, false, false);

            // Fixed 5 second limit for log uploads.
            WWWTimeout www = new WWWTimeout(url: GetStorageLogUrl(), 
                                           form: form, 
                                           timeout: 5.0f);
            while (!www.IsDone)
                yield return 0;

            try
            {
                Answer answer = ParseAnswer(www, false, false);
                answer.CheckError();

                // On success the callback gets answer.m_error as it stands after CheckError has
                // returned.
                callback.SafeInvoke(answer.m_error);
            }
            catch (System.Exception ex)
            {
                callback.SafeInvoke(ex.GetErrorType());
            }
        }

        /// <summary>
        /// Builds the key set shared by the ChinaTelecom, WP8, WinMetro, TStore and CTReal checks:
        /// nine values copied straight from info into a new table on every call.
        /// </summary>
        private static Hashtable PackTransactionInfoData(StoreManager.TransactionInfo info)
        {
            Hashtable data = new Hashtable();

            data.Add("product_id", info.m_productId);
            data.Add("transaction_id", info.m_transactionId);
            data.Add("mpu_id", info.m_mpuId);
            data.Add("uid", info.m_uid);
            data.Add("adv_id", info.m_advId);
            data.Add("ven_id", info.m_venId);
            data.Add("receipt_json", info.m_receiptJson);
            data.Add("transaction_receipt_json", info.m_transactionReceipt);
            data.Add("android_id", info.m_androidId);

            return data;
        }

        //--------------------------------------------------------------------------

        //--------------------------------------------------------------------------

        public static void CTCreateTransaction(Action<Error, string, int, int> callback, string productId, int mpuId)
        {
            // Starts CTCreateTransactionAsync; callback gets error, product id, transaction id and
            // price.
            Utils.StartCoroutine(CTCreateTransactionAsync(callback, productId, mpuId));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator CTCreateTransactionAsync(Action<Error, string, int, int> callback, string productId, int mpuId)
        {
            // Only the product and mpu_id are sent, packed with PackData(true, false), and the
            // reply is read with ParseAnswerSign.
            Hashtable data = new Hashtable();

            data.Add("product_id", productId);
            data.Add("mpu_id", mpuId);

            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, true, false);
            // Fixed 10 second limit.
            WWWTimeout www = new WWWTimeout(GetChinaTelecomRealUrl() + "mode=start_transaction", form, 10f);
            while (!www.IsDone)
                yield return 0;

            // A timeout is checked before any parsing and reported as ConnectionError with a null
            // product and zero ids.
            if (www.IsTimeoutEnd)
            {
                callback(Error.ConnectionError, null, 0, 0);
                yield break;
            }

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                // The server issues the transaction id and price as ints; the product id it
                // returns must match the requested one.
                Int32 transactionId = answer.m_data.GetInt("transaction_id");
                Int32 price = answer.m_data.GetInt("price");
                string serverProductId = answer.m_data.GetString("product_id");

                if (productId != serverProductId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong m_productId " + productId + " != " + serverProductId);
                }

                // Success returns the caller's productId, equal to the server's by the check
                // above, along with the new transaction id and price.
                callback(Error.None, productId, transactionId, price);
            }

            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), null, 0, 0);
            }
        }

        //--------------------------------------------------------------------------

        public static void CTGetTransaction(Action<Error, string, int, string> callback, int transactionId, string productId)
        {
            // Starts polling at the default curRetry of 1; CTGetTransactionAsync restarts itself
            // for later attempts.
            Utils.StartCoroutine(CTGetTransactionAsync(callback, transactionId, productId));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator CTGetTransactionAsync(Action<Error, string, int, string> callback, int transactionId, string productId, int curRetry = 1)
        {
            Hashtable data = new Hashtable();

            // transactionId is the int issued by CTCreateTransactionAsync.
            data.Add("transaction_id", transactionId);
            data.Add("product_id", productId);

            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, true, false);

            // Each attempt asks for the transaction; if result_json is present it is returned,
            // otherwise a new coroutine starts with curRetry + 1 after 6 seconds. Starting at 1
            // with maxRetry 5 gives at most 5 requests and 4 waits, about 24 seconds of waiting
            // plus up to 10 seconds per request, before UnknownError.
            int maxRetry = 5;

            WWWTimeout www = new WWWTimeout(GetChinaTelecomRealUrl() + "mode=get_transaction", form, 10f);
            while (!www.IsDone)
                yield return 0;

            // A timeout on any attempt ends polling at once with ConnectionError; it is not
            // retried.
            if (www.IsTimeoutEnd)
            {
                callback(Error.ConnectionError, null, 0, null);
                yield break;
            }

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                Int32 rTransactionId = answer.m_data.GetInt("transaction_id");
                string rServerProductId = answer.m_data.GetString("product_id");

                // Both the transaction id and the product id must be echoed before result_json is
                // looked at.
                if (rTransactionId != transactionId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong transactionId " + rTransactionId + " != " + transactionId);
                }

                if (rServerProductId != productId)
                {
                    throw new Answer.Exception(Error.UnknownError, "Wrong productId " + rServerProductId + " != " + productId);
                }

                string resultJson;
                // When this lookup returns true, result_json goes to the callback and polling
                // stops.
                if (answer.m_data.GetString("result_json", out resultJson))
                {
                    callback(Error.None, productId, transactionId, resultJson);
                    yield break;
                }

                // With no result yet, the last allowed attempt (curRetry 5 against maxRetry 5)
                // throws, so the caller gets UnknownError instead of another retry.
                if (curRetry >= maxRetry)
                {
                    throw new Answer.Exception(Error.UnknownError, "Retry " + curRetry + " / " + maxRetry + " but json is empty");
                }
            }

            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), null, 0, null);
                yield break;
            }

            // The wait sits outside the try because yield return cannot appear in a try with a
            // catch. The next attempt runs as a separate coroutine and this one ends after
            // starting it, so over the whole chain the callback is still called once.
            yield return new UnityEngine.WaitForSeconds(6.0f);
            curRetry += 1;
            Utils.StartCoroutine(CTGetTransactionAsync(callback, transactionId, productId, curRetry: curRetry));
        }

        //--------------------------------------------------------------------------

        public static void StopLoadAdvirtesmentBunner()
        {
            // Passes the banner coroutine's method name as a string to Utils.StopCoroutine.
            Utils.StopCoroutine("LoadAdvirtesmentBunnerAsync");
        }
        
        //--------------------------------------------------------------------------
        public static void LoadAdvirtesmentBunner(Action<Error, UnityEngine.Texture2D, string> callback, int mpuId, string advId, string venId, string platform, string lang, string storeType, UnityEngine.Resolution resolution)
        {
            // Starts LoadAdvirtesmentBunnerAsync; callback gets error, texture and link URL.
            Utils.StartCoroutine(LoadAdvirtesmentBunnerAsync(callback, mpuId, advId, venId, platform, lang, storeType, resolution));
        }

        //--------------------------------------------------------------------------
        public static System.Collections.IEnumerator LoadAdvirtesmentBunnerAsync(Action<Error, UnityEngine.Texture2D, string> callback, int mpuId, string advId, string venId, string platform, string lang, string storeType, UnityEngine.Resolution resolution)
        {
            Hashtable data = new Hashtable();

            data.Add("mpu_id", mpuId);
            data.Add("adv_id", advId);
            data.Add("ven_id", venId);
            data.Add("platform", platform);
            data.Add("lang", lang);
            data.Add("store_type", storeType);
            // The resolution goes as two ints, res_width and res_height.
            data.Add("res_width", resolution.width);
            data.Add("res_height", resolution.height);


            // Unsigned in both directions: PackData with both flags false and ParseAnswer(www,
            // false, false).
            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, false, false);
            WWWTimeout www = new WWWTimeout(GetAdvirtesmentBunnerUrl() + "mode=get_bunner", form, 10f);
            while (!www.IsDone)
                yield return 0;

            // A timeout gives ConnectionError before any parsing.
            if (www.IsTimeoutEnd)
            {
                callback(Error.ConnectionError, null, null);
                yield break;
            }
            // Declared outside the try so that the image download, which must yield and so cannot
            // sit inside it, can use them.
            string pictureUrl = null;
            string linkUrl = null;
            try
            {
                Answer answer = ParseAnswer(www, false, false);
                answer.CheckError();

                pictureUrl = answer.m_data.GetString("picture_url");
                linkUrl = answer.m_data.GetString("link_url");

                // A missing or empty picture_url is an AnswerError; linkUrl is not checked and is
                // passed through as it is.
                if (string.IsNullOrEmpty(pictureUrl))
                {
                    throw new Answer.Exception(Error.AnswerError, "pictureUrl isNullOr Empty");
                }
            }

            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), null, null);
                yield break;
            }


            if (pictureUrl != null)
            {
                // A second request fetches the image itself; a transport error there gives
                // ConnectionError and no texture.
                UnityEngine.WWW www2 = new UnityEngine.WWW(pictureUrl);
                while (!www2.isDone)
                    yield return 0;
                if (www2.error != null)
                {
                    callback(Error.ConnectionError, null, null);
                    yield break;
                }
                UnityEngine.Texture2D bunnerPic = www2.texture;
                callback(Error.None, bunnerPic, linkUrl);
            }
        }

        //--------------------------------------------------------------------------
        public static void LoadServerAdvertisement
            (Action<Error, UnityEngine.Texture2D, string, int> callback)
        {
            // Identity and device values are read from Profile, InfoHelper, Application,
            // StoreManager and Screen at call time, so a null Profile.Instance throws here before
            // any coroutine starts.
            int mpuId = Profile.Instance.GetOnlineSetting().PlayerId;
            string advId = InfoHelper.AdvertisingIdentifier;
            string venId = InfoHelper.VendorId;
            string platform = UnityEngine.Application.platform.ToString();
            string lang = UnityEngine.Application.systemLanguage.ToString();
            string storeType = StoreManager.GetStoreType().ToString();
            UnityEngine.Resolution resolution = UnityEngine.Screen.currentResolution;

            Utils.StartCoroutine(LoadServerAdvertisementAsync(
                callback, mpuId, advId, venId, platform, lang, storeType, resolution));
        }

        //--------------------------------------------------------------------------
        public static System.Collections.IEnumerator LoadServerAdvertisementAsync
            (Action<Error, UnityEngine.Texture2D, string, int> callback,
            int mpuId, string advId, string venId, string platform,
            string lang, string storeType, UnityEngine.Resolution resolution)
        {
            // Same request fields as the banner request, sent to mode=get_server_ads; the reply
            // also carries ads_id, the int that LogAdvertisementShow and LogAdvertisementClick
            // take as adsId.
            Hashtable data = new Hashtable();

            data.Add("mpu_id", mpuId);
            data.Add("adv_id", advId);
            data.Add("ven_id", venId);
            data.Add("platform", platform);
            data.Add("lang", lang);
            data.Add("store_type", storeType);
            data.Add("res_width", resolution.width);
            data.Add("res_height", resolution.height);


            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, false, false);
            WWWTimeout www = new WWWTimeout(GetAdvirtesmentBunnerUrl() + "mode=get_server_ads", form, 10f);
            while (!www.IsDone)
                yield return 0;

            if (www.IsTimeoutEnd)
            {
                callback(Error.ConnectionError, null, null, 0);
                yield break;
            }
            string pictureUrl = null;
            string linkUrl = null;
            // adsId stays 0 on every failure path.
            int adsId = 0;
            try
            {
                Answer answer = ParseAnswer(www, false, false);
                answer.CheckError();

                pictureUrl = answer.m_data.GetString("picture_url");
                linkUrl = answer.m_data.GetString("link_url");
                // ads_id is read inside the try, so a failed lookup takes the same error path as a
                // missing picture.
                adsId = answer.m_data.GetInt("ads_id");

                if (string.IsNullOrEmpty(pictureUrl))
                {
                    throw new Answer.Exception(Error.AnswerError, "pictureUrl isNullOr Empty");
                }
            }

            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), null, null, 0);
                yield break;
            }

            if (pictureUrl != null)
            {
                UnityEngine.WWW www2 = new UnityEngine.WWW(pictureUrl);
                while (!www2.isDone)
                    yield return 0;
                if (www2.error != null)
                {
                    callback(Error.ConnectionError, null, null, 0);
                    yield break;
                }
                UnityEngine.Texture2D bunnerPic = www2.texture;
                // Success returns the texture, the link and the ads id together.
                callback(Error.None, bunnerPic, linkUrl, adsId);
            }
        }

        //--------------------------------------------------------------------------
        public static void LogThumzapPurchaseRequested
            (Action<Error, string> callback, string productId, int mpuId)
        {
            // Starts LogThumzapPurchaseRequestedAsync; callback gets the error and the product id.
            Utils.StartCoroutine(LogThumzapPurchaseRequestedAsync(callback, productId, mpuId));
        }

        //--------------------------------------------------------------------------
        public static System.Collections.IEnumerator LogThumzapPurchaseRequestedAsync
            (Action<Error, string> callback, string productId, int mpuId)
        {
            Hashtable data = new Hashtable();

            data.Add("product_id", productId);
            data.Add("mpu_id", mpuId);

            // PackData with flags true, false, with the reply read by ParseAnswerSign: the same
            // pairing as the CT and Steam transaction requests and LogEventAsync.
            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, true, false);
            WWWTimeout www = new WWWTimeout(GetThumzapPurchaseRequestedUrl() + "mode=log", form, 10f);
            while (!www.IsDone)
                yield return 0;

            // productId is echoed to the callback on every path, including timeout.
            if (www.IsTimeoutEnd)
            {
                callback(Error.ConnectionError, productId);
                yield break;
            }

            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                callback(Error.None, productId);
            }

            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), productId);
            }
        }

        //--------------------------------------------------------------------------

        public static void SendCrashLog(Action<Error, string> callback, string message, int playerID, string path)
        {
            // path is not sent to the server; it is only handed back to the callback.
            Utils.StartCoroutine(SendCrashLogAsync(callback, message, playerID, path));
        }

        //--------------------------------------------------------------------------

        public static System.Collections.IEnumerator SendCrashLogAsync(Action<Error, string> callback, string message, int playerID, string path)
        {
            Hashtable data = new Hashtable();
            // playerID is sent under the key uid; the remaining values are device facts read from
            // InfoHelper when the coroutine runs.
            data.Add("uid", playerID);
            data.Add("message", message);
            data.Add("game_name", InfoHelper.GameName);
            data.Add("bundle_version", InfoHelper.BundleVersion);
            data.Add("device_uuid", InfoHelper.DeviceUUID);
            data.Add("language", InfoHelper.SystemLanguage.ToString());
            data.Add("os", InfoHelper.OperationSystem);
            data.Add("platform", InfoHelper.DevicePlatform);            
            data.Add("free_system_memory", InfoHelper.FreeSystemMemorySize);
            data.Add("free_internal_memory", InfoHelper.FreeInternalMemory);
            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, false, false);

            UnityEngine.WWW www = new UnityEngine.WWW(GetSendCrashLogUrl(), form);
            // Yielding the WWW waits for completion; this request has no timeout.
            yield return www;

            try
            {
                Answer answer = ParseAnswer(www, false, false);
                answer.CheckError();

                // path is echoed on both outcomes through SafeInvoke.
                callback.SafeInvoke(Error.None, path);
            }
            catch (System.Exception ex)
            {
                callback.SafeInvoke(ex.GetErrorType(), path);
            }
        }

        //--------------------------------------------------------------------------

        public static void GetSteamTransactionId(Action<Error, string, string, uint> callback, string productId, int mpuId)
        {
            // Starts GetSteamTransactionIdAsync; callback gets error, product id, transaction id
            // string and price.
            Utils.StartCoroutine(GetSteamTransactionIdAsync(callback, productId, mpuId));
        }

        /// <summary>
        /// Asks mode=new_transaction for a server-issued transaction id and price; the id is read
        /// as a ulong and passed on as its decimal string.
        /// </summary>
        public static System.Collections.IEnumerator GetSteamTransactionIdAsync(Action<Error, string, string, uint> callback, string productId, int mpuId)
        {
            // Collection initializer, equivalent to two Add calls.
            Hashtable data = new Hashtable {
                {"product_id",  productId},
                {"mpu_id",      mpuId}
            };

            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, true, false);
            UnityEngine.WWW www = new UnityEngine.WWW(GetSteamTransactionUrl() + "mode=new_transaction", form);
            while (!www.isDone)
                yield return 0;
            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();               
                ulong transactionId = answer.m_data.GetULong("transaction_id");
                // The price is read as an int and cast to uint before it reaches the callback.
                uint price = (uint)answer.m_data.GetInt("price");
                callback(Error.None, productId, transactionId.ToString(), price);
            }
            catch (System.Exception ex)
            {
                // Every failure is logged with its full exception and reported as ConnectionError
                // whatever its cause, with a null id and uint.MaxValue as the price.
                UnityEngine.Debug.LogError("GetSteamTransactionIdAsync. Exception:\n" + ex);
                callback(Error.ConnectionError, productId, null, uint.MaxValue);
            }
        }

        /// <summary>
        /// Starts FinishSteamTransactionAsync; the callback gets the error plus the transaction and
        /// product ids that were passed in.
        /// </summary>
        public static void FinishSteamTransaction(Action<Error, string, string> callback, string transactionId, string productId)
        {
            Utils.StartCoroutine(FinishSteamTransactionAsync(callback, transactionId, productId));
        }



        /// <summary>
        /// Posts the transaction and product ids to mode=finish_transaction and reads only the
        /// error status of the signed reply.
        /// </summary>
        public static System.Collections.IEnumerator FinishSteamTransactionAsync(Action<Error, string, string> callback, string transactionId, string productId)
        {
            Hashtable data = new Hashtable {
                {"transaction_id",  transactionId},
                {"product_id",      productId}
            };

            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, true, false);
            UnityEngine.WWW www = new UnityEngine.WWW(GetSteamTransactionUrl() + "mode=finish_transaction", form);
            while (!www.isDone)
                yield return 0;
            try
            {
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();
                callback(Error.None, transactionId, productId);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), transactionId, productId);
            }
        }

        /// <summary>
        /// Starts CheckAdvertisementUsageAsync; callback gets the error and the use_plugin flag.
        /// </summary>
        public static void CheckAdvertisementUsage(Action<Error, bool> callback)
        {
            Utils.StartCoroutine(CheckAdvertisementUsageAsync(callback));
        }

        /// <summary>
        /// Reads the use_plugin flag for the current store type; on any failure the callback gets
        /// false as its second argument.
        /// </summary>
        public static System.Collections.IEnumerator CheckAdvertisementUsageAsync(Action<Error, bool> callback)
        {
            // The store type is taken from StoreManager when the coroutine runs, not passed in.
            string storeType = StoreManager.GetStoreType().ToString();

            Hashtable data = new Hashtable { {"store_type",  storeType}};

            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, false, false);
            UnityEngine.WWW www = new UnityEngine.WWW(GetAdvertisementUsageUrl() + "mode=check", form);
            while (!www.isDone)
                yield return 0;
            try
            {
                // Unsigned reply parsing, matching PackData with both flags false.
                Answer answer = ParseAnswer(www, false, false);
                answer.CheckError();

                bool usePlugin = answer.m_data.GetBool("use_plugin");

                callback(Error.None, usePlugin);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType(), false);
            }
        }



        /// <summary>
        /// Takes all identifiers from the caller; LogAdvertisementClick gathers the same values
        /// itself before calling the same sender.
        /// </summary>
        public static void LogAdvirtsmentClick(int mpuId, string advId, string venId, string platform, string storeType, int advirtementId, Action<Error> callback)
        {
            // A new table on each call, since LogEventAsync adds its own keys to the one it
            // receives.
            Hashtable data = new Hashtable();
            data.Add("advirtement_id", advirtementId);


            Utils.StartCoroutine(LogEventAsync("log_advirtesment_click", data, mpuId, advId, venId, platform, storeType, callback));

        }


        /// <summary>
        /// Reads the player id, advertising and vendor ids, platform and store type at call time,
        /// then starts LogEventAsync.
        /// </summary>
        public static void LogAdvertisementClick(int adsId, Action<Error> callback)
        {
            int mpuId = Profile.Instance.GetOnlineSetting().PlayerId;
            string advId = InfoHelper.AdvertisingIdentifier;
            string venId = InfoHelper.VendorId;
            string platform = UnityEngine.Application.platform.ToString();            
            string storeType = StoreManager.GetStoreType().ToString();
            Hashtable data = new Hashtable();
            data.Add("advirtement_id", adsId);

            // Uses the same event mode as LogAdvirtsmentClick and stores the id under the same key
            // advirtement_id.
            Utils.StartCoroutine(LogEventAsync("log_advirtesment_click", data, mpuId, advId, venId, platform, storeType, callback));
        }


        /// <summary>
        /// Gathers the same values as LogAdvertisementClick, but uses event mode
        /// log_advertisement_show and puts the id under the key advertisement_id.
        /// </summary>
        public static void LogAdvertisementShow(int adsId, Action<Error> callback)
        {
            int mpuId = Profile.Instance.GetOnlineSetting().PlayerId;
            string advId = InfoHelper.AdvertisingIdentifier;
            string venId = InfoHelper.VendorId;
            string platform = UnityEngine.Application.platform.ToString();
            string storeType = StoreManager.GetStoreType().ToString();
            Hashtable data = new Hashtable();
            data.Add("advertisement_id", adsId);

            Utils.StartCoroutine(LogEventAsync("log_advertisement_show", data, mpuId, advId, venId, platform, storeType, callback));
        }

        /// <summary>
        /// Shared sender for logger events: adds the common identity keys to the caller's table,
        /// then posts it to the logger endpoint with the given mode.
        /// </summary>
        public static System.Collections.IEnumerator LogEventAsync(string eventMode, Hashtable data, int mpuId, string advId, string venId, string platform, string storeType, Action<Error> callback)
        {
            // Adds go into the caller's Hashtable in place; Hashtable.Add throws ArgumentException
            // when a key such as mpu_id is already present, so one table cannot be passed here
            // twice.
            data.Add("mpu_id", mpuId);
            data.Add("adv_id", advId);
            data.Add("ven_id", venId);
            data.Add("platform", platform);
            data.Add("store_type", storeType);

            UnityEngine.WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, true, false);

            // eventMode is appended to the query string as given.
            UnityEngine.WWW www = new UnityEngine.WWW(GetLoggerLogUrl() + "mode="+ eventMode, form);

            while (!www.isDone)
                yield return 0;

            try
            {
                // Only the error status of the signed reply matters; no payload is read.
                Answer answer = ParseAnswerSign(www);
                answer.CheckError();

                callback(Error.None);
            }
            catch (System.Exception ex)
            {
                callback(ex.GetErrorType());
            }
        }
    }
}
