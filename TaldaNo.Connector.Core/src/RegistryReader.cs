/*
 * Reads typed settings from the Windows registry under a per-company path built by CreateKeyName,
 * from HKEY_LOCAL_MACHINE, HKEY_CURRENT_USER, or a user's hive under HKEY_USERS chosen by SID. The
 * Policy readers look only in the Software\Policies tree. The regular readers take a policy flag
 * and, when it is set, try that tree first and fall back to the plain key through GetValue. Every
 * typed read ends in a GetObjectOrDefault overload, which returns the caller's default whenever
 * the key or value is missing or has another type. GetRegistryKey is separate: it opens a key in a
 * chosen 32- or 64-bit view through P/Invoke and wraps the handle in a RegistryKey by reflection.
 */
using System;
using System.Security.Principal;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Reflection;

namespace TaldaNo.Connector.Core
{
    //! Static class that wrap access to windows registry
    public static class RegistryReader
    {
        //! Create Registry key name to access to windows registry
        /*!
        \param name the name to access, for example DebuggingLevel
        \param policy Indicates if access to policy or not
        \return the registry key name, for example: Software\{Policy\}<CompanyName>\<Name>
        */
        private static string CreateKeyName(string name, bool policy)
        {
            // The policy segment carries its own trailing backslash, so with policy false the path
            // is Software\<company>\<name> with no empty segment between them.
            return string.Format("Software\\{0}{1}\\{2}",
                (policy ? "Policies\\" : string.Empty),
                TrinidadCommonSettings.COMPANY_NAME, 
                name);
        }

        #region Policy HKEY_LOCAL_MACHINE API
        /// <summary>
        /// Policy readers never fall back to the plain key. A missing key, a missing value or a
        /// value of another registry type all give defval.
        /// </summary>
        public static byte[] GetPolicyMachineBinary(string name, string value, byte[] defval)
        {
            return GetObjectOrDefault<byte[]>(GetPolicyObject(Registry.LocalMachine, name, value, true), defval);
        }

        public static bool GetPolicyMachineBool(string name, string value, bool defval)
        {
            // Booleans must be stored as integer (DWORD) values: 0 reads false and any other
            // number, such as 1 or 5, reads true. A string "true" or a missing value fails the int
            // test and returns defval.
            return GetObjectOrDefault(GetPolicyObject(Registry.LocalMachine, name, value, true), defval, x => x is int, x => (int)x != 0);
        }

        public static int GetPolicyMachineInt(string name, string value, int defval)
        {
            return GetObjectOrDefault<int>(GetPolicyObject(Registry.LocalMachine, name, value, true), defval);
        }

        /// <summary>
        /// Returns the raw value whatever its registry type. Only a missing key or value yields
        /// defval.
        /// </summary>
        public static object GetPolicyMachineObject(string name, string value, object defval)
        {
            object rt = GetPolicyObject(Registry.LocalMachine, name, value, true);
            return rt == null ? defval : rt;
        }

        public static string GetPolicyMachineString(string name, string value, string defval)
        {
            return GetObjectOrDefault<string>(GetPolicyObject(Registry.LocalMachine, name, value, true), defval);
        }
        #endregion

        #region Policy HKEY_CURRENT_USER API
        public static bool GetPolicyUserBool(string name, string value, bool defval)
        {
            return GetObjectOrDefault(GetPolicyObject(Registry.CurrentUser, name, value, true), defval, x => x is int, x => (int)x != 0);
        }

        /// <summary>
        /// Registry.Users holds only loaded user hives, so an unknown SID, or one whose profile is
        /// not loaded, makes OpenSubKey return null and the method returns defval. The SID key is
        /// disposed after the read.
        /// </summary>
        public static bool GetPolicyUserBool(string userSid, string name, string value, bool defval)
        {
            using (RegistryKey basekey = Registry.Users.OpenSubKey(userSid))
            {
                return basekey == null ? defval : GetObjectOrDefault(GetPolicyObject(basekey, name, value, true), defval, x => x is int, x => (int)x != 0);
            }
        }

