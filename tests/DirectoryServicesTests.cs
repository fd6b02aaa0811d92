/*
 * Tests the directory-services layer without a domain controller: DN and canonical-name parsing,
 * GUID-with-domain values, LDAP filter building and escaping, conversion of raw attribute values,
 * schema lookups, COM error mapping, forest serialization and credentials, and merging of access
 * rights. Values are built in memory, and the Values helper creates the library's private value
 * collection through reflection. The forest test expects binding to fail and checks only what
 * Connect stores.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using TaldaNo.Connector.Core.DirectoryServices;
using TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory;
using Xunit;

namespace Security.Tests
{
    public class DirectoryServicesTests
    {
        // Values read from the directory are held in DirectoryObject's own (private) value collection.
        static ValueCollection Values(AttributeType attr, object value)
        {
            // Both nested types are private and found by name; the constructor takes a null first
            // argument, then the attribute, then the raw value.
            Type t = typeof(DirectoryObject).GetNestedType("PropertiesList", BindingFlags.NonPublic)
                .GetNestedType("PropertyValueCollection", BindingFlags.NonPublic);
            return (ValueCollection)Activator.CreateInstance(t, null, attr, value);
        }

        // SID-shaped DNs go through the library's managed parser, not DsCrackNames.
        [Theory]
        [InlineData(@"CN=S-1-5-21-7,OU=R\,D,DC=corp,DC=example", "corp.example/R,D/S-1-5-21-7", "corp.example")]
        [InlineData(@"CN=S-1-5-21-7,OU=Sales\,", "/Sales,/S-1-5-21-7", "")]
        public void DistinguishedName_ManagedParser(string dn, string canonical, string domain)
        {
            // For the first case, DC parts join with dots into corp.example, then the OU and CN
            // follow, giving corp.example/R,D/S-1-5-21-7 with the escape removed. Without DC parts
            // the domain is empty and the canonical name starts with "/".
            DistinguishedName name = DistinguishedName.Get(dn);
            Assert.Equal(canonical, name.CanonicalName.ToString());
            Assert.Equal(domain, name.Domain);
        }

        [Theory]
        [InlineData(@"CN=S-1-5-21-7,DC=corp\")]
        [InlineData(@"CN=S-1-5-21-7,corp")]
        public void DistinguishedName_Malformed(string dn)
        {
            // A trailing backslash or a component without "=" throws ArgumentException by the time
            // CanonicalName is read.
            Assert.Throws<ArgumentException>(() => DistinguishedName.Get(dn).CanonicalName);
        }

        [Fact]
        public void DistinguishedName_ParentAndEscaping()
        {
            // A quoted or escaped comma inside the first component does not split it, and the
            // parent keeps its own escapes. The + operator puts the right operand first: DC=corp +
            // CN=u,OU=x gives CN=u,OU=x,DC=corp.
            Assert.Equal("OU=x,DC=corp", DistinguishedName.Get("CN=\"a,b\",OU=x,DC=corp").ParentDN.ToString());
            Assert.Equal(@"OU=R\,D,DC=c", DistinguishedName.Get(@"CN=a\,b,OU=R\,D,DC=c").ParentDN.ToString());
            Assert.Equal("CN=u,OU=x,DC=corp", (DistinguishedName.Get("DC=corp") + DistinguishedName.Get("CN=u,OU=x")).ToString());
            // EncodeDN escapes leading and trailing spaces, comma and equals, and writes a tab as
            // \09. EscapeDN and UnEscapeDN act only on the given character, so "\," and a trailing
            // backslash pass through UnEscapeDN unchanged.
            Assert.Equal(@"\ a\,b\=c\09\ ", DirectoryObject.EncodeDN(" a,b=c\t "));
            Assert.Equal(@"LDAP\/x", DirectoryObject.EscapeDN("LDAP/x", '/'));
            Assert.Equal(@"a/b\,c\", DirectoryObject.UnEscapeDN(@"a\/b\,c\", '/'));
        }

        [Fact]
        public void CanonicalName_And_AdGuid()
        {
            // The escaped slash keeps a\/b as one part; the parent of a first-level name keeps a
            // trailing slash.
            CanonicalName cn = CanonicalName.Get(@"corp.example/Users/a\/b");
            Assert.Equal("corp.example", cn.Domain);
            Assert.Equal("corp.example/Users", cn.Parent.ToString());
            Assert.Equal("corp.example/", cn.Parent.Parent.ToString());

            Guid g = Guid.NewGuid();
            // The domain compares without regard to case, yet ToString keeps the original casing;
            // without a domain, only the GUID is printed.
            AdGuid ag = new AdGuid(g + "@Corp.Example");
            Assert.Equal(g, ag.Guid);
            Assert.Equal(new AdGuid(g, "corp.example"), ag);
            Assert.Equal(g + "@Corp.Example", ag.ToString());
            Assert.Equal(g.ToString(), new AdGuid(g.ToString()).ToString());
            // Two "@" separators throw exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => new AdGuid(g + "@a@b"));
        }

        [Fact]
        public void SearchFilter_Building()
        {
            // IsClass matches on objectCategory, and BitwiseAnd writes its value in decimal, so
            // 0x2000 appears as 8192.
            Assert.Equal("(&(objectCategory=computer)(userAccountControl:1.2.840.113556.1.4.803:=8192))",
                SearchFilter.And(SearchFilter.IsClass(ClassType.Computer),
                    SearchFilter.BitwiseAnd(AttributeType.UserAccountControl, 0x2000u)).ToString());
            // Asterisk, space, parentheses and backslash become \hex escapes; Or drops a null
            // term, and a single remaining term loses its (| ) wrapper.
            Assert.Equal(@"(!(|(cn=a\2Ab\20\28c\29\5C)(cn=*)))",
                SearchFilter.Not(SearchFilter.Or(SearchFilter.EqualityMatch(AttributeType.CommonName, @"a*b (c)\"),
                    SearchFilter.Present(AttributeType.CommonName))).ToString());
            Assert.Equal("(cn=x)", SearchFilter.Or(null, SearchFilter.EqualityMatch(AttributeType.CommonName, "x")).ToString());
            // Byte values become \hh per byte in upper case, so 0xAB prints as \AB.
            Assert.Equal(@"(objectGUID=\01\AB)", SearchFilter.EqualityMatch(AttributeType.ObjectGuid, new byte[] { 1, 0xAB }).ToString());
            Assert.Equal("(cn=*a*b*)", SearchFilter.Contains(AttributeType.CommonName, "a", "b").ToString());
            Assert.Equal("(cn=a*)", SearchFilter.StartsWith(AttributeType.CommonName, "a").ToString());
            // Trailing spaces are escaped, so the pattern keeps them.
            Assert.Equal(@"(cn=*\20\20)", SearchFilter.EndsWith(AttributeType.CommonName, "  ").ToString());
        }

        [Fact]
        public void ValueCollection_Conversions()
        {
            // A DN value converts both to a string and to a DistinguishedName.
            ValueCollection dn = Values(AttributeType.DistinguishedName, "CN=u,DC=corp");
            Assert.Equal("CN=u,DC=corp", dn.ToString());
            Assert.Equal("CN=u,DC=corp", ((DistinguishedName)dn).ToString());

            // 0x202 is expected to yield exactly the disabled and normal-account flags, with no
            // others such as the password flag.
            UserAccountControl uac = Values(AttributeType.UserAccountControl, 0x202);
            Assert.Equal(UserAccountControl.ADS_UF_ACCOUNTDISABLE | UserAccountControl.ADS_UF_NORMAL_ACCOUNT, uac);
            Assert.False(uac.HasFlag(UserAccountControl.ADS_UF_DONT_EXPIRE_PASSWD));

            // A multi-valued objectClass converts to an array of the shared ClassType instances,
            // but asking for a single string throws InvalidCastException.
            ValueCollection classes = Values(AttributeType.ObjectClass, new[] { "top", "person", "user" });
            Assert.Same(ClassType.User, ((ClassType[])classes)[2]);
            Assert.Throws<InvalidCastException>(() => classes.ToString());

            Guid g = Guid.NewGuid();
            // Raw GUID bytes, a SID's binary form and a numeric string each convert to their typed
            // value.
            Assert.Equal(g, (Guid)Values(AttributeType.ObjectGuid, g.ToByteArray()));
            SecurityIdentifier sid = new SecurityIdentifier("S-1-5-21-1-2-3-500");
            byte[] sidBytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBytes, 0);
            Assert.Equal(sid, (SecurityIdentifier)Values(AttributeType.ObjectSid, sidBytes));
            Assert.Equal(42L, (long)Values(AttributeType.HighestCommittedUSN, "42"));
        }

        [Fact]
        public void Schema_Lookups()
        {
            // Name lookup ignores case, and a GUID lookup returns the same instance; an unknown
            // name or class GUID gives null.
            Assert.Same(AttributeType.DnsHostName, AttributeType.Get("DNSHOSTNAME"));
            Assert.Same(AttributeType.DnsHostName, AttributeType.Get(new Guid("72e39547-7b18-11d1-adef-00c04fd8d5cd")));
            Assert.Same(AttributeType.Unknown, AttributeType.Get(Guid.Empty));
            Assert.Same(AttributeType.Gecos, AttributeType.Get(AttributeType.Gecos.SchemaGuid));
            Assert.Null(AttributeType.Get("noSuchAttribute"));
            Assert.Same(ClassType.User, ClassType.Get("User"));
            Assert.Same(ClassType.User, ClassType.Get(ClassType.User.SchemaGuid));
            Assert.Null(ClassType.Get(Guid.NewGuid()));
        }

        [Theory]
        [InlineData(0x8007052E, typeof(AuthenticationException))]
        [InlineData(0x8007203A, typeof(ServerNotOperationalException))]
        [InlineData(0x80072030, typeof(ObjectNotFoundException))]
        [InlineData(0x8007202F, typeof(ConstraintViolationException))]
        [InlineData(0x80072035, typeof(UnwillingToPerformException))]
        [InlineData(0x80072032, typeof(InvalidDNSyntaxException))]
        [InlineData(0x80071392, typeof(ObjectAlreadyExistException))]
        public void ComErrors_MapToLibraryExceptions(uint code, Type expected)
        {
            // Each code maps to one library exception, which keeps the COMException as its inner
            // exception. A code outside the map makes HandleComException return false instead of
            // throwing.
            COMException com = new COMException("x", unchecked((int)code));
            Exception e = Assert.Throws(expected, () => DirectoryObject.HandleComException(com, "LDAP://x"));
            Assert.Same(com, e.InnerException);
            Assert.False(DirectoryObject.HandleComException(new COMException("x", unchecked((int)0x80070005))));
        }

        // No domain controller answers here: Connect keeps the credentials, then fails to bind.
        [Fact]
        public void Forest_SerializesAndTakesAPasswordThatDiffersInCase()
        {
            // The forest round-trips through BinaryFormatter. After two failed connects, Password
            // holds the later value even though it differs only in case.
            ADForest forest = ADForest.CreateInstance("dc.corp.example");
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, forest);
                stream.Position = 0;
                Assert.IsType<ADForest>(new BinaryFormatter().Deserialize(stream));
            }
            Assert.ThrowsAny<Exception>(() => forest.Connect("u", "Secret"));
            Assert.ThrowsAny<Exception>(() => forest.Connect("u", "secret"));
            Assert.Equal("secret", forest.Password);
        }

        [Fact]
        public void AccessRight_MergesAndExpands()
        {
            // Rights on the same attribute and scope merge into one entry with combined flags,
            // while the Children scope stays separate; Rights and Scopes are read as parallel
            // arrays.
            AccessRight merged = AccessRight.And(AccessRight.ReadProperty(AttributeType.Mail),
                AccessRight.WriteProperty(AttributeType.Mail),
                AccessRight.ReadProperty(AttributeType.Mail, AccessScope.Children));
            Assert.Equal(new[] { ActiveDirectoryRights.ReadProperty | ActiveDirectoryRights.WriteProperty, ActiveDirectoryRights.ReadProperty }, merged.Rights);
            Assert.Equal(new[] { AccessScope.ThisObjectOnly, AccessScope.Children }, merged.Scopes);
            // Two equal rights hash alike, so the set keeps one.
            Assert.Single(new HashSet<AccessRight> { AccessRight.ReadProperty(AttributeType.Mail), AccessRight.ReadProperty(AttributeType.Mail) });
            // The order of the And terms does not matter: Write then Read equals the combined
            // Read|Write custom action.
            Assert.Equal(AccessRight.And(AccessRight.WriteProperty(AttributeType.Mail), AccessRight.ReadProperty(AttributeType.Mail)),
                AccessRight.DoCustomActionOnProperty(ActiveDirectoryRights.ReadProperty | ActiveDirectoryRights.WriteProperty,
                    AttributeType.Mail, ClassType.Unknown, AccessScope.ThisObjectOnly));

            // ExpandPropertySet swaps the property-set GUID for its member attribute GUIDs, here
            // just UserAccountControl; IsObjectTypeMatch accepts a member and rejects Mail.
            Guid restrictions = AttributeSet.Get(AttributeSet.AttributeSetType.UserAccountRestrcitions).SchemaIdGuid;
            Assert.Equal(new[] { AttributeType.UserAccountControl.SchemaGuid },
                AccessRight.ExpandPropertySet(ActiveDirectoryRights.ReadProperty, restrictions, Guid.Empty, AccessScope.All).ObjectTypes);
            Assert.True(AccessQuery.IsObjectTypeMatch(restrictions, AttributeType.UserAccountControl.SchemaGuid));
            Assert.False(AccessQuery.IsObjectTypeMatch(restrictions, AttributeType.Mail.SchemaGuid));
        }
    }
}
