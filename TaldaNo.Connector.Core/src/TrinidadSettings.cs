namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// Product settings read from the machine registry (policy key first, then the plain key,
    /// under Software\[Policies\]TaldaNo\Settings).
    /// </summary>
    public static class TrinidadSettings
    {
        private const string KEY_SETTINGS = "Settings";
        private const string VALUE_ENCRYPT_DATA = "EncryptData";

        private static bool? m_encryptData;

        /// <summary>
        /// Whether directory connections that are not anonymous are signed and sealed (encrypted).
        /// Read once from the DWORD value EncryptData (nonzero is on); off when the value is
        /// missing. Setting it overrides the registry for the rest of the process.
        /// </summary>
        public static bool EncryptData
        {
            get
            {
                if (!m_encryptData.HasValue)
                {
                    m_encryptData = RegistryReader.GetMachineBool(KEY_SETTINGS, VALUE_ENCRYPT_DATA, true, false);
                }
                return m_encryptData.Value;
            }
            set
            {
                m_encryptData = value;
            }
        }
    }
}
