/*
 * Public face of the cipher format: the signature byte, the process-wide encryption level kept in
 * Common, and a check for encrypted base64 text.
 */
using TaldaNo.Connector.Core.Encryption;

namespace TaldaNo.Connector.Core.Encryption
{
    public static class Formatting
    {
        #region Constant fields

        public const byte ENCRYPTION_SIGNATURE_BYTE = 255;

        #endregion Constant fields

        #region Properties

        public static byte CurrentEncryptionLevel
        {
            get
            {
                return Common.s_encryptionLevel;
            }

            // Values outside 1 to 5 are ignored, e.g. setting 0 or 6 keeps the previous level.
            set
            {
                Common.s_encryptionLevel = (value > Common.HIGHEST_ENCRYPTION_LEVEL_SUPPORTED) ||
                    (value <= 0) ? Common.s_encryptionLevel : value;
            }
        }

        public static byte MaximumEncryptionLevel
        {
            get
            {
                return Common.HIGHEST_ENCRYPTION_LEVEL_SUPPORTED;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Matches each version's three-character prefix. Because the third character also holds
        /// the top two bits of the cipher's third byte, where the key id length starts, a cipher is
        /// recognized only when that byte is below 64.
        /// </summary>
        public static bool IsEncrypted(string cipher)
        {
            if (cipher == null)
                return false;

            return (cipher.StartsWith(Common.EncryptedHeaderV1) || cipher.StartsWith(Common.EncryptedHeaderV2) ||
                cipher.StartsWith(Common.EncryptedHeaderV3) || cipher.StartsWith(Common.EncryptedHeaderV4) ||
                cipher.StartsWith(Common.EncryptedHeaderV5));
        }

        #endregion Methods
    }
}
