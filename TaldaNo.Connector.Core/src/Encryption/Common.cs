/*
 * Reads and writes the versioned cipher format that every SymmetricEncryptionHelper uses. Encrypt
 * writes a 255 signature byte, the version, the key id string and a salt length, then encrypts the
 * salt, a two-byte marker in version 4, and whatever the caller's action writes; version 5 also
 * places an HMAC-SHA256 of the cipher text in front of it. Decrypt reads that header, dispatches
 * on the version and loads the key through the helper when its cached Key has another id. It then
 * skips the salt and passes the plain stream and the version to the caller's action.
 */
using TaldaNo.Connector.Core.Encryption;
using TaldaNo.Connector.Core.WindowsApi;
using System;
using System.IO;
using System.Security.Cryptography;

namespace TaldaNo.Connector.Core.Encryption
{
    internal static class Common
    {
        #region Constant fields

        /// <summary>
        /// Default level and upper bound for Formatting.CurrentEncryptionLevel; Decrypt reads
        /// versions 1 to 5.
        /// </summary>
        internal const byte HIGHEST_ENCRYPTION_LEVEL_SUPPORTED = 5;

        #endregion Constant fields

        #region Static fields

        /// <summary>
        /// Used only to log failures that Encrypt(byte[]...) swallows.
        /// </summary>
        private static ILogger s_logger = CoreLogger.GetLogger("Cfw2.Data.Encryption.Common");

        #endregion Static fields

        #region Fields

        /// <summary>
        /// Encrypted right after the salt in version 4 and checked by Decrypt_v4 before the
        /// payload.
        /// </summary>
        internal static readonly byte[] ENCRYPTION_WRAPPED_SIGNATURE
            = new byte[] { 222, 173 };   // DEAD
        /// <summary>
        /// Process-wide version that Encrypt uses when no version is forced; Formatting keeps it
        /// within 1 to 5.
        /// </summary>
        internal static byte s_encryptionLevel = HIGHEST_ENCRYPTION_LEVEL_SUPPORTED;

        /// <summary>
        /// Base64 prefixes of the first two cipher bytes for each version, set in the static
        /// constructor and matched by Formatting.IsEncrypted.
        /// </summary>
        internal static string s_encryptedStringHeaderV1;
        internal static string s_encryptedStringHeaderV2;
        internal static string s_encryptedStringHeaderV3;
        internal static string s_encryptedStringHeaderV4;
        internal static string s_encryptedStringHeaderV5;

        #endregion Fields

        #region Constructors

