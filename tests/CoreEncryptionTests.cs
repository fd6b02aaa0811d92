/*
 * Exercises SymmetricEncryptionHelper through a test subclass whose keys are computed from their
 * ids. It covers round trips of strings, byte arrays and streams, and decryption that switches to
 * the key named in the ciphertext. It also checks failures on an unknown key id or a changed byte,
 * header detection in Formatting.IsEncrypted, and SafeString holding only ciphertext.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TaldaNo.Connector.Core.Encryption;
using Xunit;

namespace Security.Tests
{
    public class CoreEncryptionTests
    {
        // Keys are derived from their id; "k1" and "k2" are known, any other id is unknown.
        public class TestHelper : SymmetricEncryptionHelper
        {
            private readonly string m_keyId;
            public TestHelper() : this("k1") { }
            /// <summary>
            /// Sets the base's algorithm and current key; the current key is the one named by
            /// keyId.
            /// </summary>
            public TestHelper(string keyId) { m_keyId = keyId; m_algorithm = AlgorithmHelper.GetSymmetric(); m_currentKey = GetContextKey(); }

            private static byte[] Hash(string s) { using (var sha = SHA256.Create()) return sha.ComputeHash(Encoding.UTF8.GetBytes(s)); }
            /// <summary>
            /// Uses SHA-256 of the id and of prefixed ids, so two helpers built for the same id get
            /// identical key, IV and salt. The IV keeps the first 16 of the 32 hash bytes.
            /// </summary>
            private static SymmetricKey Make(string id) =>
                new SymmetricKey { KeyId = id, Key = Hash(id), IV = Hash("iv" + id).Take(16).ToArray(), Salt = Hash("salt" + id) };

            public override SymmetricKey GetContextKey() => Make(m_keyId);
            /// <summary>
            /// Returns null for every id except k1 and k2. The unknown-key test expects that to
            /// surface as InvalidEncryptionKeyIdException.
            /// </summary>
            public override SymmetricKey GetKeyById(string id) => id == "k1" || id == "k2" ? Make(id) : null;
            public override SymmetricKey GetRootKey() => Make("RootIndex:0");
            public override SymmetricKey GetRootKey(string index) => Make(index);
        }

        [Fact]
        public void StringsBytesAndStreamsRoundTrip()
        {
            var helper = new TestHelper("k2");
            string cipher = helper.Encrypt("pässwörd");
            Assert.True(Formatting.IsEncrypted(cipher));
            Assert.Equal("pässwörd", new TestHelper().Decrypt(cipher));   // switches to key k2 by its id
            Assert.Equal("k2", helper.GetKeyId(Convert.FromBase64String(cipher)));

            byte[] plain = { 1, 2, 3, 4, 5 };
            Assert.Equal(plain, helper.Decrypt(helper.Encrypt(plain)));
            Assert.Equal(plain, helper.Decrypt(helper.Encrypt(plain, new byte[] { 9, 9 }, 3)));   // forced v3

            var output = new MemoryStream();
            helper.Encrypt(output, s => s.Write(plain, 0, plain.Length));
            byte[] read = null;
            int version = 0;
            // The callback receives the decrypted stream and the format version, and Decrypt
            // returns the key id read from the ciphertext.
            string keyId = new TestHelper().Decrypt(new MemoryStream(output.ToArray()), (s, v) =>
            {
                var mem = new MemoryStream();
                s.CopyTo(mem);
                read = mem.ToArray();
                version = v;
            });
            Assert.Equal(("k2", 5), (keyId, version));
            Assert.Equal(plain, read);
        }

        [Fact]
        public void UnknownKeyAndTamperedPayloadFail()
        {
            // Encrypting works for any id because GetContextKey builds the key itself; only
            // decryption looks the id up.
            byte[] cipher = new TestHelper("nobody").Encrypt(new byte[] { 1, 2, 3 });
            Assert.Throws<InvalidEncryptionKeyIdException>(() => new TestHelper().Decrypt(cipher));

            cipher = new TestHelper().Encrypt(new byte[] { 1, 2, 3 });
            // Flipping the lowest bit of the last byte must make the signature check fail.
            cipher[cipher.Length - 1] ^= 1;
            Assert.Throws<InvalidEncryptionSignatureException>(() => new TestHelper().Decrypt(cipher));
        }

        [Theory]
        [InlineData("/wUCazE", true)]    // 255, version 5
        [InlineData("/wEsomething", true)]
        [InlineData("/wYAAA", false)]    // version 6 is unknown
        [InlineData("plain text", false)]
        [InlineData(null, false)]
        public void IsEncryptedReadsTheHeader(string text, bool expected)
        {
            Assert.Equal(expected, Formatting.IsEncrypted(text));
        }

        [Fact]
        public void SafeStringKeepsOnlyTheCipher()
        {
            // This is a static setting, so it also holds for later tests in the same process.
            SafeString.EncryptionHelperType = typeof(TestHelper);
            SafeString secret = "top secret";
            Assert.True(Formatting.IsEncrypted(secret.Value));
            Assert.Equal("top secret", secret.Decrypted);
            // Constructing from ciphertext keeps the value unchanged, so both compare equal.
            Assert.Equal(secret, new SafeString(secret.Value));   // an encrypted value is not encrypted twice
        }
    }
}
