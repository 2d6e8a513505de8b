/*
 * Implements the Crypter operations without keeping any state between calls. Each RSA method
 * parses its XML key into a new RSA object through CreateRsa and disposes it when it returns. Each
 * AES method likewise uses a new Aes instance with the caller's key and IV. The methods can
 * therefore be called in any order, and the only shared value is the PBKDF2 iteration count.
 */
using System.Security.Cryptography;
using SM_Core;

/// <summary>
/// The game's crypto primitives for CryptoUtils, through System.Security.Cryptography:
/// RSA (PKCS#1, SHA-1 signatures, OAEP encryption), AES-CBC, PBKDF2 and MD5.
/// </summary>
public class IGCrypter : Crypter
{
    /// <summary>
    /// Changing this changes every key DeriveKey returns, so data encrypted under keys derived
    /// before the change would no longer decrypt.
    /// </summary>
    private const int KEY_DERIVATION_ITERATIONS = 1000;

    private static RSA CreateRsa(string xmlKey)
    {
        RSA rsa = RSA.Create();
        // A public-only XML key is enough for verifying and encrypting, but signing and decrypting
        // need the private parameters in the XML.
        rsa.FromXmlString(xmlKey);
        return rsa;
    }

    public override byte[] RsaSign(byte[] data, string xmlPrivateKey)
    {
        using (RSA rsa = CreateRsa(xmlPrivateKey))
        {
            return rsa.SignData(data, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        }
    }

    public override bool RsaVerify(byte[] data, byte[] signature, string xmlPublicKey)
    {
        using (RSA rsa = CreateRsa(xmlPublicKey))
        {
            return rsa.VerifyData(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        }
    }

    public override byte[] RsaEncrypt(byte[] data, string xmlPublicKey)
    {
        using (RSA rsa = CreateRsa(xmlPublicKey))
        {
            return rsa.Encrypt(data, RSAEncryptionPadding.OaepSHA1);
        }
    }

    public override byte[] RsaDecrypt(byte[] data, string xmlPrivateKey)
    {
        using (RSA rsa = CreateRsa(xmlPrivateKey))
        {
            return rsa.Decrypt(data, RSAEncryptionPadding.OaepSHA1);
        }
    }

    public override byte[] SymmetricEncrypt(byte[] data, byte[] key, byte[] iv)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            // The IV must be one 16-byte AES block, and the key length selects AES-128, AES-192 or
            // AES-256.
            return aes.EncryptCbc(data, iv, PaddingMode.PKCS7);
        }
    }

    public override byte[] SymmetricDecrypt(byte[] data, byte[] key, byte[] iv)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            return aes.DecryptCbc(data, iv, PaddingMode.PKCS7);
        }
    }

    public override byte[] DeriveKey(string password, byte[] salt, int size)
    {
        // A null password is treated as the empty string instead of throwing.
        return Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, salt, KEY_DERIVATION_ITERATIONS, HashAlgorithmName.SHA1, size);
    }

    public override byte[] HashMD5(byte[] data)
    {
        return MD5.HashData(data);
    }

    public override byte[] RandomBytes(int count)
    {
        return RandomNumberGenerator.GetBytes(count);
    }
}