        public static int GetPolicyUserInt(string name, string value, int defval)
        {
            return GetObjectOrDefault<int>(GetPolicyObject(Registry.CurrentUser, name, value, true), defval);
        }

        public static int GetPolicyUserInt(string userSid, string name, string value, int defval)
        {
            return GetPolicyUserValue(userSid, name, value, defval);
        }

        public static string[] GetPolicyUserMultiString(string name, string value, string[] defval)
        {
            return GetObjectOrDefault<string[]>(GetPolicyObject(Registry.CurrentUser, name, value, true), defval);
        }

        public static string[] GetPolicyUserMultiString(string userSid, string name, string value, string[] defval)
        {
            return GetPolicyUserValue(userSid, name, value, defval);
        }

        public static string GetPolicyUserString(string name, string value, string defval)
        {
            return GetObjectOrDefault<string>(GetPolicyObject(Registry.CurrentUser, name, value, true), defval);
        }

        public static string GetPolicyUserString(string userSid, string name, string value, string defval)
        {
            return GetPolicyUserValue(userSid, name, value, defval);
        }

        /// <summary>
        /// Shared body of the SID overloads. It opens HKEY_USERS\&lt;sid&gt; and reads the policy
        /// path under it, with T inferred from defval, so the stored value must already box to
        /// exactly that type.
        /// </summary>
        private static T GetPolicyUserValue<T>(string userSid, string name, string value, T defval)
        {
            using (RegistryKey basekey = Registry.Users.OpenSubKey(userSid))
            {
                return basekey == null ? defval : GetObjectOrDefault(GetPolicyObject(basekey, name, value, true), defval);
            }
        }
        #endregion

        #region regular public api
        /// <summary>
        /// With policy true, a value in the Policies tree wins and the plain key is only the
        /// fallback; see GetValue for the case where the policy value has the wrong type.
        /// </summary>
        public static byte[] GetMachineBinary(string name, string value, bool policy, byte[] defval)
        {
            return GetObjectOrDefault<byte[]>(GetValue(Registry.LocalMachine, name, value, policy), defval);
        }

        public static bool GetMachineBool(string name, string value, bool policy, bool defval)
        {
            return GetObjectOrDefault(GetValue(Registry.LocalMachine, name, value, policy), defval, x => x is int, x => (int)x != 0);
        }

        public static int GetMachineInt(string name, string value, bool policy, int defval)
        {
            return GetObjectOrDefault<int>(GetValue(Registry.LocalMachine, name, value, policy), defval);
        }

        public static string[] GetMachineMultiString(string name, string value, bool policy, string[] defval)
        {
            return GetObjectOrDefault<string[]>(GetValue(Registry.LocalMachine, name, value, policy), defval);
        }

        public static object GetMachineObject(string name, string value, bool policy, object defval)
        {
            object rt = GetValue(Registry.LocalMachine, name, value, policy);
            return rt == null ? defval : rt;
        }

        public static string GetMachineString(string name, string value, bool policy, string defval)
        {
            return GetObjectOrDefault<string>(GetValue(Registry.LocalMachine, name, value, policy), defval);
        }

        /// <summary>
        /// The fallback works per key, not per value. If the Policies key exists, its subkey names
        /// are returned even when that array is empty, and the plain key is not read. Only when
        /// neither key exists is defval returned.
        /// </summary>
        public static string[] GetMachineSubkeys(string name, bool policy, string[] defval)
        {
            RegistryKey keyTargeted = null;
            if (policy)
            {
                keyTargeted = Registry.LocalMachine.OpenSubKey(CreateKeyName(name, true));
            }

            if (keyTargeted == null)
            {
                keyTargeted = Registry.LocalMachine.OpenSubKey(CreateKeyName(name, false));
            }

            if (keyTargeted == null)
            {
                return defval;
            }

            return keyTargeted.GetSubKeyNames();
        }

