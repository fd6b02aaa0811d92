/*
 * Key material for one key: Key and IV feed the cipher, Salt keys the version 5 HMAC, and KeyId
 * goes into each cipher header.
 */
using TaldaNo.Connector.Core.Encryption;

namespace TaldaNo.Connector.Core.Encryption
{
    public class SymmetricKey
    {
        #region Constructors

        public SymmetricKey()
        {
        }

        #endregion Constructors

        #region Properties

        public byte[] IV { get; set; }

        public byte[] Key { get; set; }

        public string KeyId { get; set; }

        public byte[] Salt { get; set; }

        #endregion Properties
    }
}
