/*
 * Wraps the platform Crypter with argument checks and fixed byte layouts. It covers RSA signing
 * and checking, password-based symmetric encryption with the IV stored in front, a hybrid scheme
 * that RSA-encrypts a random symmetric key and IV ahead of the data, and a salted MD5. Every call
 * except IsXmlKey goes through the Crypter property, so one must be set before first use or
 * InvalidOperationException is thrown. The key checks look only for XML element names, not for a
 * valid key.
 */
using System;
using System.IO;
using System.Text;

namespace SM_Core
{
    /// <summary>
    /// Signing, checking, hashing and encryption on top of the platform's Crypter.
    /// Keys are RSA keys in XML form; symmetric keys are derived from passwords.
    /// </summary>
    public class CryptoUtils
    {
        /// <summary>
        /// 32 bytes give a 256-bit symmetric key; the 16-byte IV matches the AES block size.
        /// </summary>
        private const int SYMMETRIC_KEY_SIZE = 32;
        private const int SYMMETRIC_IV_SIZE = 16;

        /// <summary>
        /// A fixed salt makes the same password derive the same key in every process, which
        /// DecryptRijndael needs in order to recover what EncryptRijndael wrote. Changing the salt
        /// makes earlier ciphertext unreadable.
        /// </summary>
        private static readonly byte[] sm_passwordSalt = Encoding.UTF8.GetBytes("SM_Core.CryptoUtils");

        private static Crypter sm_crypter;

        public static Crypter Crypter
        {
            get
            {
                // Throws rather than returning null, so a missing platform setup fails at the
                // first crypto call.
                if (sm_crypter == null)
                {
                    throw new InvalidOperationException("CryptoUtils.Crypter is not set");
                }
                return sm_crypter;
            }
            set { sm_crypter = value; }
        }

        /// <summary>
        /// True when the text holds an RSA key in XML form (a modulus at least).
        /// </summary>
        public static bool IsXmlKey(string xmlKey)
        {
            return !string.IsNullOrEmpty(xmlKey) && xmlKey.Contains("<RSAKeyValue>") && xmlKey.Contains("<Modulus>");
        }

        /// <summary>
        /// A key that is not an RSA key gives an empty signature, which no verifier accepts.
        /// </summary>
        public static byte[] SignData(byte[] data, string xmlPrivateKey)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The <D> element, the private exponent, is present only in a private key's XML, so a
            // public key is refused here.
            if (!IsXmlKey(xmlPrivateKey) || !xmlPrivateKey.Contains("<D>"))
            {
                Logger.LogError("CryptoUtils", "SignData. The private key is not loaded");
                return new byte[0];
            }
            return Crypter.RsaSign(data, xmlPrivateKey);
        }