        /// <summary>
        /// Opens a key under HKEY_LOCAL_MACHINE in the 64-bit or 32-bit registry view chosen by
        /// type, whatever the bitness of the running process, with query-value access only. Returns
        /// null when the key cannot be opened; the caller owns any key it returns.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
        public static RegistryKey GetRegistryKey(RegistryType type, string keyname)
        {
            RegistryKey rt = null;
            IntPtr parentKeyHandle = IntPtr.Zero;
            int result = NativeMethods.RegOpenKeyEx(new IntPtr(NativeMethods.HKEY_LOCAL_MACHINE), keyname, 0, 
                NativeMethods.KEY_QUERY_VALUE | (type == RegistryType.Key64 ? NativeMethods.KEY_WOW64_64KEY : NativeMethods.KEY_WOW64_32KEY),
                ref parentKeyHandle);
            // A nonzero result is a Win32 error code. The failure is only logged through the Debug
            // extension and the method goes on, with the handle still zero.
            if (result != 0)
            {
                int error = Marshal.GetLastWin32Error();
                new object[] { keyname, type, error }.Debug();
            }

            // The handle is set only when the open succeeds, so this branch is the success path;
            // otherwise rt stays null.
            if (parentKeyHandle != IntPtr.Zero)
            {
                new object[] { keyname, type }.Debug();
                // Wraps the native handle in a RegistryKey through framework constructors found
                // by name (SafeRegistryHandle's is public since .NET 4, RegistryKey's is private).
                // The true argument makes the handle owned, so disposing the returned key closes it.
                Type safeRegHandleType = Type.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
                var safeRegConstrutor = safeRegHandleType.GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, 
                    null,
                    new Type[] { typeof(IntPtr), typeof(bool) }, null);
                object safeHandle = safeRegConstrutor.Invoke(new object[] { parentKeyHandle, true });

                Type winregistryKeyType = Type.GetType("Microsoft.Win32.RegistryKey");
                var winregConstrutor = winregistryKeyType.GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic, 
                    null,
                    new Type[] { safeRegHandleType, typeof(bool) }, null);
                rt = winregConstrutor.Invoke(new object[] { safeHandle, true }) as RegistryKey;
            }

