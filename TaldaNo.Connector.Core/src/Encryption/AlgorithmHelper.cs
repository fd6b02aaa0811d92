using System.Security.Cryptography;
using TaldaNo.Connector.Core.Utilities;

namespace TaldaNo.Connector.Core.Encryption
{
    /// <summary>
    /// Provides methods to get cryptographic algorithms and to check whether the machine is using FIPS.
    /// </summary>
    public static class AlgorithmHelper
    {
        private const string REGPATH_FIPS = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
        private const string REGKEY_FIPSENABLED = "Enabled";

        /// <summary>
        /// If FIPS is enabled, returns true.
        /// </summary>
        public static bool FipsEnabled
        {
            // The registry value is read on every access, so a policy change shows without
            // restarting.
            get
            {
                var regValue = RegUtils.GetDwordRegKey(REGPATH_FIPS, REGKEY_FIPSENABLED, false);
                if (!regValue.HasValue)
                {
                    // A missing value counts as FIPS disabled.
                    return false;
                }
                else
                {
                    // Only exactly 1 means enabled; any other number counts as off.
                    return regValue.Value == 1;
                }                
            }
        }

        /// <summary>
        /// Returns a new MD5 hash algorithm.
        /// </summary>
        /// <returns></returns>
        public static HashAlgorithm GetMD5()
        {
            // Each call returns a new instance that the caller owns and must dispose.
            return new MD5CryptoServiceProvider();
        }

        public static HashAlgorithm GetSha1()
        {
            return new SHA1CryptoServiceProvider();
        }

        public static HashAlgorithm GetSha256()
        {
            return new SHA256CryptoServiceProvider();
        }

        public static HashAlgorithm GetSha512()
        {
            return new SHA512CryptoServiceProvider();
        }

        public static SymmetricAlgorithm GetSymmetric()
        {
            // Returns the CSP-backed AES implementation with its default key size and mode.
            return new AesCryptoServiceProvider();
        }
    }
}