        static Common()
        {
            s_encryptedStringHeaderV1 = EncryptedBase64HeaderWithVersion(1);
            s_encryptedStringHeaderV2 = EncryptedBase64HeaderWithVersion(2);
            s_encryptedStringHeaderV3 = EncryptedBase64HeaderWithVersion(3);
            s_encryptedStringHeaderV4 = EncryptedBase64HeaderWithVersion(4);
            s_encryptedStringHeaderV5 = EncryptedBase64HeaderWithVersion(5);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns the plain bytes of a whole cipher, or null for null. Below version 5 it drops
        /// the four-byte length that Encrypt(byte[]...) writes first, e.g. 10 plain bytes in a
        /// version 3 cipher decrypt to 14 bytes, of which the first 4 are skipped.
        /// </summary>
        internal static byte[] Decrypt(byte[] cipher, SymmetricEncryptionHelper helper)
        {
            if (cipher == null)
                return null;   // Nothing to do. No exceptions.

            byte[] bytes = null;
            // The lambda captures the result because Decrypt(Stream...) returns only the key id.
            using (MemoryStream mem = new MemoryStream(cipher))
                Decrypt(mem, (stream, version) =>
                {
                    using (MemoryStream outMem = new MemoryStream())
                    {
                        // Before level 5 the content is preceded by its length
                        if (version < 5)
                            new BinaryReader(stream).ReadBytes(4);

                        stream.CopyTo(outMem);
                        bytes = outMem.ToArray();
                    }
                }, false, helper);
            return bytes;
        }

        /// <summary>
        /// Checks the signature byte, reads the version and lets that version's reader consume the
        /// rest, returning the header's key id. With earlyOutKeyId the reader returns right after
        /// the key id, with no key lookup or decryption, and action is never called.
        /// </summary>
        internal static string Decrypt(Stream inputStream, Action<Stream, int> action, bool earlyOutKeyId,
            SymmetricEncryptionHelper helper)
        {
            // Left undisposed, since disposing a BinaryReader closes inputStream, which the
            // version readers keep reading.
            BinaryReader reader = new BinaryReader(inputStream);
            byte signature = reader.ReadByte();
            if (signature != Formatting.ENCRYPTION_SIGNATURE_BYTE)
                throw new InvalidEncryptionSignatureException($"Invalid encryption signature ({signature}); " +
                    $"expected ({(byte)255}).");

            byte version = reader.ReadByte();
            // Versions 2 and 3 share one reader; isV2 only changes how many salt bytes are
            // skipped.
            switch (version)
            {
                case 1:
                    return Decrypt_v1(inputStream, action, earlyOutKeyId, helper);
                case 2:
                    return Decrypt_v2_v3(inputStream, action, true, earlyOutKeyId, helper);
                case 3:
                    return Decrypt_v2_v3(inputStream, action, false, earlyOutKeyId, helper);
                case 4:
                    return Decrypt_v4(inputStream, action, earlyOutKeyId, helper);
                case 5:
                    return Decrypt_v5(inputStream, action, earlyOutKeyId, helper);
                default:
                    throw new UnknownEncryptionVersionException("Unknown encryption version: " + version);
            }
        }

        /// <summary>
        /// The version 1 header is only the key id, the cipher follows directly with no salt length
        /// byte, and action gets version 1.
        /// </summary>
        private static string Decrypt_v1(Stream inputStream, Action<Stream, int> action, bool earlyOutKeyId,
            SymmetricEncryptionHelper helper)
        {
            BinaryReader reader = new BinaryReader(inputStream);
            string keyId = reader.ReadString();

            if (earlyOutKeyId)
                return keyId;

            // Reuses the helper's cached key when the ids match. Ids starting with RootIndex: go
            // whole to GetRootKey and all others to GetKeyById. The loaded key stays on the
            // helper, so later Encrypt calls on it use that key.
            if (helper.Key == null || helper.Key.KeyId != keyId)
            {
                if (!keyId.StartsWith("RootIndex:"))
                    helper.Key = helper.GetKeyById(keyId);
                else
                    helper.Key = helper.GetRootKey(keyId);
            }
            using (ICryptoTransform decryptor = helper.Algorithm.CreateDecryptor(helper.Key.Key, helper.Key.IV))
            using (CryptoStream cryptoStream = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read))
                action(cryptoStream, 1);

            return keyId;
        }

        /// <summary>
        /// The header is the key id plus one salt-length byte, and the salt is the first encrypted
        /// data, skipped before action runs. Both versions pass 3 to action, so Decrypt(byte[])
        /// still drops the length prefix.
        /// </summary>
        private static string Decrypt_v2_v3(Stream inputStream, Action<Stream, int> action, bool isV2,
            bool earlyOutKeyId, SymmetricEncryptionHelper helper)
        {
            BinaryReader reader = new BinaryReader(inputStream);
            string keyId = reader.ReadString();

            if (earlyOutKeyId)
                return keyId;

            if (helper.Key == null || helper.Key.KeyId != keyId)
            {
                if (!keyId.StartsWith("RootIndex:"))
                    helper.Key = helper.GetKeyById(keyId);
                else
                    helper.Key = helper.GetRootKey(keyId);
            }

            byte saltLength = reader.ReadByte();
            using (ICryptoTransform decryptor = helper.Algorithm.CreateDecryptor(helper.Key.Key, helper.Key.IV))
            using (CryptoStream cryptoStream = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read))
            {
                BinaryReader cryptoReader = new BinaryReader(cryptoStream);
                // When any salt is stored, version 2 always skips 16 bytes whatever the length
                // byte says, e.g. a stored 2 still skips 16.
                if (saltLength > 0)
                {
                    if (isV2)
                        saltLength = 16;   // Backcompat

                    cryptoReader.ReadBytes(saltLength);
                }

                action(cryptoStream, 3);
            }
            return keyId;
        }

