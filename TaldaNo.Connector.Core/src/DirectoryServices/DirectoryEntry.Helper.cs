/*
 * Static helpers wrap System.DirectoryServices reads, writes, binds and moves for directory
 * objects, with most methods taking a DirectoryEntry or a SearchResult. Every call runs inside a
 * COMException guard: DirectoryObject.HandleComException decides whether the error is rethrown or
 * swallowed, and a swallowed error makes the method return its default (null, zero, Guid.Empty,
 * MinValue or an empty array). DirectoryEntry getters load a missing attribute with RefreshCache
 * before reading. SearchResult getters read only what the search already returned. Setters change
 * only the local property cache, so callers must call Commit afterwards to write the changes.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    public static class DirectoryEntryHelper
    {
        /// <summary>
        /// Checks that every named attribute appears in the entry's AllowedAttributes list, using a
        /// case-sensitive ordinal match. Passing no attributes yields true. An empty allowed list
        /// yields false as soon as any attribute is named.
        /// </summary>
        public static bool CanRead(DirectoryEntry deObject, params AttributeType[] attrs)
        {
            bool canRead = true;

            string[] allowedAttributes = DirectoryEntryHelper.GetStringArrayProperty(deObject, AttributeType.AllowedAttributes);
            if (allowedAttributes != null)
            {
                foreach (AttributeType attr in attrs)
                {
                    // The first missing attribute sets the result to false and ends the loop.
                    canRead = Array.Exists<string>(allowedAttributes, attr.AttributeName.Equals);
                    if (!canRead) break;
                }
            }

            return canRead;
        }
        /// <summary>
        /// Same check as the DirectoryEntry overload, but only sees AllowedAttributes if the search
        /// loaded it. Otherwise the list is empty.
        /// </summary>
        public static bool CanRead(SearchResult deObject, params AttributeType[] attrs)
        {
            bool canRead = true;

            string[] allowedAttributes = DirectoryEntryHelper.GetStringArrayProperty(deObject, AttributeType.AllowedAttributes);
            if (allowedAttributes != null)
            {
                foreach (AttributeType attr in attrs)
                {
                    canRead = Array.Exists<string>(allowedAttributes, attr.AttributeName.Equals);
                    if (!canRead) break;
                }
            }

            return canRead;
        }
        /// <summary>
        /// Same matching as CanRead, but against AllowedAttributesEffective, the list of attributes
        /// the bound identity may actually modify.
        /// </summary>
        public static bool CanWrite(DirectoryEntry deObject, params AttributeType[] attrs)
        {
            bool canWrite = true;

            string[] allowedAttributes = DirectoryEntryHelper.GetStringArrayProperty(deObject, AttributeType.AllowedAttributesEffective);
            if (allowedAttributes != null)
            {
                foreach (AttributeType attr in attrs)
                {
                    canWrite = Array.Exists<string>(allowedAttributes, attr.AttributeName.Equals);
                    if (!canWrite) break;
                }
            }

            return canWrite;
        }
        public static bool CanWrite(SearchResult deObject, params AttributeType[] attrs)
        {
            bool canWrite = true;

            string[] allowedAttributes = DirectoryEntryHelper.GetStringArrayProperty(deObject, AttributeType.AllowedAttributesEffective);
            if (allowedAttributes != null)
            {
                foreach (AttributeType attr in attrs)
                {
                    canWrite = Array.Exists<string>(allowedAttributes, attr.AttributeName.Equals);
                    if (!canWrite) break;
                }
            }

            return canWrite;
        }
        /// <summary>
        /// Restricting SecurityMasks to the DACL means only the DACL part of the security
        /// descriptor is written. Owner and SACL are left out, since writing those needs more
        /// privilege.
        /// </summary>
        public static void Commit(DirectoryEntry de)
        {
            try
            {
                de.Options.SecurityMasks = SecurityMasks.Dacl;
                de.CommitChanges();
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
        }
        /// <summary>
        /// Builds the relative name as "&lt;rdn attribute&gt;=&lt;encoded name&gt;", e.g. "CN="
        /// plus EncodeDN's result for the name. The new child exists only locally until it is
        /// committed. The method returns null if a COM error is swallowed.
        /// </summary>
        public static DirectoryEntry CreateChild(DirectoryEntry parent, string name, ClassType classType)
        {
            DirectoryEntry child = null;
            try
            {
                string data = DirectoryObject.EncodeDN(name);
                string relativeName = String.Format(CultureInfo.InvariantCulture, "{0}={1}", classType.RdnAttribute.AttributeName, data);

                child = parent.Children.Add(relativeName, classType.Name);
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return child;
        }
        /// <summary>
        /// Uses the same relative-name rule as CreateChild. When Children.Find fails to locate the
        /// child it raises a COM error, so a swallowed error returns null.
        /// </summary>
        public static DirectoryEntry GetChild(DirectoryEntry parent, string name, ClassType classType)
        {
            DirectoryEntry child = null;
            try
            {
                string data = DirectoryObject.EncodeDN(name);
                string relativeName = String.Format(CultureInfo.InvariantCulture, "{0}={1}", classType.RdnAttribute.AttributeName, data);

                child = parent.Children.Find(relativeName, classType.Name);
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return child;
        }
        /// <summary>
        /// Takes the last objectClass value, which in Active Directory is the most derived class.
        /// The method throws UnknownClassException when objectClass is empty or that value maps to
        /// no known ClassType.
        /// </summary>
        public static ClassType GetClassType(DirectoryEntry dsObject)
        {
            ClassType classType = ClassType.Unknown;

            string[] classList = DirectoryEntryHelper.GetStringArrayProperty(dsObject, AttributeType.ObjectClass);
            if (classList != null && classList.Length > 0)
                classType = ClassType.Get(classList[classList.Length - 1]);

            if (classType == ClassType.Unknown) throw new UnknownClassException();

            return classType;
        }
        /// <summary>
        /// Returns DateTime.MinValue when a swallowed COM error occurs.
        /// </summary>
        public static DateTime GetDateTimeProperty(DirectoryEntry de, AttributeType attr)
        {
            DateTime dateTime = DateTime.MinValue;
            try
            {
                // The RefreshCache call fetches only this attribute, and only if it is not already
                // cached, which avoids a round trip per call.
                if (!de.Properties.Contains(attr.AttributeName))
                    de.RefreshCache(new string[] { attr.AttributeName });

                if (attr.NativeType == typeof(DateTime))
                {
                    // Attributes with a native DateTime type are unboxed directly and converted to
                    // local time.
                    dateTime = (DateTime)de.Properties[attr.AttributeName].Value;
                    dateTime = dateTime.ToLocalTime();
                }
                else
                {
                    // Other values are parsed as strings in the current culture. AssumeUniversal
                    // treats the text as UTC and returns local time. With NoCurrentDateDefault, a
                    // time-only string gets date 0001-01-01. A null or unparsable value throws
                    // InvalidCastException, which the COM handler does not catch.
                    if (!DateTime.TryParse(de.Properties[attr.AttributeName].Value as string, CultureInfo.CurrentCulture,
                        DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite |
                        DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.AssumeUniversal, out dateTime))
                        throw new InvalidCastException();
                }
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return dateTime;
        }

        /// <summary>
        /// All public overloads pass a constructor lambda to the private factory below, so the
        /// encryption rule applies to every bind made through this class.
        /// </summary>
        public static DirectoryEntry GetDirectoryEntry()
        {
            return GetDirectoryEntry(() => { return new DirectoryEntry(); });
        }
        public static DirectoryEntry GetDirectoryEntry(object adsObject)
        {
            return GetDirectoryEntry(() => { return new DirectoryEntry(adsObject); });
        }
        public static DirectoryEntry GetDirectoryEntry(string path)
        {
            return GetDirectoryEntry(() => { return new DirectoryEntry(path); });
        }
        public static DirectoryEntry GetDirectoryEntry(string path, string userName, string password)
        {
            return GetDirectoryEntry(() => { return new DirectoryEntry(path, userName, password); });
        }
        public static DirectoryEntry GetDirectoryEntry(string path, string userName, string password, AuthenticationTypes authenticationType)
        {
            return GetDirectoryEntry(() => { return new DirectoryEntry(path, userName, password, authenticationType); });
        }

        private static DirectoryEntry GetDirectoryEntry(Func<DirectoryEntry> getEntryFunc)
        {
            DirectoryEntry de = getEntryFunc();
            // When TrinidadSettings.EncryptData is on, Secure and Sealing are added to the bind
            // flags. Anonymous binds are left unchanged.
            if (TrinidadSettings.EncryptData && ((de.AuthenticationType & AuthenticationTypes.Anonymous) == 0))
                de.AuthenticationType |= AuthenticationTypes.Secure | AuthenticationTypes.Sealing;
            return de;
        }

        /// <summary>
        /// Prefers the canonical name's domain and falls back to the distinguished name's,
        /// returning null if both are empty. Both attributes are read up front, so this may cost
        /// two cache refreshes.
        /// </summary>
        public static string GetDomain(DirectoryEntry de)
        {
            string canonicalName = GetStringProperty(de, AttributeType.CanonicalName);
            string dn = DirectoryEntryHelper.GetStringProperty(de, AttributeType.DistinguishedName);

            if (!string.IsNullOrEmpty(canonicalName))
                return CanonicalName.Get(canonicalName).Domain;
            else if (!string.IsNullOrEmpty(dn))
                return DistinguishedName.Get(dn).Domain;
            else
                return null;
        }
        /// <summary>
        /// Works like the DirectoryEntry overload, but returns null unless the search loaded one of
        /// the two attributes.
        /// </summary>
        public static string GetDomain(SearchResult result)
        {
            string canonicalName = DirectoryEntryHelper.GetStringProperty(result, AttributeType.CanonicalName);
            string dn = DirectoryEntryHelper.GetStringProperty(result, AttributeType.DistinguishedName);

            if (!String.IsNullOrEmpty(canonicalName))
                return CanonicalName.Get(canonicalName).Domain;
            else if (!String.IsNullOrEmpty(dn))
                return DistinguishedName.Get(dn).Domain;
            else
                return null;
        }
        /// <summary>
        /// Reads a binary attribute as a Guid. A null value gives Guid.Empty. A non-byte[] value
        /// throws InvalidCastException, and an array that is not 16 bytes makes the Guid
        /// constructor throw.
        /// </summary>
        public static Guid GetGuidProperty(DirectoryEntry de, AttributeType attr)
        {
            Guid guid = Guid.Empty;
            try
            {
                if (!de.Properties.Contains(attr.AttributeName))
                    de.RefreshCache(new string[] { attr.AttributeName });

                byte[] guidManagedArray = (byte[])de.Properties[attr.AttributeName].Value;
                guid = (guidManagedArray != null) ? new Guid(guidManagedArray) : Guid.Empty;
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return guid;
        }
        /// <summary>
        /// Reads only the first value the search returned. A missing attribute gives Guid.Empty
        /// without contacting the directory.
        /// </summary>
        public static Guid GetGuidProperty(SearchResult result, AttributeType attr)
        {
            Guid guid = Guid.Empty;
            try
            {
                if (result.Properties[attr.AttributeName].Count > 0)
                {
                    byte[] guidManagedArray = (byte[])result.Properties[attr.AttributeName][0];
                    guid = (guidManagedArray != null) ? new Guid(guidManagedArray) : Guid.Empty;
                }
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return guid;
        }
        /// <summary>
        /// The value must be a boxed int. A missing value makes the unboxing throw, and another
        /// type throws InvalidCastException.
        /// </summary>
        public static int GetIntProperty(DirectoryEntry de, AttributeType attr)
        {
            int value = 0;
            try
            {
                if (!de.Properties.Contains(attr.AttributeName))
                    de.RefreshCache(new string[] { attr.AttributeName });

                value = (int)de.Properties[attr.AttributeName].Value;
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return value;
        }
        /// <summary>
        /// Large integers arrive as a COM object with two 32-bit halves. Anything else throws
        /// InvalidCastException.
        /// </summary>
        public static long GetLongProperty(DirectoryEntry de, AttributeType attr)
        {
            long value = 0;

            try
            {
                if (!de.Properties.Contains(attr.AttributeName))
                    de.RefreshCache(new string[] { attr.AttributeName });

                IADsLargeInteger li = de.Properties[attr.AttributeName].Value as IADsLargeInteger;
                if (li == null)
                    throw new InvalidCastException();

                // The low half is cast to uint so it is not sign-extended. For example, HighPart 1
                // and LowPart -1 give (1 << 32) | 0xFFFFFFFF = 8589934591. Without the cast, -1
                // would spread ones over the high half and the result would be -1.
                value = ((long)li.HighPart << 32) | (uint)li.LowPart;
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return value;
        }
        /// <summary>
        /// Builds a SecurityIdentifier from the binary value starting at offset 0. A null value
        /// returns null.
        /// </summary>
        public static SecurityIdentifier GetSidProperty(DirectoryEntry de, AttributeType attr)
        {
            SecurityIdentifier sid = null;
            try
            {
                if (!de.Properties.Contains(attr.AttributeName))
                    de.RefreshCache(new string[] { attr.AttributeName });

                byte[] sidArray = (byte[])de.Properties[attr.AttributeName].Value;
                sid = (sidArray != null) ? new SecurityIdentifier(sidArray, 0) : null;
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return sid;
        }
        /// <summary>
        /// Uses the first value from the search. A missing attribute returns null.
        /// </summary>
        public static SecurityIdentifier GetSidProperty(SearchResult result, AttributeType attr)
        {
            SecurityIdentifier sid = null;
            try
            {
                if (result.Properties[attr.AttributeName].Count > 0)
                {
                    byte[] sidArray = (byte[])result.Properties[attr.AttributeName][0];
                    sid = (sidArray != null) ? new SecurityIdentifier(sidArray, 0) : null;
                }
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return sid;
        }
        /// <summary>
        /// The result is never null: a missing attribute yields an empty array. A multi-valued
        /// attribute comes back as object[], while a single value comes back as a scalar and
        /// becomes a one-element array. Each value is turned into text with ToString.
        /// </summary>
        public static string[] GetStringArrayProperty(DirectoryEntry de, AttributeType attr)
        {
            List<string> valueList = new List<string>();
            try
            {
                if (!de.Properties.Contains(attr.AttributeName))
                    de.RefreshCache(new string[] { attr.AttributeName });

                object[] values = de.Properties[attr.AttributeName].Value as object[];
                if (values == null)
                {
                    object value = de.Properties[attr.AttributeName].Value;
                    if (value != null)
                        valueList.Add(value.ToString());
                }
                else
                {
                    Array.ForEach(values, delegate(object obj) { valueList.Add(obj.ToString()); });
                }
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return valueList.ToArray();
        }
        /// <summary>
        /// Each value is cast to string in the loop, so non-string values such as byte arrays throw
        /// InvalidCastException.
        /// </summary>
        public static string[] GetStringArrayProperty(SearchResult result, AttributeType attr)
        {
            List<string> valueList = new List<string>();
            try
            {
                if (result.Properties[attr.AttributeName].Count > 0)
                {
                    foreach (string value in result.Properties[attr.AttributeName])
                        valueList.Add(value);
                }
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return valueList.ToArray();
        }
        /// <summary>
        /// Returns null when the attribute has no value. For a multi-valued attribute, Value is an
        /// array, so ToString yields its type name rather than the values.
        /// </summary>
        public static string GetStringProperty(DirectoryEntry de, AttributeType attr)
        {
            string value = null;
            try
            {
                if (!de.Properties.Contains(attr.AttributeName))
                    de.RefreshCache(new string[] { attr.AttributeName });

                object newValue = de.Properties[attr.AttributeName].Value;
                value = (newValue != null) ? newValue.ToString() : null;
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return value;
        }
        /// <summary>
        /// Returns the first value's text, or null if the search did not load the attribute.
        /// </summary>
        public static string GetStringProperty(SearchResult result, AttributeType attr)
        {
            string value = null;
            try
            {
                if (result.Properties[attr.AttributeName].Count > 0)
                {
                    object newValue = result.Properties[attr.AttributeName][0];
                    value = (newValue != null) ? newValue.ToString() : null;
                }
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return value;
        }
        /// <summary>
        /// After the move, CommitChanges writes any property changes still pending on the moved
        /// entry.
        /// </summary>
        public static void MoveTo(DirectoryEntry dsObject, DirectoryEntry dsParent)
        {
            try
            {
                dsObject.MoveTo(dsParent);
                dsObject.CommitChanges();
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
        }
        /// <summary>
        /// Loads all the named attributes in one call. Later DirectoryEntry getters find them
        /// cached and skip their own refresh.
        /// </summary>
        public static void RefreshCache(DirectoryEntry de, params AttributeType[] attrs)
        {
            string[] propertyNames = Array.ConvertAll<AttributeType, string>(attrs, delegate(AttributeType attr) { return attr.AttributeName; });
            try
            {
                de.RefreshCache(propertyNames);
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
        }
        /// <summary>
        /// Renames only when the current RDN differs from "&lt;rdn attribute&gt;=&lt;name&gt;",
        /// comparing case-insensitively with the invariant culture. Unlike CreateChild, the name is
        /// used without EncodeDN, so any escaping must already be done. The same entry object is
        /// returned in every case.
        /// </summary>
        public static DirectoryEntry Rename(DirectoryEntry dsObject, string name)
        {
            DirectoryEntry renamedDE = dsObject;
            try
            {
                ClassType classType = GetClassType(dsObject);
                string currentName = GetStringProperty(dsObject, AttributeType.Rdn);
                string newName = String.Format(CultureInfo.InvariantCulture, "{0}={1}", classType.RdnAttribute.AttributeName, name);

                if (String.Compare(currentName, newName, true, CultureInfo.InvariantCulture) != 0)
                {
                    dsObject.Rename(newName);
                    renamedDE = dsObject;
                }
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
            return renamedDE;
        }

        /// <summary>
        /// Clearing first replaces all existing values instead of adding to them. The change stays
        /// in the local cache until Commit.
        /// </summary>
        public static void SetIntProperty(DirectoryEntry de, AttributeType attr, int value)
        {
            try
            {
                if (de.Properties[attr.AttributeName].Count > 0)
                    de.Properties[attr.AttributeName].Clear();

                de.Properties[attr.AttributeName].Value = value;
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
        }
        /// <summary>
        /// Replaces all values with the given array, and the change stays local until Commit.
        /// </summary>
        public static void SetStringArrayProperty(DirectoryEntry de, AttributeType attr, string[] values)
        {
            try
            {
                if (de.Properties[attr.AttributeName].Count > 0)
                    de.Properties[attr.AttributeName].Clear();

                de.Properties[attr.AttributeName].Value = values;
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
        }
        /// <summary>
        /// Replaces all values with the single string, and the change stays local until Commit.
        /// </summary>
        public static void SetStringProperty(DirectoryEntry de, AttributeType attr, string value)
        {
            try
            {
                if (de.Properties[attr.AttributeName].Count > 0)
                    de.Properties[attr.AttributeName].Clear();

                de.Properties[attr.AttributeName].Value = value;
            }
            catch (COMException comEx)
            {
                if (!DirectoryObject.HandleComException(comEx)) throw;
            }
        }

        #region IADsLargeInteger
        /// <summary>
        /// A dispatch interface through which ADSI exposes 64-bit attribute values as a signed high
        /// half and a signed low half. GetLongProperty combines the two halves.
        /// </summary>
        [Guid("9068270B-0939-11D1-8BE1-00C04FD8D503"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        interface IADsLargeInteger
        {
            int HighPart { get; set; }
            int LowPart { get; set; }
        }
        #endregion
    }
}
