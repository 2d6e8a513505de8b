using System.Security.Cryptography;
using System.Text;
using SM_Core;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    public class DebugTests
    {
        private static readonly byte[] sm_data = Encoding.UTF8.GetBytes("{\"uid\":42,\"score\":1200}");

        public DebugTests()
        {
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
                changed[3] ^= 1;
                Assert.False(CryptoUtils.VerifySign(changed, signature, rsa.ToXmlString(false)));
            }
        }

        [Fact]
        public void PlaceholderPrivateKeySignsNothingAndTheMakersKeyRejectsIt()
        {
            byte[] signature = IGCryptoUtils.SignData(sm_data, IGCryptoUtils.DataType.ClientToServer);

            Assert.Empty(signature);
            Assert.False(IGCryptoUtils.VerifySign(sm_data, signature, IGCryptoUtils.DataType.ServerAnswer));
        }

        [Fact]
        public void BalanceSignedWithAnotherKeyFailsTheMakersPublicKey()
        {
            using (RSA rsa = RSA.Create(1024))
            {
                byte[] signature = IGCryptoUtils.SignData(sm_data, IGCryptoUtils.DataType.Balance, rsa.ToXmlString(true));

                Assert.True(CryptoUtils.VerifySign(sm_data, signature, rsa.ToXmlString(false)));
                Assert.False(IGCryptoUtils.VerifySign(sm_data, signature, IGCryptoUtils.DataType.Balance));
            }
        }

        [Fact]
        public void SaveFileEncryptionRoundTripsAndRejectsAChangedFile()
        {
            byte[] encrypted = IGCryptoUtils.Encrypt(sm_data, IGCryptoUtils.DataType.SaveFile);

            Assert.NotEqual(sm_data, encrypted);
            Assert.Equal(sm_data, IGCryptoUtils.Decrypt(encrypted, IGCryptoUtils.DataType.SaveFile));

            // Changes the padding byte of the last block through the block before it.
            encrypted[encrypted.Length - 17] ^= 0x5a;
            Assert.ThrowsAny<System.Exception>(() => IGCryptoUtils.Decrypt(encrypted, IGCryptoUtils.DataType.SaveFile));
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