        /// <summary>
        /// Version 4 is the version 3 layout with the two-byte marker right after the salt. A
        /// mismatch throws before the caller's action sees data, and action gets 4.
        /// </summary>
        private static string Decrypt_v4(Stream inputStream, Action<Stream, int> action, bool earlyOutKeyId,
            SymmetricEncryptionHelper helper)
        {
            return Decrypt_v2_v3(inputStream, (stream, version) =>
            {
                byte[] bytes = new BinaryReader(stream).ReadBytes(ENCRYPTION_WRAPPED_SIGNATURE.Length);
                if (!bytes.MemoryEqual(ENCRYPTION_WRAPPED_SIGNATURE))
                    throw new InvalidEncryptionSignatureException("Inner signature mismatch");

                action(stream, 4);
            }, false, earlyOutKeyId, helper);
        }

        /// <summary>
        /// After the key id come the salt length and a 32-byte HMAC-SHA256, keyed with Key.Salt,
        /// over all the cipher text that follows. The rest of the stream is buffered, authenticated
        /// and only then decrypted, so a bad HMAC throws before any plain data reaches the action.
        /// </summary>
        private static string Decrypt_v5(Stream inputStream, Action<Stream, int> decryptedStreamAction,
            bool earlyOutKeyId, SymmetricEncryptionHelper helper)
        {
            BinaryReader reader = new BinaryReader(inputStream);
            string keyId = reader.ReadString();

            if (earlyOutKeyId)
                return keyId;

            if (helper.Key == null || helper.Key.KeyId != keyId)
            {
                if (!keyId.StartsWith("RootIndex:"))
                    helper.Key = helper.GetKeyById(keyId);
                else
                    helper.Key = helper.GetRootKey(keyId);

                // An id the helper cannot resolve throws here.
                if (helper.Key == null)
                    throw new InvalidEncryptionKeyIdException("Unknown key id: " + keyId);
            }

            byte saltLength = reader.ReadByte();
            byte[] signature = reader.ReadBytes(32);
            using (MemoryStream inMem = new MemoryStream())
            {
                inputStream.CopyTo(inMem);
                inMem.Position = 0;

                byte[] locSig = null;
                using (HMACSHA256 hmacEngine = new HMACSHA256(helper.Key.Salt))
                    locSig = hmacEngine.ComputeHash(inMem);

                // A nonzero Interop.MemoryCompare result counts as a mismatch.
                if (Interop.MemoryCompare(locSig, signature) != 0)
                    throw new InvalidEncryptionSignatureException($"Invalid HMAC signature");

                // Rewinds so that decryption reads the same bytes that were authenticated.
                inMem.Position = 0;
                using (ICryptoTransform decryptor = helper.Algorithm.CreateDecryptor(helper.Key.Key, helper.Key.IV))
                using (CryptoStream cryptoStream = new CryptoStream(inMem, decryptor, CryptoStreamMode.Read))
                {
                    BinaryReader cryptoReader = new BinaryReader(cryptoStream);
                    if (saltLength > 0)
                        cryptoReader.ReadBytes(saltLength);

                    decryptedStreamAction(cryptoStream, 5);
                }
            }
            return keyId;
        }

