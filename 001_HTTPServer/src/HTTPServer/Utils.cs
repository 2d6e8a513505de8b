/*
 * Static helpers for talking to the game's HTTP servers from Unity. Outgoing data is turned into
 * JSON and, depending on flags, encrypted to base64 and signed before going into a WWWForm or
 * Hashtable. Incoming WWW responses go the reverse way: check completion and errors, split and
 * verify a signed frame, decrypt, decode UTF-8 and parse the JSON into an Answer. Each Parse
 * method throws Answer.Exception with an Error code, and each Try variant turns any exception into
 * false. The class also keeps the three server base addresses and forwards coroutines to the
 * GameManager singleton.
 */
using Random = System.Random;
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HTTPServer
{
    public class Utils
    {
        /// <summary>
        /// Default base addresses; the static properties at the end of the class can replace them
        /// at runtime.
        /// </summary>
        static string sm_url = "http://203.0.113.10/ig/";
        static string sm_stableServerUrl = "http://www.gamehost.example/pluginservicesdata/buildconfiguration/";
        static string sm_licenseServerUrl = "http://192.168.0.26/ig/";

        /// <summary>
        /// Conditional removes every call unless DEBUG_HTTP_SERVER_UTILS is defined, and the body
        /// is empty even when it is.
        /// </summary>
        [Conditional("DEBUG_HTTP_SERVER_UTILS")]
        [DebuggerStepThrough]
        protected static void Log(string msg)
        {
        }

        /// <summary>
        /// Reads the token from the current settings of the Profile singleton.
        /// </summary>
        public static string GetFBToken()
        {
            Profile profile = SingletonGameObject<Profile>.Instance;
            return profile.GetCurrentSettings().GetFBToken();
        }

        // Методы для доступа к визиту StartCoroutine без привязки к классу
        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            // The routine runs on the GameManager singleton, so it stops if that component is
            // destroyed or its GameObject is deactivated.
            return SingletonGameObject<GameManager>.Instance.StartCoroutine(routine);
        }

        public static void StopCoroutine(string methodName)
        {
            // Unity's string overload stops only coroutines that were started by method name on
            // GameManager, not ones started from an IEnumerator as above.
            SingletonGameObject<GameManager>.Instance.StopCoroutine(methodName);
        }

        /// <summary>
        /// The three wrappers fix the flags: SignRSA signs and encrypts, Sign only signs, and RSA
        /// only encrypts.
        /// </summary>
        public static WWWForm PackDataSignRSA(IDictionary data, IGCryptoUtils.DataType dataType)
        {
            return PackData(data, dataType, true, true);
        }

        public static WWWForm PackDataSign(IDictionary data, IGCryptoUtils.DataType dataType)
        {
            return PackData(data, dataType, true);
        }

        public static WWWForm PackDataRSA(IDictionary data, IGCryptoUtils.DataType dataType)
        {
            return PackData(data, dataType, false, true);
        }

        /// <summary>
        /// With both flags set the order is JSON, encrypt, base64, then sign, so the signature
        /// covers exactly the text placed in the data field.
        /// </summary>
        public static WWWForm PackData(IDictionary data, IGCryptoUtils.DataType dataType, bool sign = false, bool encrypt = false)
        {
            WWWForm formData = new WWWForm();
            string dataJson = data.ToJson();

            if (encrypt)
            {
                try
                {
                    byte[] dataRaw = IGCryptoUtils.Encrypt(dataJson.ToBytesFromUTF8(), dataType);
                    dataJson = dataRaw.ToBase64String();
                }
                catch (Exception e)
                {
                    // If Assert.Throw returns, the data field is sent empty, and when sign is set
                    // that empty text is what gets signed.
                    Assert.Throw("PackData. Encrypt. Exception: " + e);
                    dataJson = string.Empty;
                }
            }

            formData.AddField("data", dataJson);

            if (sign)
            {
                byte[] signRaw = IGCryptoUtils.SignData(dataJson.ToBytesFromUTF8(), dataType);
                var sign64 = signRaw.ToBase64String();

                formData.AddField("signature", sign64);
            }

            return formData;
        }

        /// <summary>
        /// Unlike PackData there is no encryption, and the signature covers the plain JSON.
        /// ParseJsonSign reads back the data_json and data_sign keys, and xmlPrivateKey is passed
        /// straight to SignData.
        /// </summary>
        public static Hashtable PackJsonSign(IDictionary data, IGCryptoUtils.DataType dataType, string xmlPrivateKey = "")
        {
            Hashtable formData = new Hashtable();
            string dataJson = data.ToJson();

            formData.Add("data_json", dataJson);

            byte[] signRaw = IGCryptoUtils.SignData(dataJson.ToBytesFromUTF8(), dataType, xmlPrivateKey);
            formData.Add("data_sign", signRaw.ToBase64String());

            return formData;
        }

        /// <summary>
        /// The six wrappers below fix sign and encrypted in the same pattern as the PackData
        /// wrappers.
        /// </summary>
        public static Answer ParseAnswerSignRSA(WWW www)
        {
            return ParseAnswer(www, true, true);
        }

        public static Answer ParseAnswerSignRSA(WWWTimeout www)
        {
            return ParseAnswer(www, true, true);
        }

        public static Answer ParseAnswerSign(WWW www)
        {
            return ParseAnswer(www, true);
        }

        public static Answer ParseAnswerSign(WWWTimeout www)
        {
            return ParseAnswer(www, true);
        }

        public static Answer ParseAnswerRSA(WWW www)
        {
            return ParseAnswer(www, false, true);
        }

        public static Answer ParseAnswerRSA(WWWTimeout www)
        {
            return ParseAnswer(www, false, true);
        }

        public static Answer ParseAnswer(WWWTimeout www, bool sign = false, bool encrypted = false)
        {
            // A spent timeout is reported as a connection error before the inner WWW is looked at.
            if (www.IsTimeoutEnd)
            {
                throw new Answer.Exception(Error.ConnectionError, "WWWError: timeout ended");
            }

            return ParseAnswer(www.WWW, sign, encrypted);
        }

        public static Answer ParseAnswer(WWW www, bool sign = false, bool encrypted = false)
        {
            // A request still in flight is treated as a connection error.
            if (!www.isDone)
            {
                throw new Answer.Exception(Error.ConnectionError, "WWW stream has not completed the download yet. If you used WWWTimeout, then you must used 'while (!www.IsDone) yield return 0;' instead 'yield return www;'");
            }

            if (www.error != null)
            {
                throw new Answer.Exception(Error.ConnectionError, "WWWError: " + www.error + "; Url: " + www.url);
            }

            byte[] data;
            // A signed frame is a little-endian int32 signature length, an int32 data length, the
            // signature bytes, then the data bytes. With lengths 128 and 40 the body needs 8 + 128
            // + 40 = 176 bytes. A body shorter than 8 bytes makes ReadInt32 throw
            // EndOfStreamException instead of an Answer.Exception.
            if (sign)
            {
                var stream = new MemoryStream(www.bytes);
                var br = new BinaryReader(stream);

                int signSize = br.ReadInt32();
                int dataSize = br.ReadInt32();

                //дополнительная проверка,чтобы не поймать ошибку при неправильном ответе с сервера
                if (stream.Length - stream.Position < signSize)
                {
                    throw new Answer.Exception(Error.SignatureConvertionError, "ParseAnswer. Wrong size " + signSize + ". Answer is " + www.text);
                }
                byte[] signRaw = br.ReadBytes(signSize);

                //дополнительная проверка,чтобы не поймать ошибку при неправильном ответе с сервера
                if (stream.Length - stream.Position < dataSize)
                {
                    throw new Answer.Exception(Error.SignatureConvertionError, "ParseAnswer. Wrong size " + dataSize + ". Answer is " + www.text);
                }
                // The signature block comes first and the data block second.
                data = br.ReadBytes(dataSize);
                br.Close();
                stream.Close();

                // The signature is checked on the data as received, before decryption, which
                // matches PackData's order of signing after encrypting.
                if (!IGCryptoUtils.VerifySign(data, signRaw, IGCryptoUtils.DataType.ServerAnswer))
                {
                    throw new Answer.Exception(Error.InvalidSignature, "ParseAnswer. Wrong signature");
                }
            }
            else
            {
                data = www.bytes;
            }

            if (encrypted)
            {
                try
                {
                    data = IGCryptoUtils.Decrypt(data, IGCryptoUtils.DataType.ServerAnswer);
                }
                catch (Exception e)
                {
                    throw new Answer.Exception(Error.DecryptingError, "ParseAnswer. Decrypting error of server's answer: " + data + "\n Exception: " + e);
                }
            }

            string dataStr = data.ToUTF8String();
            if (dataStr == null)
            {
                throw new Answer.Exception(Error.InvalidJSON, "ParseAnswer. Conversion error from bytes to UTF8: " + www.text);
            }

            IDictionary ht = null;
            try
            {
                // Any parser exception becomes a null result, so both kinds of failure raise the
                // same DecodingJSONError.
                ht = JsonFxExtensions.DictionaryFromJson(dataStr);
            }
            catch
            {
                ht = null;
            }

            if (ht == null)
            {
                throw new Answer.Exception(Error.DecodingJSONError, "ParseAnswer. Error while JSON parsing from string: " + dataStr);
            }

            Answer answer = new Answer();
            // The error code comes from the error key and is cast to Error. The whole dictionary,
            // including that key, becomes the answer data.
            answer.m_error = (Error)ht.GetInt("error");
            answer.m_data = ht;

            return answer;
        }

        /// <summary>
        /// The Try wrappers use the same flag pattern and delegate to the two TryParseAnswer
        /// overloads.
        /// </summary>
        public static bool TryParseAnswerSignRSA(WWW www, out Answer answer)
        {
            return TryParseAnswer(www, out answer, true, true);
        }

        public static bool TryParseAnswerSignRSA(WWWTimeout www, out Answer answer)
        {
            return TryParseAnswer(www, out answer, true, true);
        }

        public static bool TryParseAnswerSign(WWW www, out Answer answer)
        {
            return TryParseAnswer(www, out answer, true);
        }

        public static bool TryParseAnswerSign(WWWTimeout www, out Answer answer)
        {
            return TryParseAnswer(www, out answer, true);
        }

        public static bool TryParseAnswerRSA(WWW www, out Answer answer)
        {
            return TryParseAnswer(www, out answer, false, true);
        }

        public static bool TryParseAnswerRSA(WWWTimeout www, out Answer answer)
        {
            return TryParseAnswer(www, out answer, false, true);
        }

        /// <summary>
        /// Any exception, not just Answer.Exception, gives false with a null answer, so the error
        /// code is lost.
        /// </summary>
        public static bool TryParseAnswer(WWWTimeout www, out Answer answer, bool sign = false, bool encrypted = false)
        {
            try
            {
                answer = ParseAnswer(www, sign, encrypted);
            }
            catch (Exception)
            {
                answer = null;
                return false;
            }
            return true;
        }

        public static bool TryParseAnswer(WWW www, out Answer answer, bool sign = false, bool encrypted = false)
        {
            try
            {
                answer = ParseAnswer(www, sign, encrypted);
            }
            catch (Exception)
            {
                answer = null;
                return false;
            }
            return true;
        }

        public static IDictionary ParseJsonSign(IDictionary data, IGCryptoUtils.DataType dataType)
        {
            string jsonRaw = data.GetString("data_json");
            byte[] sign = data.GetBytes("data_sign");

            byte[] dataRaw = jsonRaw.ToBytesFromUTF8();

            // Verification runs over the UTF-8 bytes of the JSON text before parsing, so signer
            // and checker must use byte-identical text.
            if (!IGCryptoUtils.VerifySign(dataRaw, sign, dataType))
            {
                throw new Answer.Exception(Error.InvalidSignature, "ParseJsonSign. Wrong signature");
            }

            IDictionary ht = JsonFxExtensions.DictionaryFromJson(jsonRaw);
            if (ht == null)
            {
                throw new Answer.Exception(Error.DecodingJSONError, "ParseJsonSign. Error while JSON parsing from string: " + jsonRaw);
            }

            return ht;
        }

        public static bool TryParseJsonSign(IDictionary data, out IDictionary result, IGCryptoUtils.DataType dataType)
        {
            try
            {
                result = ParseJsonSign(data, dataType);
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// These properties are static, so setting one changes the address for every later user in
        /// the process.
        /// </summary>
        public static string ServerUrl
        {
            get { return sm_url; }
            set { sm_url = value; }
        }

        public static string LicenseServerUrl
        {
            get { return sm_licenseServerUrl; }
            set { sm_licenseServerUrl = value; }
        }

        public static string StableServerUrl
        {
            get { return sm_stableServerUrl; }
            set { sm_stableServerUrl = value; }
        }
    }
}
