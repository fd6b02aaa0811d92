/*
 * Holds a string in its encrypted text form. Constructors encrypt plain input through a
 * per-instance SymmetricEncryptionHelper, and Decrypted turns it back on demand. Null, empty or
 * already-prefixed input is stored without encrypting, with null and empty becoming string.Empty.
 * The copy and deserialization constructors take the stored text as it is. Equality, hashing,
 * Length, ToString, ToCharArray and the conversion to string all work on the encrypted text.
 */
using TaldaNo.Connector.Core.Encryption;
using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.Encryption
{
    [Serializable]
    public sealed class SafeString : IEquatable<SafeString>, ICloneable, ISerializable
    {
        #region Fields

        /// <summary>
        /// Created on first Encrypt or Decrypt from EncryptionHelperType, which must by then name a
        /// concrete helper with a parameterless constructor; the false flag makes this Lazy not
        /// thread-safe.
        /// </summary>
        private Lazy<SymmetricEncryptionHelper> m_encryptor;

        #endregion Fields

        #region Constructors

        public SafeString()
        {
            m_encryptor = new Lazy<SymmetricEncryptionHelper>(() =>
                (SymmetricEncryptionHelper)Activator.CreateInstance(EncryptionHelperType), false);
            Value = string.Empty;
        }

        public SafeString(string arg)
        {
            m_encryptor = new Lazy<SymmetricEncryptionHelper>(() =>
                (SymmetricEncryptionHelper)Activator.CreateInstance(EncryptionHelperType), false);
            Value = Encrypt(arg);
        }

        public SafeString(char[] args)
        {
            m_encryptor = new Lazy<SymmetricEncryptionHelper>(() =>
                (SymmetricEncryptionHelper)Activator.CreateInstance(EncryptionHelperType), false);
            Value = Encrypt(string.Join<char>("", args));
        }

        public SafeString(params string[] args)
        {
            m_encryptor = new Lazy<SymmetricEncryptionHelper>(() =>
                (SymmetricEncryptionHelper)Activator.CreateInstance(EncryptionHelperType), false);
            Value = Encrypt(string.Join("", args));
        }

        /// <summary>
        /// Copies the stored encrypted text without decrypting or re-encrypting it; null gives an
        /// empty value.
        /// </summary>
        public SafeString(SafeString arg)
        {
            m_encryptor = new Lazy<SymmetricEncryptionHelper>(() =>
                (SymmetricEncryptionHelper)Activator.CreateInstance(EncryptionHelperType), false);
            Value = arg != null ? arg.Value : string.Empty;
        }

        public SafeString(SerializationInfo info, StreamingContext context)
        {
            m_encryptor = new Lazy<SymmetricEncryptionHelper>(() =>
                (SymmetricEncryptionHelper) Activator.CreateInstance(EncryptionHelperType), false);
            Value = info != null ? info.GetString("Value") : string.Empty;
        }

        #endregion Constructors

        #region Operators

        /// <summary>
        /// Yields the encrypted text, not the plain value, which Decrypted gives; null maps to
        /// null.
        /// </summary>
        public static implicit operator string(SafeString s)
        {
            if (s == null)
                return null;
            return s.Value;
        }

        public static implicit operator SafeString(string s)
        {
            return new SafeString(s);
        }

        #endregion Operators

        #region Methods

        public object Clone()
        {
            return new SafeString(this);
        }

        private string Decrypt()
        {
            if (string.IsNullOrEmpty(Value))
                return string.Empty;

            return Encryptor.Decrypt(Value);
        }

        /// <summary>
        /// IsEncrypted looks only at the prefix, so plain text that happens to begin like a cipher
        /// header is stored unencrypted.
        /// </summary>
        private string Encrypt(string arg)
        {
            if (string.IsNullOrEmpty(arg))
                return string.Empty;

            if (Formatting.IsEncrypted(arg))
                return arg;

            return Encryptor.Encrypt(arg);
        }

        /// <summary>
        /// Compares encrypted text, so two instances made from the same plain text usually differ,
        /// because the helper's default string Encrypt adds a fresh 2-byte random salt.
        /// </summary>
        public bool Equals(SafeString s)
        {
            return (!ReferenceEquals(s, null) && Value == s.Value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (obj == null || GetType() != obj.GetType())
                return false;

            return Equals((SafeString) obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
                info.AddValue("Value", Value);
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Value);
        }

        public char[] ToCharArray()
        {
            return Value.ToCharArray();
        }

        public override string ToString()
        {
            return Value;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Uses the helper's Decrypt, which returns text without an encrypted prefix unchanged.
        /// </summary>
        public string Decrypted
        {
            get { return Decrypt(); }
        }

        public static Type EncryptionHelperType { get; set; }

        private SymmetricEncryptionHelper Encryptor
        {
            get { return m_encryptor.Value; }
        }

        /// <summary>
        /// Length of the encrypted text, not of the plain value.
        /// </summary>
        public int Length
        {
            get { return Value.Length; }
        }

        public string Value { get; private set; }

        #endregion Properties
    }
}
