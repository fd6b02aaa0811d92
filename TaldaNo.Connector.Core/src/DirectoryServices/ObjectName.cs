/*
 * Holds one directory object name given either as a distinguished name (DN) or as a canonical
 * name, and derives the other form, the domain and the parent DN on first access, caching each in
 * its fields. DN-to-canonical translation goes through TranslateDnToCanonicalName. That method
 * parses DNs whose first RDN is a SID-like "cn=s-..." value with the local _DN parser, and sends
 * all others to a syntactic-only DsCrackNames call that needs no bind. Canonical-to-DN translation
 * in GetDistinguishedNameObject binds to a server with the DirectoryService credentials. If that
 * throws a TranslationException, it walks the directory one RDN at a time instead. Instances come
 * from the two static factories or from deserialization, which restores all five cached fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    [Serializable]
    public class ObjectName : ISerializable
    {
        /// <summary>
        /// Matches a DN that starts with "cn=s-" followed by three hyphen-separated runs of digits
        /// or letters. The caller adds IgnoreCase, so for example "CN=S-1-5-21,OU=X,DC=corp,DC=com"
        /// matches and takes the local parse path.
        /// </summary>
        private const string PATTERN_PREFIX_WITH_SID = "^cn=s\\-[0-9|a-z]+\\-[0-9|a-z]+\\-[0-9|a-z]+";
        /// <summary>
        /// Each factory sets only m_dn or m_canonicalName; the remaining fields start null and are
        /// filled lazily by the properties below.
        /// </summary>
        private string m_dn;
        private string m_canonicalName;
        private string m_domain;
        private CanonicalName m_canonicalNameObject;
        private DistinguishedName m_parentDN;

        public CanonicalName CanonicalNameObject
        {
            get
            {
                if (m_canonicalNameObject == null)
                {
                    // Reading CanonicalNameString may itself trigger a DN translation before this
                    // object is built.
                    m_canonicalNameObject = CanonicalName.CreateInstance(CanonicalNameString);
                }
                return m_canonicalNameObject;
            }
        } 

        public string CanonicalNameString
        {
            get 
            {
                // For an instance made from a canonical name this is already set, so no
                // translation runs; otherwise it is derived from m_dn.
                if (m_canonicalName == null)
                {
                    string name;
                    string domain;
                    TranslateDnToCanonicalName(m_dn, out name, out domain);
                    // The domain comes out of the same translation and is cached here, so a later
                    // Domain read needs no second translation.
                    m_domain = domain;
                    m_canonicalName = name;
                }
                return m_canonicalName;
            }
        } 

        public string DistinguishedNameString
        {
            get { return m_dn;  }
        }

        public string Domain
        {
            get 
            {
                if (m_domain == null)
                {
                    // The DN is preferred as the source; the out parameter writes straight into
                    // m_domain.
                    if (m_dn != null)
                    {
                        string cname;
                        TranslateDnToCanonicalName(m_dn, out cname, out m_domain);
                    }
                    else if (m_canonicalName != null)
                    {
                        // The domain is the text before the first '/', e.g. "corp.com/Users/Ann"
                        // gives "corp.com". With no '/' IndexOf returns -1 and Substring throws
                        // ArgumentOutOfRangeException.
                        int index = m_canonicalName.IndexOf('/');
                        m_domain = m_canonicalName.Substring(0, index);
                    }

                }
                return m_domain;
            }
        } 

        public DistinguishedName ParentDistinguishedNameObject
        {
            get
            {
                // The parent is everything after the first ',' or ';' that is neither escaped nor
                // inside double quotes. For example, "CN=Ann,OU=Users,DC=corp" gives
                // "OU=Users,DC=corp", and "CN=\"A,B\",OU=X" gives "OU=X".
                if (m_parentDN == null && m_dn != null)
                {
                    StringBuilder buff = new StringBuilder();

                    string parentDN = null;
                    bool insideQuote = false;

                    for (int i = 0; i < m_dn.Length; i++)
                    {
                        // Inside quotes, separators are literal text, but a backslash still
                        // consumes the next character, so an escaped quote does not end the quoted
                        // run.
                        if (insideQuote)
                        {
                            buff.Append(m_dn[i]);
					    
                            if (m_dn[i] == '\\') 
                            {
                                try 
                                {							
                                    // Indexing a string past its end throws
                                    // IndexOutOfRangeException; that exception is turned into an
                                    // ArgumentException naming the DN.
                                    buff.Append(m_dn[++i]);
                                } 
                                catch (IndexOutOfRangeException)
                                {
                                    throw new ArgumentException("Invalid DN: DNs aren't allowed to end with an escape character.", m_dn);
                                }
                            } 
                            else if (m_dn[i] == '"') 
                            {							
                                insideQuote = false;
                            }
                        }
                        else
                        {				
                            // Both ',' and ';' are accepted as RDN separators here, unlike
                            // _DN.Parse, which splits only on ','.
                            if (m_dn[i] == ',' || m_dn[i] == ';') 
                            {
                                // A separator as the last character yields an empty parent.
                                parentDN = (m_dn.Length > i+1) ? m_dn.Substring(i+1) : String.Empty;
                                break;
                            }
				
                            buff.Append( m_dn[i]);
				
                            if (m_dn[i] == '\\') 
                            {
                                try 
                                {							
                                    buff.Append(m_dn[++i]);
                                } 
                                catch (IndexOutOfRangeException)
                                {
                                    throw new ArgumentException("Invalid DN: DNs aren't allowed to end with an escape character.", m_dn);
                                }
                            } 
                            else if (m_dn[i] == '"') 
                            {							
                                insideQuote = true;
                            }
                        }
                    }
				    
                    // A single-RDN DN or an empty parent leaves m_parentDN null, so the property
                    // returns null and rescans on every read.
                    if (!String.IsNullOrEmpty(parentDN))
                    {
                        m_parentDN = DistinguishedName.CreateInstance(parentDN);
                    }
                }
                return m_parentDN;
            }
        } 


        /// <summary>
        /// Local DN parser that builds a canonical name and a dotted domain without calling
        /// ntdsapi. As a struct it is copied by value; Get parses eagerly, and the properties parse
        /// again only when their field is still null, as in a default instance.
        /// </summary>
        public struct _DN
        {
            private const char ESCAPE_CHAR = '\\';
            private const char SEPARATOR = ',';
            private const char EQUAL = '=';
            private const string DC = "DC";

            private string m_dn;
            private string m_domain;
            private string m_name;

            private static readonly string[] PREFIXES = new string[] { "CN", "OU", "DC" };

            public static _DN Get(string dn)
            {
                _DN result = new _DN();

                result.m_dn = dn;
                result.Parse();

                return result;
            }

            public string CanonicalName
            {
                get
                {
                    if (m_name == null)
                    {
                        Parse();
                    }
                    return m_name;
                }
            }
            public string Domain
            {
                get
                {
                    if (m_domain == null)
                    {
                        Parse();
                    }
                    return m_domain;
                }
            }

            /// <summary>
            /// Splits the DN into RDNs on unescaped commas, removing each backslash and keeping the
            /// character after it. Each RDN is then split at its first '='. DC values join with '.'
            /// into the domain, and all other values are reversed and joined with '/'. For example,
            /// "cn=s-1-5-21,OU=X,DC=corp,DC=com" gives domain "corp.com" and name
            /// "corp.com/X/s-1-5-21".
            /// </summary>
            private void Parse()
            {
                // Null or empty input leaves both fields null.
                if (String.IsNullOrEmpty(m_dn))
                {
                    return;
                }

                List<string> parts = new List<string>();
                StringBuilder part = new StringBuilder();

                for (int i = 0; i < m_dn.Length; i++)
                {
                    if (m_dn[i] == ESCAPE_CHAR)
                    {
                        // A DN ending in a lone backslash cannot be parsed and throws.
                        if (i + 1 >= m_dn.Length)
                        {
                            throw new ArgumentException(SafeFormat.Format("Malformed DN {0}", m_dn));
                        }
                        part.Append(m_dn[++i]);
                        // The last-character branch below never sees an escaped final character,
                        // so the part is added here instead.
                        if (i == m_dn.Length - 1)
                        {
                            parts.Add(part.ToString());
                        }
                    }
                    else if (m_dn[i] == SEPARATOR)
                    {
                        // A trailing comma means the final part is never added, so "CN=a," parses
                        // like "CN=a". An empty part between two commas has no '=' and throws
                        // below.
                        parts.Add(part.ToString());
                        part = new StringBuilder();
                    }
                    else if (i == m_dn.Length - 1)
                    {
                        part.Append(m_dn[i]);
                        parts.Add(part.ToString());
                    }
                    else
                    {
                        part.Append(m_dn[i]);
                    }
                }

                List<string> pathParts = new List<string>();
                List<string> domains = new List<string>();
                foreach (string p in parts)
                {
                    // The split is limited to two pieces, so a value containing '=' stays whole.
                    string[] keyValue = p.Split(new char[] { EQUAL }, 2);

                    if (keyValue.Length < 2)
                    {
                        throw new ArgumentException(SafeFormat.Format("Malformed DN {0}", m_dn));
                    }

                    string key = keyValue[0];
                    string value = keyValue[1];
                    // The key comparison ignores case, so "dc" and "Dc" also count as domain
                    // components.
                    if (String.Compare(DC, key, true) != 0)
                    {                        
                        // Inserting at the front reverses the order, because a DN lists the leaf
                        // first while a canonical name lists the root first.
                        pathParts.Insert(0, value);                        
                    }
                    else
                    {
                        domains.Add(value);
                    }
                }

                string path = String.Join("/", pathParts.ToArray());
                m_domain = String.Join(".", domains.ToArray());

                // With no DC parts the domain is empty and the name starts with "/".
                m_name = String.Format("{0}/{1}", m_domain, path);
                
            }
        }

        private ObjectName() { }

        /// <summary>
        /// Deserialization constructor; the keys must match those written in GetObjectData, one for
        /// each of the five fields.
        /// </summary>
        protected ObjectName(SerializationInfo info, StreamingContext context) 
        {
            if (info == null) 
            {
                throw new ArgumentNullException("info");
            }

            m_canonicalName = info.GetString("ObjectName::m_canonicalName");
            m_canonicalNameObject = (CanonicalName)info.GetValue("ObjectName::m_canonicalNameObject", typeof(CanonicalName));
            m_dn = info.GetString("ObjectName::m_dn");
            m_domain = info.GetString("ObjectName::m_domain");
            m_parentDN = (DistinguishedName)info.GetValue("ObjectName::m_parentDN", typeof(DistinguishedName));
        }

#region "CrackName Implementation"

        /// <summary>
        /// P/Invoke declarations for ntdsapi.dll name translation, with CharSet.Auto selecting the
        /// Unicode entry points.
        /// </summary>
        static class NativeMethods
        {
            [DllImport("ntdsapi.dll", CharSet = CharSet.Auto)]
            internal static extern UInt32 DsBindWithCred(
                [MarshalAs(UnmanagedType.LPTStr)] string DomainControllerName,
                [MarshalAs(UnmanagedType.LPTStr)] string DnsDomainName,
                IntPtr AuthIdentity,
                out IntPtr phDS);

            [DllImport("ntdsapi.dll", CharSet = CharSet.Auto)]
            internal static extern UInt32 DsCrackNames(
                IntPtr hDS,
                [MarshalAs(UnmanagedType.U4)] DS_NAME_FLAGS flags,
                [MarshalAs(UnmanagedType.U4)] DS_NAME_FORMAT formatOffered,
                [MarshalAs(UnmanagedType.U4)] DS_NAME_FORMAT formatDesired,
                [MarshalAs(UnmanagedType.U4)] UInt32 cNames,
                [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPTStr, SizeConst = 0)] string[] rpNames,
                out IntPtr ppResult);

            [DllImport("ntdsapi.dll", CharSet = CharSet.Auto)]
            internal static extern void DsFreeNameResult(IntPtr pResult);

            [DllImport("ntdsapi.dll", CharSet = CharSet.Auto)]
            internal static extern void DsFreePasswordCredentials(IntPtr AuthIdentity);

            [DllImport("ntdsapi.dll", CharSet = CharSet.Auto)]
            internal static extern uint DsMakePasswordCredentials(
                [MarshalAs(UnmanagedType.LPTStr)] string User,
                [MarshalAs(UnmanagedType.LPTStr)] string Domain,
                [MarshalAs(UnmanagedType.LPTStr)] string Password,
                out IntPtr pAuthIdentity);

            [DllImport("ntdsapi.dll", CharSet = CharSet.Auto)]
            internal static extern UInt32 DsUnBind(ref IntPtr phDS);

            /// <summary>
            /// Per-item status values reported inside a name result; any nonzero value is treated
            /// as failure.
            /// </summary>
            internal enum DS_NAME_ERROR
            {
                DS_NAME_NO_ERROR = 0,
                DS_NAME_ERROR_RESOLVING = 1,
                DS_NAME_ERROR_NOT_FOUND = 2,
                DS_NAME_ERROR_NOT_UNIQUE = 3,
                DS_NAME_ERROR_NO_MAPPING = 4,
                DS_NAME_ERROR_DOMAIN_ONLY = 5,
                DS_NAME_ERROR_NO_SYNTACTICAL_MAPPING = 6,
                DS_NAME_ERROR_TRUST_REFERRAL = 7
            };

             [Flags]
            internal enum DS_NAME_FLAGS
            {
                DS_NAME_NO_FLAGS = 0,
                DS_NAME_FLAG_SYNTACTICAL_ONLY = 1,
                DS_NAME_FLAG_EVAL_AT_DC = 2,
                DS_NAME_FLAG_GCVERIFY = 4,
                DS_NAME_FLAG_TRUST_REFERRAL = 8
            };

            internal enum DS_NAME_FORMAT
            {
                DS_UNKNOWN_NAME = 0,
                DS_FQDN_1779_NAME = 1,
                DS_NT4_ACCOUNT_NAME = 2,
                DS_DISPLAY_NAME = 3,
                DS_UNIQUE_ID_NAME =  6,
                DS_CANONICAL_NAME = 7,
                DS_USER_PRINCIPAL_NAME = 8,
                DS_CANONICAL_NAME_EX = 9,
                DS_SERVICE_PRINCIPAL_NAME = 10,
                DS_SID_OR_SID_HISTORY_NAME = 11,
                DS_DNS_DOMAIN_NAME = 12
            };

            /// <summary>
            /// Layout of one native result item, with the status first and then two string pointers
            /// that are marshalled into managed strings.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            internal struct DS_NAME_RESULT_ITEM
            {
                public DS_NAME_ERROR status;
                public string pDomain;
                public string pName;
            }

        }

        /// <summary>
        /// Translates a single name from one format to another. A bind happens only when the flags
        /// lack SYNTACTIC_ONLY; with that flag hDS stays zero and ds is never read, which is why
        /// callers can pass null. The finally block releases the bind handle, the credentials and
        /// the result if each was acquired, even after a throw.
        /// </summary>
        private static void CrackNames(
            string source, 
            NativeMethods.DS_NAME_FORMAT sourceFormat, 
            NativeMethods.DS_NAME_FORMAT targetFormat,
            NativeMethods.DS_NAME_FLAGS flags,
            DirectoryService ds,
            out string name,
            out string domain)
        {
            IntPtr hDS = IntPtr.Zero;
            IntPtr pAuthIdentity = IntPtr.Zero;
            IntPtr pResult = IntPtr.Zero;
            try
            {
                uint dwResult;
                if ((flags & NativeMethods.DS_NAME_FLAGS.DS_NAME_FLAG_SYNTACTICAL_ONLY) == 0)
                {
                    string userName = null;
                    string domainName = null;
                    // With no user name, pAuthIdentity stays zero and the bind runs under the caller's own
                    // credentials.
                    if (!String.IsNullOrEmpty(ds.UserName))
                    {

                        // A name in "user@domain" form is passed whole with a null domain.
                        // "CORP\ann" splits at the first backslash into domain "CORP" and user
                        // "ann".
                        if (ds.UserName.IndexOf('@') >= 0)
                        {
                            userName = ds.UserName;
                            domainName = null;
                        }
                        else if (ds.UserName.IndexOf('\\') >= 0)
                        {
                            string[] upStrs = ds.UserName.Split(new char[] { '\\' }, 2);
                            userName = upStrs[1];
                            domainName = upStrs[0];
                        }
                        else
                        {
                            userName = ds.UserName;
                            domainName = null;
                        }

                        dwResult = NativeMethods.DsMakePasswordCredentials(userName, domainName, ds.Password, out pAuthIdentity);

                        Log.Trace("DsMakePasswordCredentials '{0}': {1}", ds.UserName, dwResult);

                        // Each native return code is checked right after its call; nonzero throws,
                        // and finally frees whatever was acquired so far.
                        ThrowTranslationExceptionFromHR(dwResult, source, targetFormat);
                    }

                    // With a null DNS domain name, the bind targets the server named in
                    // ds.ServerHostName.
                    dwResult = NativeMethods.DsBindWithCred(ds.ServerHostName, null, pAuthIdentity, out hDS);

                    Log.Trace("DsBindWithCred '{0}': {1}", ds.ServerHostName, dwResult);

                    ThrowTranslationExceptionFromHR(dwResult, source, targetFormat);
                }

                string[] pNames = new string[] { source };
                // The count 1 matches the one-element name array.
                dwResult = NativeMethods.DsCrackNames(hDS, flags, sourceFormat, targetFormat, 1, pNames, out pResult);

                Log.Trace("DsCrackNames '{0}': {1}", source, dwResult);

                ThrowTranslationExceptionFromHR(dwResult, source, targetFormat);

                long rc = Marshal.ReadIntPtr(pResult).ToInt64();

                // The result block holds an item count followed by a pointer to the item array.
                // The pointer sits IntPtr.Size bytes in, which covers both the 32-bit and the
                // padded 64-bit layout. PtrToStructure copies the strings into managed memory
                // before DsFreeNameResult runs.
                NativeMethods.DS_NAME_RESULT_ITEM item = (NativeMethods.DS_NAME_RESULT_ITEM)
                    Marshal.PtrToStructure(Marshal.ReadIntPtr(pResult, IntPtr.Size), typeof(NativeMethods.DS_NAME_RESULT_ITEM));

                // The call itself can succeed while the single item fails, so the item status is
                // checked separately.
                ThrowTranslationExceptionFromStatus(item.status, source, targetFormat);

                name = item.pName;
                domain = item.pDomain;

                Log.Trace("DsCraskNames '{0}': {1}, {2}", source, name, domain);
            }
            finally
            {
                if (hDS != IntPtr.Zero)
                {
                    uint dwResult = NativeMethods.DsUnBind(ref hDS);
                    if (dwResult != 0)
                    {
                        Log.Verbose("Failed to do DsUnBind: {0}", dwResult);
                    }
                }

                if (pAuthIdentity != IntPtr.Zero)
                {
                    NativeMethods.DsFreePasswordCredentials(pAuthIdentity);
                }

                if (pResult != IntPtr.Zero)
                {
                    NativeMethods.DsFreeNameResult(pResult);
                }

                Log.Trace("Leaving ObjectName.CrackNames...");
            }
        }

        /// <summary>
        /// Zero means success; otherwise the resource message is formatted with the source name,
        /// the target format and the code.
        /// </summary>
        private static void ThrowTranslationExceptionFromHR(uint hr, string source, NativeMethods.DS_NAME_FORMAT targetFormat)
        {
            if (hr != 0)
                throw new TranslationException(String.Format(CultureInfo.CurrentCulture, Properties.Resources.ERROR_CANONICAL_NAME_TRANSLATION, source, targetFormat, hr));
        }
        private static void ThrowTranslationExceptionFromStatus(NativeMethods.DS_NAME_ERROR err, string source, NativeMethods.DS_NAME_FORMAT targetFormat)
        {
            if (err != 0)
                throw new TranslationException(
                  String.Format(CultureInfo.CurrentCulture, Properties.Resources.ERROR_CANONICAL_NAME_TRANSLATION, 
                  source,
                  targetFormat,
                  err));
        }

        /// <summary>
        /// Runs the syntactic-only DN-to-canonical translation directly, with no bind and no
        /// credentials.
        /// </summary>
        public static void TestCrackNames(string dn, out string canonicalName, out string domain)
        {
            CrackNames(dn, NativeMethods.DS_NAME_FORMAT.DS_FQDN_1779_NAME, NativeMethods.DS_NAME_FORMAT.DS_CANONICAL_NAME, NativeMethods.DS_NAME_FLAGS.DS_NAME_FLAG_SYNTACTICAL_ONLY, null, out canonicalName, out domain);
        }

        /// <summary>
        /// SID-prefixed DNs go through the local parser; all other DNs go through DsCrackNames with
        /// the syntactic-only flag, so neither path contacts a server. Regex.Match throws
        /// ArgumentNullException on a null DN.
        /// </summary>
        private static void TranslateDnToCanonicalName(string dn, out string canonicalName, out string domain)
        {
            string cname = String.Empty;
            string dname = String.Empty;
            if (Regex.Match(dn, PATTERN_PREFIX_WITH_SID, RegexOptions.IgnoreCase).Success)
            {
                _DN parsed = _DN.Get(dn);
                canonicalName = parsed.CanonicalName;
                domain = parsed.Domain;
            }
            else
            {
                CrackNames(dn, NativeMethods.DS_NAME_FORMAT.DS_FQDN_1779_NAME, NativeMethods.DS_NAME_FORMAT.DS_CANONICAL_NAME, NativeMethods.DS_NAME_FLAGS.DS_NAME_FLAG_SYNTACTICAL_ONLY, null, out cname, out dname);
                canonicalName = cname;
                domain = dname;
            }
        }
#endregion

        /// <summary>
        /// Sets only the canonical name; nothing is validated until a derived property or
        /// GetDistinguishedNameObject uses it.
        /// </summary>
        public static ObjectName CreateInstanceFromCanonicalName(string canonicalName)
        {
            ObjectName name = new ObjectName();
            name.m_canonicalName = canonicalName;
            return name;
        }

        /// <summary>
        /// Sets only the DN; it is checked only when a derived property parses it.
        /// </summary>
        public static ObjectName CreateInstanceFromDN(string dn)
        {
            ObjectName name = new ObjectName();
            name.m_dn = dn;
            return name;
        }

        /// <summary>
        /// When no DN is cached, it cracks the canonical name into a DN with the trust-referral
        /// flag and the credentials from ds, then caches both the DN and the domain. Any
        /// TranslationException, whether from the credentials, the bind, the crack call or the item
        /// status, switches to a directory walk.
        /// </summary>
        public DistinguishedName GetDistinguishedNameObject(DirectoryService ds)
        {
            try
            {
                if (m_dn == null)
                {
                    string name;
                    string domain;
                    CrackNames(
                        m_canonicalName,
                        NativeMethods.DS_NAME_FORMAT.DS_CANONICAL_NAME,
                        NativeMethods.DS_NAME_FORMAT.DS_FQDN_1779_NAME,
                        NativeMethods.DS_NAME_FLAGS.DS_NAME_FLAG_TRUST_REFERRAL,
                        ds,
                        out name,
                        out domain);
                    m_domain = domain;
                    m_dn = name;
                }
                return DistinguishedName.CreateInstance(m_dn);
            }
            catch (TranslationException)
            {
                string[] objectNames;
                string domainName;
                // For example, "corp.com/Users/Ann" gives domainName "corp.com" and objectNames
                // ["Users", "Ann"]. An empty canonical name gives both as null, so no walk
                // happens.
                GetNamesFromCanonicalName(m_canonicalName, out objectNames, out domainName);

                DirectoryObject domainObject = null;
                if (domainName != null) 
                {
                    // The walk starts at the root of the domain's local naming context.
                    domainObject = ds.GetServer(domainName).LocalNamingContext.DirectoryObject;
                }

                DirectoryObject directoryObject = domainObject;
                int i = 0;
                // Each step searches one level below the current object for a child whose RDN
                // equals the next name and keeps the first match. The loop stops when a step
                // yields null or the names run out.
                while (directoryObject != null && i < objectNames.Length) 
                {
                    if (!String.IsNullOrEmpty(objectNames[i]))
                    {
                        SearchFilter filter = SearchFilter.EqualityMatch(AttributeType.Rdn, objectNames[i]);
                        using (IDirectoryObjectCollection collection = directoryObject.Find(System.DirectoryServices.SearchScope.OneLevel, filter)) 
                        {
                            directoryObject = collection.FirstOne();
                        }
                        i++;
                    }
                    else
                    {
                        // An empty segment, as from "corp.com//Ann", cannot match an RDN, so the
                        // walk ends without an object.
                        directoryObject = null;
                        break;
                    }
                }

                // Returns null when the walk ended without an object.
                return directoryObject == null ? null : directoryObject.DN;
            }
        }

        /// <summary>
        /// Splits on unescaped '/' and removes each backslash while keeping the character after it,
        /// so "a\/b" is one segment "a/b". A lone trailing backslash simply ends the scan. The
        /// first segment becomes the domain and the rest are the object names from root to leaf.
        /// </summary>
        private static void GetNamesFromCanonicalName(string canonicalName, out string[] objectNames, out string domainName)
        {
            System.Collections.ArrayList objNames = new System.Collections.ArrayList();
            if (canonicalName != null && canonicalName.Length > 0)
            {
                StringBuilder builder = new StringBuilder();

                for (int i = 0; i < canonicalName.Length; i++)
                {
                    if (canonicalName[i] == '\\')
                    {
                        i++;
                        if (i >= canonicalName.Length)
                        {
                            break;
                        }
                    }
                    if (canonicalName[i] != '/')
                    {
                        builder.Append(canonicalName[i]);
                    }
                    else
                    {
                        objNames.Add(builder.ToString());
                        builder = new StringBuilder();
                    }
                }
                // A trailing '/' leaves the builder empty, so no empty final segment is added; an
                // empty middle segment is kept.
                if (builder.Length > 0)
                {
                    objNames.Add(builder.ToString());
                }
            }
            if (objNames.Count > 0)
            {
                domainName = (string)objNames[0];
                objNames.RemoveAt(0);
                objectNames = (string[])objNames.ToArray(typeof(string));
            }
            else
            {
                domainName = null;
                objectNames = null;
            }
        }

        /// <summary>
        /// The LinkDemand limits direct callers to code holding the serialization-formatter
        /// permission. All five fields are written as they stand, including nulls for values not
        /// yet derived.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) 
            {
                throw new ArgumentNullException("info");
            }
		
            info.AddValue("ObjectName::m_canonicalName", m_canonicalName);
            info.AddValue("ObjectName::m_canonicalNameObject", m_canonicalNameObject, typeof(CanonicalName));
            info.AddValue("ObjectName::m_dn", m_dn);
            info.AddValue("ObjectName::m_domain", m_domain);
            info.AddValue("ObjectName::m_parentDN", m_parentDN, typeof(DistinguishedName));
        }
    }
}
