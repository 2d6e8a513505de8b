namespace SM_Core
{
    /// <summary>
    /// The cryptographic primitives CryptoUtils builds on. Each platform of a game sets its own
    /// implementation through CryptoUtils.Crypter before the first call.
    /// </summary>
    public abstract class Crypter
    {
        /// <summary> Signs data with the private key given as RSA XML; throws when the key cannot be loaded. </summary>
        public abstract byte[] RsaSign(byte[] data, string xmlPrivateKey);

        /// <summary> Checks a signature against the public key given as RSA XML. </summary>
        public abstract bool RsaVerify(byte[] data, byte[] signature, string xmlPublicKey);

        public abstract byte[] RsaEncrypt(byte[] data, string xmlPublicKey);

        public abstract byte[] RsaDecrypt(byte[] data, string xmlPrivateKey);

        /// <summary> Symmetric block cipher (Rijndael/AES, CBC, PKCS7). </summary>
        public abstract byte[] SymmetricEncrypt(byte[] data, byte[] key, byte[] iv);

        public abstract byte[] SymmetricDecrypt(byte[] data, byte[] key, byte[] iv);

        /// <summary> Derives size bytes of key material from a password. </summary>
        public abstract byte[] DeriveKey(string password, byte[] salt, int size);

        public abstract byte[] HashMD5(byte[] data);

        public abstract byte[] RandomBytes(int count);
    }
}
