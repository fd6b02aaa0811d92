/*
 * Base for key-specific encryptors. A subclass supplies the algorithm in m_algorithm and resolves
 * keys by id or root index, while every Encrypt and Decrypt overload here ends in Common. The
 * overloads chain down by filling in defaults, a random 2-byte salt and version 0 meaning the
 * current level. The string forms wrap the byte forms with UTF-8 and base64.
 */
using TaldaNo.Connector.Core.Encryption;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TaldaNo.Connector.Core.Encryption
{
    public abstract class SymmetricEncryptionHelper
    {
        #region Fields

        protected SymmetricAlgorithm m_algorithm;
        /// <summary>
        /// Common encrypts with this key and replaces it while decrypting when a cipher names
        /// another key id, so a decrypt can change which key later encryptions use.
        /// </summary>
        protected SymmetricKey m_currentKey;

        #endregion Fields

        #region Constructors

        protected SymmetricEncryptionHelper()
        {
        }

        #endregion Constructors

        #region Methods

        public virtual byte[] Decrypt(byte[] cipher)
        {
            return Common.Decrypt(cipher, this);
        }

        public virtual string Decrypt(Stream inputStream, Action<Stream, int> action)
        {
            return Decrypt(inputStream, action, false);
        }

        public virtual string Decrypt(Stream inputStream, Action<Stream, int> action, bool earlyOutKeyId)
        {
            return Common.Decrypt(inputStream, action, earlyOutKeyId, this);
        }

        /// <summary>
        /// Null, empty and text without an encrypted prefix come back unchanged; anything else is
        /// base64-decoded, decrypted and read as UTF-8.
        /// </summary>
        public virtual string Decrypt(string cipher)
        {
            if (string.IsNullOrEmpty(cipher))
                return cipher;

            if (!Formatting.IsEncrypted(cipher))
                return cipher;

            byte[] bytes = Decrypt(Convert.FromBase64String(cipher));
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// The default salt is 2 random bytes; a salt length of 0 gives a null salt and no salt
        /// bytes at all.
        /// </summary>
        public virtual byte[] Encrypt(byte[] plain)
        {
            return Encrypt(plain, 2);
        }

        public virtual byte[] Encrypt(byte[] plain, byte saltLength)
        {
            return Encrypt(plain, Common.GenerateRandomSalt(saltLength));
        }

        public virtual byte[] Encrypt(byte[] plain, byte[] salt)
        {
            return Encrypt(plain, salt, 0);
        }

        public virtual byte[] Encrypt(byte[] plain, byte[] salt, byte forceVersion)
        {
            return Common.Encrypt(plain, salt, forceVersion, this);
        }

        public virtual void Encrypt(Stream outputStream, Action<Stream> action)
        {
            Encrypt(outputStream, action, 2);
        }

        public virtual void Encrypt(Stream outputStream, Action<Stream> action, byte saltLength)
        {
            Encrypt(outputStream, action, Common.GenerateRandomSalt(saltLength));
        }

        public virtual void Encrypt(Stream outputStream, Action<Stream> action, byte[] salt)
        {
            Encrypt(outputStream, action, salt, 0);
        }

        public virtual void Encrypt(Stream outputStream, Action<Stream> action, byte[] salt, byte forceVersion)
        {
            Common.Encrypt(outputStream, action, salt, forceVersion, this);
        }

        public virtual string Encrypt(string plain)
        {
            return Encrypt(plain, 2);
        }

        public virtual string Encrypt(string plain, byte saltLength)
        {
            return Encrypt(plain, Common.GenerateRandomSalt(saltLength));
        }

        public virtual string Encrypt(string plain, byte[] salt)
        {
            return Encrypt(plain, salt, 0);
        }

        /// <summary>
        /// Empty or null plain text is returned as is. A failed byte Encrypt returns null, which
        /// Convert.ToBase64String rejects with ArgumentNullException.
        /// </summary>
        public virtual string Encrypt(string plain, byte[] salt, byte forceVersion)
        {
            if (string.IsNullOrEmpty(plain))
                return plain;

            byte[] data = Encoding.UTF8.GetBytes(plain);
            return Convert.ToBase64String(Encrypt(data, salt, forceVersion));
        }

        /// <summary>
        /// Reads the header only up to the key id, so no key is needed; a null cipher gives null.
        /// </summary>
        public virtual string GetKeyId(byte[] cipher)
        {
            if (cipher == null)
                return null;

            string keyId;
            using (MemoryStream mem = new MemoryStream(cipher))
                keyId = Decrypt(mem, (stream, version) => { }, true);
            return keyId;
        }

        /// <summary>
        /// Signature failures, including a bad version 4 marker or version 5 HMAC, and unknown
        /// versions return the input unchanged; other errors, such as an unknown key id, still
        /// throw.
        /// </summary>
        public virtual byte[] TryDecrypt(byte[] cipher)
        {
            try
            {
                return Decrypt(cipher);
            }
            catch (InvalidEncryptionSignatureException)
            {
                return cipher;
            }
            catch (UnknownEncryptionVersionException)
            {
                return cipher;
            }
        }

        /// <summary>
        /// Also returns the input when it has an encrypted prefix but is not valid base64.
        /// </summary>
        public virtual string TryDecrypt(string cipher)
        {
            try
            {
                return Decrypt(cipher);
            }
            catch (FormatException)
            {
                return cipher;
            }
            catch (InvalidEncryptionSignatureException)
            {
                return cipher;
            }
            catch (UnknownEncryptionVersionException)
            {
                return cipher;
            }
        }

        #endregion Methods

        #region Properties

        public abstract SymmetricKey GetContextKey();

        public abstract SymmetricKey GetKeyById(string id);

        public abstract SymmetricKey GetRootKey();

        /// <summary>
        /// Receives the whole key id, RootIndex: prefix included.
        /// </summary>
        public abstract SymmetricKey GetRootKey(string index);

        internal SymmetricAlgorithm Algorithm
        {
            get { return m_algorithm; }
        }

        internal SymmetricKey Key
        {
            get { return m_currentKey; }
            set { m_currentKey = value; }
        }

        #endregion Properties
    }
}
