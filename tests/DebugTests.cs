/*
 * Checks CryptoUtils signing and combined encryption with IGCrypter installed, using a fresh
 * 1024-bit RSA key pair per test passed as XML. A signature must verify only on unchanged data,
 * and public-key encryption must decrypt only with the private key.
 */
using System.Security.Cryptography;
using System.Text;
using SM_Core;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    public class DebugTests
    {
        /// <summary>
        /// Shared by both tests, so the tamper test alters a clone instead of this array.
        /// </summary>
        private static readonly byte[] sm_data = Encoding.UTF8.GetBytes("{\"uid\":42,\"score\":1200}");

        public DebugTests()
        {
            // xUnit builds a new instance for each test, so the crypter is set before every one.
            CryptoUtils.Crypter = new IGCrypter();
        }

        [Fact]
        public void SignatureVerifiesAndFailsAfterOneByteChanges()
        {
            using (RSA rsa = RSA.Create(1024))
            {
                byte[] signature = CryptoUtils.SignData(sm_data, rsa.ToXmlString(true));

                Assert.True(CryptoUtils.VerifySign(sm_data, signature, rsa.ToXmlString(false)));

                byte[] changed = (byte[])sm_data.Clone();
                // Flipping one bit of byte 3 must make verification fail.
                changed[3] ^= 1;
                Assert.False(CryptoUtils.VerifySign(changed, signature, rsa.ToXmlString(false)));
            }
        }

        [Fact]
        public void CombinedEncryptionNeedsThePrivateKey()
        {
            using (RSA rsa = RSA.Create(1024))
            {
                byte[] encrypted = CryptoUtils.EncryptCombine(sm_data, rsa.ToXmlString(false));

                Assert.Equal(sm_data, CryptoUtils.DecryptCombine(encrypted, rsa.ToXmlString(true)));
                Assert.ThrowsAny<System.Exception>(() => CryptoUtils.DecryptCombine(encrypted, "CLIENT_RSA_PRIVATE_KEY_PLACEHOLDER"));
            }
        }
    }
}