        /// <summary>
        /// Returns the complete cipher for a byte array. When version 3 is forced or the level is
        /// below 5, the data is preceded by its Int32 length, e.g. 10 bytes become 14 before
        /// encryption, which is what Decrypt(byte[]) strips. Null returns null. Any exception,
        /// including an invalid forceVersion, is logged and yields null instead of being thrown.
        /// </summary>
        internal static byte[] Encrypt(byte[] plain, byte[] salt, byte forceVersion,
            SymmetricEncryptionHelper helper)
        {
            if (plain == null)
                return null;   // Nothing to do. No exceptions.

            try
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    Encrypt(memory, stream =>
                    {
                        BinaryWriter writer = new BinaryWriter(stream);
                        if (forceVersion != 0 || s_encryptionLevel < 5)
                            writer.Write(plain.Length);
                        writer.Write(plain, 0, plain.Length);
                        writer.Flush();
                    }, salt, forceVersion, helper);
                    return memory.ToArray();
                }
            }
            catch (Exception ex)
            {
                s_logger.ErrorFormat("Unable to encrypt {0} byte buffer: {1}", plain.Length, ex);
                return null;
            }
        }

        /// <summary>
        /// Only forceVersion 0, meaning the current level, or 3 is accepted. The salt may be null
        /// or up to 255 bytes, since one byte stores its length. helper.Key must already be set
        /// because its KeyId goes into the header.
        /// </summary>
        internal static void Encrypt(Stream outputStream, Action<Stream> action, byte[] salt, byte forceVersion,
            SymmetricEncryptionHelper helper)
        {
            byte version = (forceVersion > 0 ? forceVersion : s_encryptionLevel);
            if (forceVersion > 0 && forceVersion != 3)
                throw new ArgumentException("Encryption: Invalid force version", forceVersion.ToString());

            byte actualSize = 0;
            if (salt != null)
            {
                if (salt.Length > byte.MaxValue)
                {
                    var message = string.Format(
                        "Salt for Encrypt() may not exceed {0} bytes in length ({1}).", byte.MaxValue, salt.Length);

                    throw new ArgumentException(message);
                }
                actualSize = (byte) salt.Length;
            }

            // Arguments are checked before this point, so a bad version or salt leaves
            // outputStream untouched.
            BinaryWriter writer = new BinaryWriter(outputStream);
            writer.Write(Formatting.ENCRYPTION_SIGNATURE_BYTE);     // Signature
            writer.Write(version);       // Version
            writer.Write(helper.Key.KeyId);  // Key used for encryption

            writer.Write(actualSize);   // Salt length
            using (MemoryStream memory = new MemoryStream())
            {
                // The crypto stream leaves memory open so it can still be hashed and copied after
                // the crypto stream is disposed.
                using (ICryptoTransform encryptor = helper.Algorithm.CreateEncryptor(helper.Key.Key, helper.Key.IV))
                using (CryptoStream cryptoStream = new CryptoStream(memory, encryptor, CryptoStreamMode.Write, true))
                {
                    BinaryWriter cryptoWriter = new BinaryWriter(cryptoStream);
                    if (actualSize > 0)
                        cryptoWriter.Write(salt, 0, actualSize);

                    // Have to write this *after* the salt due to legacy support
                    if (version == 4)
                    {
                        cryptoWriter.Write(ENCRYPTION_WRAPPED_SIGNATURE);
                        cryptoWriter.Flush();   // Final block must be last
                    }
                    action(cryptoStream);

                    // The action may already have flushed the final block, and flushing it a
                    // second time throws.
                    if (!cryptoStream.HasFlushedFinalBlock)
                        cryptoStream.FlushFinalBlock();
                }
                memory.Position = 0;

                // The HMAC is written before the cipher text, in the order Decrypt_v5 reads it.
                if (version >= 5)
                {
                    // Encrypt-then-MAC
                    using (HMACSHA256 hmacEngine = new HMACSHA256(helper.Key.Salt))
                        writer.Write(hmacEngine.ComputeHash(memory), 0, 32);
                }
                // ComputeHash read memory to its end, so it is rewound again before the copy.
                memory.Position = 0;

                memory.CopyTo(outputStream);
            }
        }

        /// <summary>
        /// The two bytes 255 and the version encode to four base64 characters ending in one '=',
        /// which is trimmed, e.g. version 5 gives /wU.
        /// </summary>
        internal static string EncryptedBase64HeaderWithVersion(byte version)
        {
            string result;
            using (MemoryStream memory = new MemoryStream())
            {
                var writer = new BinaryWriter(memory);
                writer.Write(Formatting.ENCRYPTION_SIGNATURE_BYTE);
                writer.Write(version);
                writer.Flush();
                result = Convert.ToBase64String(memory.ToArray()).TrimEnd('=');
            }
            return result;
        }

        /// <summary>
        /// Returns null for length 0, which Encrypt stores as salt length 0; otherwise the bytes
        /// come from Random.Instance.
        /// </summary>
        internal static byte[] GenerateRandomSalt(byte length)
        {
            byte[] random = null;
            if (length > 0)
            {
                random = new byte[length];
                Random.Instance.NextBytes(random);
            }
            return random;
        }

        #endregion Methods

        #region Properties

        internal static string EncryptedHeaderV1 { get { return s_encryptedStringHeaderV1; } }
        internal static string EncryptedHeaderV2 { get { return s_encryptedStringHeaderV2; } }
        internal static string EncryptedHeaderV3 { get { return s_encryptedStringHeaderV3; } }
        internal static string EncryptedHeaderV4 { get { return s_encryptedStringHeaderV4; } }
        internal static string EncryptedHeaderV5 { get { return s_encryptedStringHeaderV5; } }

        #endregion Properties
    }
}
