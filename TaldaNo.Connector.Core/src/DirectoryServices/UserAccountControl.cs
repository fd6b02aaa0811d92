using System;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Bit flags stored as an int. Bits 0x4, 0x400, 0x4000 and 0x8000 have no member here, so such
    /// bits show up only as raw numbers. For example, a normal account whose password never expires
    /// is 0x200 | 0x10000 = 0x10200 (66048).
    /// </summary>
    [Flags]
    public enum UserAccountControl : int
    {
        /// <summary>
        /// Zero sets no bit. HasFlag(NONE) is true for every value, so test a single flag with
        /// (value &amp; flag) != 0 instead.
        /// </summary>
        NONE = 0x00000000,

        // The login script will be run. (LOGIN_SCRIPT)
        ADS_UF_SCRIPT = 0x00000001,

        // The user account is disabled. (ACCOUNT_DISABLE)
        ADS_UF_ACCOUNTDISABLE = 0x00000002,

        // The home directory is required. (HOME_DIR_REQUIRED)
        ADS_UF_HOMEDIR_REQUIRED = 0x00000008,

        // The account is currently locked out. (LOCKOUT)
        ADS_UF_LOCKOUT = 0x00000010,

        // A password is not required. (PASSWD_NOTREQD)
        ADS_UF_PASSWD_NOREQD = 0x00000020,

        // The user cannot change the password.
        ADS_UF_PASSWD_CANT_CHANGE = 0x00000040,

        // The user can send an encrypted password. (ENCRYPTED_TEXT_PWD_ALLOWED)
        ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED = 0x00000080,

        // This is an account for users whose primary account is in another domain.
        // This account provides user access to this domain, but not to any domain
        // that trusts this domain. Also known as a local user account. (TEMP_DUPLICATE_ACCOUNT)
        ADS_UF_TEMP_DUPLICATE_ACCOUNT = 0x00000100,

        // This is a default account type that represents a typical user. (NORMAL_ACCOUNT)
        ADS_UF_NORMAL_ACCOUNT = 0x00000200,

        // This is a permit to trust account for a system domain that trusts other
        // domains. (INTERDOMAIN_TRUST_ACCOUNT)
        ADS_UF_INTERDOMAIN_TRUST_ACCOUNT = 0x00000800,

        // This is a computer account for a Microsoft Windows workstation.
        // (WORKSTATION_TRUST_ACCOUNT)
        ADS_UF_WORKSTATION_TRUST_ACCOUNT = 0x00001000,

        // This is a computer account for a backup server.
        // (SERVER_TRUST_ACCOUNT)
        ADS_UF_SERVER_TRUST_ACCOUNT = 0x00002000,

        // The password should never expire on the account. (DONT_EXPIRE_PASSWD)
        ADS_UF_DONT_EXPIRE_PASSWD = 0x00010000,

        // Reserved.
        ADS_UF_MNS_LOGON_ACCOUNT = 0x00020000,

        // When this flag is set, it forces the user to log on by using a smart card.
        // (SMARTCARD_REQUIRED)
        ADS_UF_SMARTCARD_REQUIRED = 0x00040000,

        // When this flag is set, the service account (the user or computer account)
        // under which a service runs is trusted for Kerberos delegation. Any such
        // service can impersonate a client requesting the service.
        // (TRUSTED_FOR_DELEGATION)
        ADS_UF_TRUSTED_FOR_DELEGATION = 0x00080000,

        // When this flag is set, the security context of the user is not delegated
        // to a service even if the service account is set as trusted for Kerberos
        // delegation. (NOT_DELEGATED)
        ADS_UF_NOT_DELEGATED = 0x00100000,

        // see: http://www.kerberos.org/software/adminkerberos.pdf
        // Restrict this principal to using DES?
        ADS_UF_USE_DES_KEY_ONLY = 0x00200000,

        // This account does not require Kerberos pre-authentication for
        // logging on. (DONT_REQUIRE_PREAUTH)
        ADS_UF_DONT_REQUIRE_PREAUTH = 0x00400000,

        // see: http://www.kerberos.org/software/adminkerberos.pdf
        ADS_UF_PASSWORD_EXPIRED = 0x00800000,

        // ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION (Kerberos)
        ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION = 0x01000000,
    }
}
