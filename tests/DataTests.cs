/*
 * Checks the data layer's conversions and comparisons against fixed inputs. EntityMarshaler turns
 * a typed model into a DataEntity and back, both directly and through a JSON string.
 * DataEntityEquater compares entities over all fields or only named ones. The SKU lookup, the
 * SerializedDirectoryEntry copy constructor and the WebDAV ETag helpers are also checked. NewModel
 * sets the SafeString encryption helper before it builds a model, so every secret is encrypted and
 * decrypted with TestKeyHelper's fixed key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaldaNo.Connector.Core.Data;
using TaldaNo.Connector.Core.Encryption;
using TaldaNo.Connector.Core.Interfaces;
using TaldaNo.Connector.Core.Interfaces.Helper;
using TaldaNo.Connector.Core.Interfaces.WebDAV;
using Xunit;

namespace Security.Tests
{
    public class DataTests
    {
        public enum Shade { Red, Green, Blue }
        public class Child { public string Name { get; set; } }
        /// <summary>
        /// Holds one member of each kind the marshaler must carry: string, enum, int, double,
        /// DateTime, TimeSpan, SafeString, a list of nested objects and a public field rather than
        /// a property.
        /// </summary>
        public class Model
        {
            public string Name { get; set; }
            public Shade Shade { get; set; }
            public int Count { get; set; }
            public double Ratio { get; set; }
            public DateTime When { get; set; }
            public TimeSpan Span { get; set; }
            public SafeString Secret { get; set; }
            public List<Child> Children { get; set; }
            public long Field;
        }

        // A fixed AES key, so SafeString can encrypt and decrypt in the test.
        public class TestKeyHelper : SymmetricEncryptionHelper
        {
            /// <summary>
            /// The key is the 32 bytes 1 to 32. Every lookup below returns this same object, so
            /// decryption finds the key whatever id it asks for.
            /// </summary>
            static readonly SymmetricKey s_key = new SymmetricKey { KeyId = "test", Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray(), IV = new byte[16], Salt = new byte[] { 7, 8, 9 } };
            /// <summary>
            /// Fills the base class's algorithm and current-key fields directly, so encryption
            /// works without any key store.
            /// </summary>
            public TestKeyHelper() { m_algorithm = Aes.Create(); m_currentKey = s_key; }
            public override SymmetricKey GetContextKey() => s_key;
            public override SymmetricKey GetKeyById(string id) => s_key;
            public override SymmetricKey GetRootKey() => s_key;
            public override SymmetricKey GetRootKey(string index) => s_key;
        }

        static Model NewModel()
        {
            // Set before the SafeString below is built. Because it is static, it stays set for
            // every later test in the same process.
            SafeString.EncryptionHelperType = typeof(TestKeyHelper);
            return new Model
            {
                Name = "n", Shade = Shade.Blue, Count = 42, Ratio = 2.5, When = new DateTime(2020, 1, 2, 3, 4, 5),
                Span = new TimeSpan(1, 2, 3), Secret = new SafeString("pw"), Children = new List<Child> { new Child { Name = "c1" } }, Field = 7
            };
        }

        [Fact]
        public void ModelToEntityAndBack()
        {
            var model = NewModel();
            var back = EntityMarshaler.EntityToModel<Model>(EntityMarshaler.ModelToEntity(model));
            // One tuple assert compares seven members at once. The 7L matches the long type of
            // Field, so both tuples have the same type.
            Assert.Equal(("n", Shade.Blue, 42, 2.5, model.When, model.Span, 7L), (back.Name, back.Shade, back.Count, back.Ratio, back.When, back.Span, back.Field));
            // Decrypted reads the plaintext back through the same test key.
            Assert.Equal("pw", back.Secret.Decrypted);
            Assert.Equal("c1", back.Children.Single().Name);
        }

        [Fact]
        public void EntityFromJsonConvertsToModel()
        {
            var json = JsonConvert.SerializeObject(EntityMarshaler.ModelToEntity(NewModel()));
            // The serialized entity exposes model properties as top-level JSON keys.
            Assert.Equal("n", (string)JObject.Parse(json)["Name"]);

            var entity = JsonConvert.DeserializeObject<DataEntity>(json);
            var back = EntityMarshaler.EntityToModel<Model>(entity);
            // The DateTime and TimeSpan are rebuilt from literals, so the assert checks that their
            // values survive the JSON text.
            Assert.Equal(("n", Shade.Blue, 42, 2.5, new DateTime(2020, 1, 2, 3, 4, 5), new TimeSpan(1, 2, 3), 7L), (back.Name, back.Shade, back.Count, back.Ratio, back.When, back.Span, back.Field));
            // Nested JSON arrives as lists of DataEntity (EntityMarshaler.MarshalJsonValue).
            var child = (DataEntity)entity.Get<List<object>>("Children").Single();
            Assert.Equal("c1", child.Get<string>("Name"));
        }

        /// <summary>
        /// Builds an entity by calling Set once per pair, in argument order.
        /// </summary>
        static DataEntity Entity(params (string, object)[] values)
        {
            var e = new DataEntity();
            foreach (var (name, value) in values)
                e.Set(name, value);
            return e;
        }

        [Fact]
        public void EquaterByAllAndChosenFields()
        {
            var a = Entity(("Id", 1), ("Name", "x"));
            var all = new DataEntityEquater();
            // Asserts that equality over all fields ignores field order and treats int 1 and long
            // 1 as equal.
            Assert.True(all.Equals(a, Entity(("Name", "x"), ("Id", 1L))));
            Assert.False(all.Equals(a, Entity(("Id", 1), ("Name", "y"))));
            // A field present on only one side makes the entities unequal.
            Assert.False(all.Equals(a, Entity(("Id", 1), ("Name", "x"), ("More", 2))));
            // Distinct hashes each item before it calls Equals, so one result here means the int 1
            // and the string "1" also give equal hash codes.
            Assert.Single(new[] { a, Entity(("Name", "x"), ("Id", "1")) }.Distinct(all));

            // Compares only the Id field, so differing Name values are ignored.
            var byId = new DataEntityEquater("Id");
            var b = Entity(("Id", 1), ("Name", "y"));
            Assert.True(byId.Equals(a, b));
            // Entities that compare equal must hash equally, or hash-based collections would keep
            // both.
            Assert.Equal(byId.GetHashCode(a), byId.GetHashCode(b));
            Assert.False(byId.Equals(a, Entity(("Id", 2), ("Name", "x"))));
        }

        [Theory]
        [InlineData("o365_business_premium", "Office 365 Business Premium")]
        [InlineData("NoSuchSku", "NOSUCHSKU")]
        public void LicenceSkuLookup(string sku, string expected)
        {
            Assert.Equal(expected, O365LicenceSkuLookup.GetFullnameFromSkuPartNumber(sku));
        }

        [Fact]
        public void SerializedDirectoryEntryCopy()
        {
            var source = new SerializedDirectoryEntry { Name = "u", Guid = Guid.NewGuid(), Path = "LDAP://CN=u,DC=corp,DC=local", NetBiosDomainName = "CORP", ForestName = "corp.local" };
            source.Properties["cn"] = new List<string> { "u" };
            source.Properties["mail"] = new List<string> { "u@corp.local" };

            // The field list is expected to match "cn" regardless of case and to skip names that
            // are absent, so one property is copied. ForestName comes out null while
            // NetBiosDomainName is kept.
            var copy = new SerializedDirectoryEntry(source, new[] { "CN", "missing" });
            Assert.Equal((source.Name, source.Guid, source.Path, "CORP", (string)null), (copy.Name, copy.Guid, copy.Path, copy.NetBiosDomainName, copy.ForestName));
            Assert.Single(copy.Properties);
            Assert.Equal("u", copy["cn"]);
            // With no field list, both properties are copied.
            Assert.Equal(2, new SerializedDirectoryEntry(source).Properties.Count);
            source.Properties["objectClass"] = new List<string> { "top", "user" };
            // SchemaClasses is expected to come from the objectClass values.
            Assert.Contains("user", new SerializedDirectoryEntry(source).SchemaClasses);
        }

        [Fact]
        public void WebDAVETagIsNameBased()
        {
            // The ETag is a fixed value for a given path.
            Assert.Equal("87857902-70b1-5fe8-8e4a-da282f5296b3", WebDAVHelper.GetFileETag("/a/b.txt"));
            Assert.Equal(WebDAVHelper.GetFileETagGuid("/a/b.txt"), WebDAVHelper.GetFileETagGuid("/a/b.txt"));
            // A different path gives a different ETag.
            Assert.NotEqual(WebDAVHelper.GetFileETag("/a/b.txt"), WebDAVHelper.GetFileETag("/a/c.txt"));
        }
    }
}
