using Microsoft.Win32;

namespace TaldaNo.Connector.Core.Utilities
{
    public static class RegUtils
    {
        /// <summary>
        /// Reads a DWORD under HKEY_LOCAL_MACHINE\path from the 32-bit or the 64-bit view; null when
        /// the key or the value is missing or the value is no DWORD.
        /// </summary>
        public static int? GetDwordRegKey(string path, string value, bool use32BitView)
        {
            using (RegistryKey key = RegistryReader.GetRegistryKey(use32BitView ? RegistryType.Key32 : RegistryType.Key64, path))
            {
                return key?.GetValue(value) as int?;
            }
        }
    }
}
