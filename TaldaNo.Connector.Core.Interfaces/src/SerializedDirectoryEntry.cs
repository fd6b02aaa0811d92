namespace TaldaNo.Connector.Core.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Security.Principal;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Serializable representation of a <see cref="DirectoryEntry"/>.
    /// </summary>
    [Serializable]
    public class SerializedDirectoryEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerializedDirectoryEntry"/> class.
        /// </summary>
        public SerializedDirectoryEntry()
        {
            // Both collections ignore case, so "objectClass" and "objectclass" name the same
            // property or class.
            SchemaClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Properties = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            Children = new List<SerializedDirectoryEntry>();
            this.ZENMEZOProperties = new ZENMEZOProperties();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializedDirectoryEntry"/> class.
        /// </summary>
        /// <param name="entry">
        /// A <see cref="DirectoryEntry"/>.
        /// </param>
        /// <param name="netBiosDomainName">A NetBIOS Domain Name.</param>
        /// <param name="forestName"> The forest this serialized entry belongs to.</param>
        /// <param name="recurse">
        /// A value indicating whether to recursively serialize all children of
        /// the given <paramref name="entry"/>.
        /// </param>
        /// <param name="attributes">
        /// A list of attributes to include in the serialized entry. When <see langword="null"/>
        /// all attributes will be retrieved.
        /// </param>
        public SerializedDirectoryEntry(DirectoryEntry entry, string netBiosDomainName, string forestName, bool recurse, string[] attributes)
        {
            // The collections must exist before Wrap, which adds into them.
            SchemaClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Properties = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            Children = new List<SerializedDirectoryEntry>();
            this.ZENMEZOProperties = new ZENMEZOProperties();

            this.Wrap(entry, attributes);
            // These are set after Wrap and even when entry is null, so a null entry yields an
            // otherwise empty object carrying only the two names.
            NetBiosDomainName = netBiosDomainName;
            ForestName = forestName;

            // When recursion is off or entry is null, Children stays empty.
            if (!recurse || entry == null)
            {
                return;
            }

            try
            {
                // Every child gets the same names and attribute list and recurses in turn. If
                // enumeration fails partway, the children added so far are kept and the rest are
                // dropped without an error.
                if (entry.Children != null)
                {
                    // Serialize the children, each of them recursively.
                    foreach (DirectoryEntry child in entry.Children)
                    {
                        Children.Add(new SerializedDirectoryEntry(child, netBiosDomainName, forestName, true, attributes));
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializedDirectoryEntry"/> class.
        /// </summary>
        /// <param name="entry">
        /// A <see cref="SearchResult"/>.
        /// </param>
        /// <param name="netBiosDomainName">A NetBIOS Domain Name.</param>
        /// <param name="forestName">Name of the forest</param>
        /// <param name="attributes">
        /// A list of attributes to include in the serialized entry. When <see langword="null"/>
        /// all attributes will be retrieved. The default value is <see langword="null"/>.
        /// </param>
        public SerializedDirectoryEntry(SearchResult entry, string netBiosDomainName, string forestName, string[] attributes = null)
        {
            SchemaClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Properties = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            Children = new List<SerializedDirectoryEntry>();
            this.ZENMEZOProperties = new ZENMEZOProperties();

            // This takes the same steps as the DirectoryEntry overload, but a search result has no
            // children, so nothing recurses.
            this.Wrap(entry, attributes);
            NetBiosDomainName = netBiosDomainName;
            ForestName = forestName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializedDirectoryEntry"/> class.
        /// </summary>
        /// <param name="entry">
        /// A <see cref="SerializedDirectoryEntry"/>.
        /// </param>
        /// <param name="attributes">
        /// A list of attributes to include in the serialized entry. When <see langword="null"/>
        /// all attributes will be retrieved. The default value is <see langword="null"/>.
        /// </param>
        public SerializedDirectoryEntry(SerializedDirectoryEntry entry, string[] attributes = null)
        {
            SchemaClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Properties = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            Children = new List<SerializedDirectoryEntry>();
            this.ZENMEZOProperties = new ZENMEZOProperties();

            // Only the fields below are copied. ForestName, ZENMEZOProperties and Children keep the
            // defaults set above.
            this.Wrap(entry, attributes);
        }

        /// <summary>
        /// Gets the serialized child entries.
        /// </summary>
        public List<SerializedDirectoryEntry> Children
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the entity resolution properties.
        /// </summary>
        public ZENMEZOProperties ZENMEZOProperties
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the forest this entry belongs to.
        /// </summary>
        public string ForestName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the globally unique identifier of the entry.
        /// </summary>
        public Guid Guid
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the first value associated with the <paramref name="propertyName"/>.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property containing the value to retrieve.
        /// </param>
        /// <returns>
        /// A <see cref="string"/>.
        /// </returns>
        public string this[string propertyName]
        {
            get
            {
                // A missing key and an empty value list both give string.Empty, never an
                // exception.
                if (!this.Properties.ContainsKey(propertyName) || this.Properties[propertyName].Count <= 0)
                {
                    return string.Empty;
                }

                return this.Properties[propertyName][0];
            }
        }

        /// <summary>
        /// Gets the common name.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a Net BIOS Domain Name.
        /// </summary>
        public string NetBiosDomainName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the full distinguished name.
        /// </summary>
        public string Path
        {
            get;
            set;
        }

        /// <summary>
        /// Gets all available properties of the directory entry.
        /// </summary>
        public Dictionary<string, List<string>> Properties
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a collection of class names associated with this entry.
        /// </summary>
        public HashSet<string> SchemaClasses
        {
            get;
            private set;
        }

        /// <summary>
        /// Converts the <paramref name="dn"/> into a DNS name.
        /// </summary>
        /// <param name="dn">
        /// A distinguished name.
        /// </param>
        /// <returns>
        /// A <see cref="string"/>.
        /// </returns>
        private string GetDnsDomainName(string dn)
        {
            // The split ignores case. Everything before the first "DC=" is dropped and each later
            // comma becomes a dot. For example, "CN=x,OU=y,DC=corp,DC=local" splits into
            // "CN=x,OU=y,", "corp," and "local", giving "corp.local". Without any "DC=" the result
            // is empty.
            string[] tokens = Regex.Split(dn, "DC=", RegexOptions.IgnoreCase);
            string domain = string.Empty;

            for (int i = 1; i < tokens.Length; i++)
            {
                domain += tokens[i].Replace(",", ".");
            }

            return domain;
        }

        /// <summary>
        /// Checks whether the given COM object is an IAdsLargeInteger.
        /// </summary>
        /// <param name="value">
        /// The COM object to check.
        /// </param>
        /// <returns>
        /// A <see cref="bool"/>.
        /// </returns>
        private static bool IsComObjectLargeInteger(object value)
        {
            // value must not be null. Only runtime COM wrappers are tested against the interface;
            // managed values return false at once.
            if (!value.GetType().Name.Equals("__ComObject"))
            {
                return false;
            }

            return value is IAdsLargeInteger;
        }

        /// <summary>
        /// Repopulates the SchemaClasses dictionary and is called automatically after
        /// deserialization (BinaryFormatter.Deserialize, SoapFormatter.Deserialize).
        /// </summary>
        /// <param name="context">context</param>
        [OnDeserialized()]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // This rebuilds SchemaClasses from the objectClass values restored with Properties.
            // The set ignores duplicates, so classes already present do no harm.
            this.UpdateSchemaClasses();
        }

        /// <summary>
        /// Updates the schema classes collection from the object classes of the entry.
        /// </summary>
        private void UpdateSchemaClasses()
        {
            // Add the object classes into the schema classes collection.
            if (this.Properties.ContainsKey("objectClass"))
            {
                // Only objectClass feeds the set, and nothing is removed, so repeated calls only
                // add.
                foreach (string objectClass in this.Properties["objectClass"])
                {
                    this.SchemaClasses.Add(objectClass);
                }
            }
        }

        /// <summary>
        /// Serializes the given instance of <see cref="DirectoryEntry"/>.
        /// </summary>
        /// <param name="entry">
        /// A <see cref="DirectoryEntry"/>.
        /// </param>
        /// <param name="attributes">
        /// A list of attributes to include in the serialized entry. When <see langword="null"/> all
        /// attributes will be included.
        /// </param>
        private void Wrap(DirectoryEntry entry, IEnumerable<string> attributes)
        {
            if (entry == null)
            {
                return;
            }

            // Name, Guid and Path are read in separate try blocks, so one failing read stops
            // neither the others nor the property copy.
            try
            {
                this.Name = entry.Name;
            }
            catch (Exception e)
            {
            }

            try
            {
                this.Guid = entry.Guid;
            }
            catch (Exception e)
            {
            }

            try
            {
                this.Path = entry.Path;
            }
            catch (Exception e)
            {
            }

            // Null attributes means every property name the entry reports.
            attributes = attributes ?? entry.Properties.PropertyNames.Cast<string>();

            foreach (string property in attributes)
            {
                try
                {
                    // Each property is wrapped on its own. A failure skips the rest of that
                    // property's values, but values already added remain.
                    this.WrapProperty(property, entry.Properties[property].Cast<object>());
                }
                catch (Exception e)
                {
                }
            }

            // This must follow the property loop, since it reads the copied objectClass values.
            // When attributes omit objectClass, only SchemaClassName below is added.
            this.UpdateSchemaClasses();

            try
            {
                this.SchemaClasses.Add(entry.SchemaClassName);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Serializes the given <paramref name="entry"/>.
        /// </summary>
        /// <param name="entry">
        /// A <see cref="SearchResult"/>.
        /// </param>
        /// <param name="attributes">
        /// A list of attributes to include in the serialized entry. When <see langword="null"/> all
        /// attributes will be included.
        /// </param>
        private void Wrap(SearchResult entry, IEnumerable<string> attributes)
        {
            if (entry == null)
            {
                return;
            }

            try
            {
                // Takes the first string value of "name", or null when there is none.
                this.Name = entry.Properties["name"].OfType<string>().FirstOrDefault();
            }
            catch (Exception e)
            {
            }

            try
            {
                // Takes the first objectGuid value as a Guid, or Guid.Empty when absent.
                // WrapProperty sets Guid again if objectGuid is among the attributes.
                this.Guid = entry.Properties["objectGuid"].OfType<byte[]>()
                    .Select(b => new Guid(b))
                    .FirstOrDefault();
            }
            catch (Exception e)
            {
            }

            try
            {
                this.Path = entry.Path;
            }
            catch (Exception e)
            {
            }

            attributes = attributes ?? entry.Properties.PropertyNames.Cast<string>();

            foreach (string property in attributes)
            {
                try
                {
                    this.WrapProperty(property, entry.Properties[property].Cast<object>());
                }
                catch (Exception e)
                {
                }
            }

            // A SearchResult has no schema class name, so SchemaClasses comes from objectClass
            // only.
            this.UpdateSchemaClasses();
        }

        /// <summary>
        /// Copies the given <paramref name="entry"/>.
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="attributes"></param>
        private void Wrap(SerializedDirectoryEntry entry, IEnumerable<string> attributes)
        {
            if (entry == null)
            {
                return;
            }

            this.Name = entry.Name;
            this.Guid = entry.Guid;
            this.Path = entry.Path;
            this.NetBiosDomainName = entry.NetBiosDomainName;
            // A copy gets a fresh SchemaClasses, filled from the copied objectClass values below.
            this.SchemaClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            attributes = attributes ?? entry.Properties.Keys;

            foreach (var attribute in attributes)
            {
                if (entry.Properties.ContainsKey(attribute))
                {
                    // The value lists are shared with the source, not duplicated, so changing one
                    // entry's list changes the other's. Attributes the source lacks are skipped.
                    Properties[attribute] = entry.Properties[attribute];
                }
            }

            this.UpdateSchemaClasses();
        }

        /// <summary>
        /// Wraps a single property
        /// </summary>
        /// <param name="property"></param>
        /// <param name="values"></param>
        private void WrapProperty(string property, IEnumerable<object> values)
        {
            // The list is created before any value is converted, so a property with no values, or
            // whose first value fails, still appears with an empty list. Repeated names append to
            // the same list.
            if (!this.Properties.ContainsKey(property))
            {
                this.Properties.Add(property, new List<string>());
            }

            foreach (object item in values)
            {
                // Names are compared ignoring case. Each objectGuid value also sets Guid, so with
                // several values the last one wins.
                if (string.Compare(property, "objectguid", true) == 0)
                {
                    Guid guid = new Guid(item as byte[]);
                    this.Properties[property].Add(guid.ToString());
                    this.Guid = guid;
                }
                else if (string.Compare(property, "objectsid", true) == 0)
                {
                    // A binary SID becomes its "S-1-..." string form.
                    SecurityIdentifier sId = new SecurityIdentifier(item as byte[], 0);
                    this.Properties[property].Add(sId.ToString());
                }
                else if (item is string || item is char)
                {
                    this.Properties[property].Add((string)item);
                }
                else if (item is byte[])
                {
                    // Other binary values become "[]=" plus Base64. For example, bytes 1, 2, 3
                    // give "[]=AQID".
                    this.Properties[property].Add(string.Format("[]={0}", Convert.ToBase64String(item as byte[])));
                }
                else
                {
                    if (IsComObjectLargeInteger(item))
                    {
                        IAdsLargeInteger largeInteger = item as IAdsLargeInteger;
                        if (largeInteger != null)
                        {
                            // LowPart goes through uint so its low 32 bits are not sign-extended,
                            // and HighPart supplies the upper 32 bits. For example, HighPart 1 and
                            // LowPart 5 give 4294967301.
                            long longValue = ((long)(uint)largeInteger.LowPart) + (((long)largeInteger.HighPart) << 32);
                            this.Properties[property].Add(longValue.ToString());
                        }
                    }
                    else
                    {
                        // Other types use ToString, so dates follow the current culture's format.
                        this.Properties[property].Add(item.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Defines IADsLargeInteger interface.  Strongly-typed interop for accessing integer8 AD attributes.
        /// </summary>
        [ComImport]
        [Guid("9068270b-0939-11d1-8be1-00c04fd8d503")]
        [InterfaceType(ComInterfaceType.InterfaceIsDual)]
        interface IAdsLargeInteger
        {
            int HighPart { get; set; }

            int LowPart { get; set; }
        }
    }
}