            return rt;
        }

        /// <summary>
        /// Declarations for the single advapi32 call. The root-key constant is passed through new
        /// IntPtr, and exactly one of the two view flags is OR-ed into the access mask.
        /// </summary>
        private static class NativeMethods
        {
            // P/Invoke constants
            public const int HKEY_LOCAL_MACHINE = -2147483646;
            public const int KEY_QUERY_VALUE = 0x0001;
            public const int KEY_WOW64_64KEY = 0x0100;
            public const int KEY_WOW64_32KEY = 0x0200;

            // P/Invoke methods
            [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern int RegOpenKeyEx(IntPtr hKey, string lpSubKey,
                uint ulOptions, int samDesired, ref IntPtr phkResult);
        }

        public static bool GetUserBool(string name, string value, bool policy, bool defval)
        {
            return GetObjectOrDefault(GetValue(Registry.CurrentUser, name, value, policy), defval, x => x is int, x => (int)x != 0);
        }

        public static bool GetUserBool(string userSid, string name, string value, bool policy, bool defval)
        {
            using (RegistryKey basekey = Registry.Users.OpenSubKey(userSid))
            {
                return basekey == null ? defval : GetObjectOrDefault(GetValue(basekey, name, value, policy), defval, x => x is int, x => (int)x != 0);
            }
        }

        public static int GetUserInt(string name, string value, bool policy, int defval)
        {
            return GetObjectOrDefault<int>(GetValue(Registry.CurrentUser, name, value, policy), defval);
        }

        public static int GetUserInt(string userSid, string name, string value, bool policy, int defval)
        {
            return GetUserValue(userSid, name, value, policy, defval);
        }

        public static string[] GetUserMultiString(string name, string value, bool policy, string[] defval)
        {
            return GetObjectOrDefault<string[]>(GetValue(Registry.CurrentUser, name, value, policy), defval);
        }

        public static string[] GetUserMultiString(string userSid, string name, string value, bool policy, string[] defval)
        {
            return GetUserValue(userSid, name, value, policy, defval);
        }

        public static string GetUserString(string name, string value, bool policy, string defval)
        {
            return GetObjectOrDefault<string>(GetValue(Registry.CurrentUser, name, value, policy), defval);
        }

        public static string GetUserString(string userSid, string name, string value, bool policy, string defval)
        {
            return GetUserValue(userSid, name, value, policy, defval);
        }

        /// <summary>
        /// Same as GetPolicyUserValue, but it reads through GetValue, so the policy flag adds the
        /// plain-key fallback under the user's hive.
        /// </summary>
        private static T GetUserValue<T>(string userSid, string name, string value, bool policy, T defval)
        {
            using (RegistryKey basekey = Registry.Users.OpenSubKey(userSid))
            {
                return basekey == null ? defval : GetObjectOrDefault<T>(GetValue(basekey, name, value, policy), defval);
            }
        }

        /// <summary>
        /// Checks only the plain Software\&lt;company&gt;\&lt;name&gt; path, so a key that exists
        /// only under Policies reports false.
        /// </summary>
        public static bool MachineKeyExists(string name)
        {
            string fullKeyName = CreateKeyName(name, false);
            using (RegistryKey targeted = Registry.LocalMachine.OpenSubKey(fullKeyName))
            {
                return targeted != null;
            }
        }

        /// <summary>
        /// Falls back only on null. Example: if the policy key holds the string "1" and the plain
        /// key holds DWORD 1, an int read gets the string, which GetObjectOrDefault rejects, so the
        /// result is defval and not 1.
        /// </summary>
        private static object GetValue(RegistryKey basekey, string name, string value, bool policy)
        {
            object rt = null;
            if (policy)
                rt = GetPolicyObject(basekey, name, value, true);
            if (rt == null)
                rt = GetPolicyObject(basekey, name, value, false);
            return rt;
        }
        #endregion

        /// <summary>
        /// With policy false this reads the plain path. OpenSubKey(string) opens the key read-only,
        /// and it is disposed right after GetValue; a missing key or value returns null.
        /// </summary>
        public static object GetPolicyObject(RegistryKey basekey, string name, string value, bool policy)
        {
            using (RegistryKey targeted = basekey.OpenSubKey(CreateKeyName(name, policy)))
            {
                return (targeted != null) ? targeted.GetValue(value) : null;
            }
        }

        #region object retriever
        /// <summary>
        /// The type test matches the boxed type exactly. A DWORD boxes as int, a QWORD as long and
        /// REG_SZ as string, so reading an int from a QWORD or string value, or from null, returns
        /// defval.
        /// </summary>
        private static T GetObjectOrDefault<T>(object value, T defval)
        {
            return (value is T) ? (T)value : defval;
        }

        /// <summary>
        /// Casts whatever passes the predicate, so the predicate must ensure the value really is a
        /// T or the cast throws.
        /// </summary>
        private static T GetObjectOrDefault<T>(object value, T defval, Predicate<object> predicate)
        {
            return predicate(value) ? (T)value : defval;
        }

        /// <summary>
        /// Used by the bool readers: the predicate checks the stored type and func converts it. A
        /// null value never reaches func, because null is int is false.
        /// </summary>
        private static T GetObjectOrDefault<T>(object value, T defval, Predicate<object> predicate, Func<object, T> func)
        {
            return predicate(value) ? func(value) : defval;
        }
        #endregion
    }
}