        public static bool VerifySign(byte[] data, byte[] signature, string xmlPublicKey)
        {
            // An empty signature, such as SignData returns for a bad key, is rejected before the
            // Crypter is called.
            if (data == null || signature == null || signature.Length == 0)
            {
                return false;
            }
            if (!IsXmlKey(xmlPublicKey))
            {
                Logger.LogError("CryptoUtils", "VerifySign. The public key is not loaded");
                return false;
            }
            // Any exception from the Crypter, such as one caused by malformed key XML, becomes a
            // logged error and a false result.
            try
            {
                return Crypter.RsaVerify(data, signature, xmlPublicKey);
            }
            catch (Exception e)
            {
                Logger.LogError("CryptoUtils", "VerifySign. " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Layout: 16 bytes IV, then the data encrypted with the key derived from the password.
        /// </summary>
        public static byte[] EncryptRijndael(byte[] data, string password)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // A new random IV on each call makes equal data and passwords encrypt to different
            // bytes.
            byte[] iv = Crypter.RandomBytes(SYMMETRIC_IV_SIZE);
            byte[] key = Crypter.DeriveKey(password, sm_passwordSalt, SYMMETRIC_KEY_SIZE);
            byte[] encrypted = Crypter.SymmetricEncrypt(data, key, iv);

            // Example: 20 bytes of data pad under PKCS7 to 32 bytes, so the result is 48 bytes
            // with the IV first.
            byte[] result = new byte[iv.Length + encrypted.Length];
            Buffer.BlockCopy(iv, 0, result, 0, iv.Length);
            Buffer.BlockCopy(encrypted, 0, result, iv.Length, encrypted.Length);
            return result;
        }

        public static byte[] DecryptRijndael(byte[] data, string password)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Exactly 16 bytes pass this check and hand an empty ciphertext to the Crypter.
            if (data.Length < SYMMETRIC_IV_SIZE)
            {
                throw new ArgumentException("DecryptRijndael. Data is too short");
            }
            byte[] iv = new byte[SYMMETRIC_IV_SIZE];
            Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
            byte[] encrypted = new byte[data.Length - iv.Length];
            Buffer.BlockCopy(data, iv.Length, encrypted, 0, encrypted.Length);

            byte[] key = Crypter.DeriveKey(password, sm_passwordSalt, SYMMETRIC_KEY_SIZE);
            return Crypter.SymmetricDecrypt(encrypted, key, iv);
        }

        /// <summary>
        /// RSA for a fresh symmetric key, the symmetric cipher for the data. Layout: int32 length
        /// of the RSA block, the RSA block (key then IV), the encrypted data.
        /// </summary>
        public static byte[] EncryptCombine(byte[] data, string xmlPublicKey)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (!IsXmlKey(xmlPublicKey))
            {
                throw new ArgumentException("EncryptCombine. The public key is not loaded");
            }
            // A fresh key and IV are made on each call; only the RSA block carries them to the
            // receiver.
            byte[] key = Crypter.RandomBytes(SYMMETRIC_KEY_SIZE);
            byte[] iv = Crypter.RandomBytes(SYMMETRIC_IV_SIZE);

            byte[] keyAndIv = new byte[key.Length + iv.Length];
            Buffer.BlockCopy(key, 0, keyAndIv, 0, key.Length);
            Buffer.BlockCopy(iv, 0, keyAndIv, key.Length, iv.Length);

            byte[] rsaBlock = Crypter.RsaEncrypt(keyAndIv, xmlPublicKey);
            byte[] encrypted = Crypter.SymmetricEncrypt(data, key, iv);

            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                // The length prefix tells DecryptCombine where the RSA block ends. Example: a
                // 2048-bit key makes a 256-byte block, so the output is 4 + 256 bytes followed by
                // the encrypted data.
                writer.Write(rsaBlock.Length);
                writer.Write(rsaBlock);
                writer.Write(encrypted);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static byte[] DecryptCombine(byte[] data, string xmlPrivateKey)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (!IsXmlKey(xmlPrivateKey) || !xmlPrivateKey.Contains("<D>"))
            {
                throw new ArgumentException("DecryptCombine. The private key is not loaded");
            }
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                int rsaSize = reader.ReadInt32();
                // Rejects a prefix that is zero, negative or longer than the bytes that follow,
                // before ReadBytes is called with it.
                if (rsaSize <= 0 || rsaSize > stream.Length - stream.Position)
                {
                    throw new ArgumentException("DecryptCombine. Wrong block size " + rsaSize);
                }
                byte[] rsaBlock = reader.ReadBytes(rsaSize);
                // Everything after the RSA block is taken as the symmetric ciphertext.
                byte[] encrypted = reader.ReadBytes((int)(stream.Length - stream.Position));

                byte[] keyAndIv = Crypter.RsaDecrypt(rsaBlock, xmlPrivateKey);
                // The decrypted block must be exactly 48 bytes, key then IV, as EncryptCombine
                // packed it.
                if (keyAndIv.Length != SYMMETRIC_KEY_SIZE + SYMMETRIC_IV_SIZE)
                {
                    throw new ArgumentException("DecryptCombine. Wrong key block");
                }
                byte[] key = new byte[SYMMETRIC_KEY_SIZE];
                byte[] iv = new byte[SYMMETRIC_IV_SIZE];
                Buffer.BlockCopy(keyAndIv, 0, key, 0, key.Length);
                Buffer.BlockCopy(keyAndIv, key.Length, iv, 0, iv.Length);
                return Crypter.SymmetricDecrypt(encrypted, key, iv);
            }
        }

        /// <summary>
        /// MD5 of the data followed by the salt's UTF-8 bytes.
        /// </summary>
        public static byte[] GetHashMD5(byte[] data, string salt)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // A null salt counts as empty, so the hash is then of the data alone.
            byte[] saltBytes = Encoding.UTF8.GetBytes(salt ?? string.Empty);
            byte[] salted = new byte[data.Length + saltBytes.Length];
            Buffer.BlockCopy(data, 0, salted, 0, data.Length);
            Buffer.BlockCopy(saltBytes, 0, salted, data.Length, saltBytes.Length);
            return Crypter.HashMD5(salted);
        }
    }
}
