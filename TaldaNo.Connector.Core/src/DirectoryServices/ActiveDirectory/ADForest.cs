namespace TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.DirectoryServices;
	using System.Globalization;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Runtime.Serialization;
	using System.Security.Permissions;
	using System.Security.Principal;
	using System.Text;

	/// <summary>
	/// Every lazily filled member is rebuilt by Reset, so a new instance or a change of credentials
	/// always starts from an unbound state.
	/// </summary>
	[Serializable]
	public class ADForest
		: DirectoryService
	{
		#region Nested Types

		/// <summary>
		/// Read-only dictionary of attribute schemas whose possible keys are the attribute types
		/// the forest reports; a type counts as present only if a matching attributeSchema object
		/// exists in the schema container. Every mutating member throws NotSupportedException.
		/// </summary>
		[Serializable]
		private class ADAttributes
			: IDictionary<AttributeType, AttributeSchema>, ISerializable
		{
			#region Properties

			public int Count
			{
				// Count builds the whole Keys list, so it looks up the schema of every reported
				// attribute type, querying the directory for each one not yet cached.
				get { return Keys.Count; }
			}

			public bool IsReadOnly
			{
				get { return true; }
			}

			public AttributeSchema this[AttributeType key]
			{
				get
				{
					AttributeSchema attrSchema = null;
					// TryGetValue goes through the per-instance cache, so only the first access to
					// a type contacts the schema container.
					if (!TryGetValue(key, out attrSchema))
					{
						throw new KeyNotFoundException();
					}
					return attrSchema;
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public ICollection<AttributeType> Keys
			{
				get
				{
					List<AttributeType> keys = new List<AttributeType>();
					// Types whose schema lookup returns null are left out, so Keys can be shorter
					// than the list the forest reports.
					foreach (AttributeType key in m_forest.GetAttributeTypes())
					{
						if (ContainsKey(key))
						{
							keys.Add(key);
						}
					}
					return keys.AsReadOnly();
				}
			}

			public ICollection<AttributeSchema> Values
			{
				get
				{
					List<AttributeSchema> values = new List<AttributeSchema>();
					foreach (AttributeType key in Keys)
					{
						values.Add(this[key]);
					}
					return values.AsReadOnly();
				}
			}
			#endregion
			#region Public Methods

			public ADAttributes(ADForest forest)
			{
				m_forest = forest;
			}

			protected ADAttributes(SerializationInfo info, StreamingContext context)
			{
				if (info == null)
				{
					throw new ArgumentNullException("info");
				}

				// These key strings have to match the ones written by GetObjectData, or
				// deserialization fails.
				m_forest = (ADForest)info.GetValue("ADForest::ADAttributes::m_forest", typeof(ADForest));
				m_cachedAttributeSchemas = (Dictionary<AttributeType, AttributeSchema>)info.GetValue("ADForest::ADAttributes::m_cachedAttributeSchemas", typeof(Dictionary<AttributeType, AttributeSchema>));
			}

			#region IDictionary Members

			public void Add(AttributeType key, AttributeSchema value)
			{
				throw new NotSupportedException();
			}

			public void Add(KeyValuePair<AttributeType, AttributeSchema> item)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region ICollection Members

			public void Clear()
			{
				throw new NotSupportedException();
			}

			public bool Contains(KeyValuePair<AttributeType, AttributeSchema> item)
			{
				// Goes through the indexer, so an unknown key throws KeyNotFoundException instead
				// of returning false; the values are compared with the == operator of
				// AttributeSchema.
				return (this[item.Key] == item.Value);
			}

			public bool ContainsKey(AttributeType key)
			{
				AttributeSchema attrSchema = null;
				return TryGetValue(key, out attrSchema);
			}

			public void CopyTo(KeyValuePair<AttributeType, AttributeSchema>[] array, int arrayIndex)
			{
				if (array == null)
				{
					throw new ArgumentNullException("array");
				}
				if (arrayIndex < 0)
				{
					throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "Index out of range.");
				}
				// Example: with arrayIndex 2 and Count 3, an array of length 5 passes and one of
				// length 4 is rejected; computing Count here already costs a full key scan.
				if (((arrayIndex + Count) > array.Length))
				{
					throw new ArgumentException("Index out of range.", "array");
				}
				foreach (KeyValuePair<AttributeType, AttributeSchema> entry in this)
				{
					array[arrayIndex++] = entry;
				}
			}

			#endregion

			public IEnumerator<KeyValuePair<AttributeType, AttributeSchema>> GetEnumerator()
			{
				return new Enumerator(this);
			}

			[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
			public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				if (info == null)
				{
					throw new ArgumentNullException("info");
				}

				info.AddValue("ADForest::ADAttributes::m_forest", m_forest, m_forest.GetType());
				info.AddValue("ADForest::ADAttributes::m_cachedAttributeSchemas", m_cachedAttributeSchemas, typeof(Dictionary<AttributeType, AttributeSchema>));
			}

			#region IDictionary Members

			public bool Remove(AttributeType key)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region ICollection Members

			public bool Remove(KeyValuePair<AttributeType, AttributeSchema> item)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region IEnumerable Members

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion

			#region IDictionary Members

			/// <summary>
			/// A null schema, whether just fetched or cached from an earlier miss, is reported as a
			/// missing key.
			/// </summary>
			public bool TryGetValue(AttributeType key, out AttributeSchema value)
			{
				value = GetAttributeSchema(key);
				return (value != null);
			}

			#endregion

			#endregion
			#region Nested Types

			/// <summary>
			/// Walks the forest's attribute types in order and yields only those that have a
			/// schema, so its sequence matches Keys.
			/// </summary>
			private class Enumerator
				: IEnumerator<KeyValuePair<AttributeType, AttributeSchema>>
			{
				#region Properties

				public KeyValuePair<AttributeType, AttributeSchema> Current
				{
					get
					{
						CheckDisposed();
						return m_current;
					}
				}

				object IEnumerator.Current
				{
					get { return this.Current; }
				}
				#endregion
				#region Public Methods

				public Enumerator(ADAttributes attrs)
				{
					m_attrs = attrs;
					m_enumerator = m_attrs.m_forest.GetAttributeTypes().GetEnumerator();
				}

				#region Destructors

				protected void CheckDisposed()
				{
					if (m_hasDisposed)
					{
						throw new ObjectDisposedException(ToString());
					}
				}

				/// <summary>
				/// The inner enumerator is disposed only on the Dispose(true) path; the finalizer
				/// path just marks the instance disposed, after which Current, MoveNext and Reset
				/// throw ObjectDisposedException.
				/// </summary>
				protected virtual void Dispose(bool isDisposing)
				{
					lock (this)
					{
						if (!m_hasDisposed
							&&
							isDisposing)
						{
							if (m_enumerator != null)
							{
								if (m_enumerator is IDisposable)
								{
									((IDisposable)m_enumerator).Dispose();
								}
							}
						}
						m_hasDisposed = true;
					}
				}

				#endregion

				#region IDisposable Members

				public void Dispose()
				{
					this.Dispose(true);
					GC.SuppressFinalize(this);
				}

				~Enumerator()
				{
					Dispose(false);
				}

				#endregion

				#region IEnumerator Members

				/// <summary>
				/// Keeps advancing the underlying enumerator until a type with a schema is found or
				/// the types run out; on exhaustion m_current keeps the last pair that was yielded.
				/// </summary>
				public bool MoveNext()
				{
					CheckDisposed();
					bool moved;
					do
					{
						moved = m_enumerator.MoveNext();
						if (!moved)
						{
							break;
						}
						AttributeType key = (AttributeType)m_enumerator.Current;
						AttributeSchema attrSchema = m_attrs.GetAttributeSchema(key);
						moved = (attrSchema != null);
						if (moved)
						{
							m_current = new KeyValuePair<AttributeType, AttributeSchema>(key, attrSchema);
						}
					}
					while (!moved);
					return moved;
				}

				public void Reset()
				{
					CheckDisposed();
					// Only rewinds the underlying type enumerator; m_current stays as it was until
					// the next successful MoveNext.
					m_enumerator.Reset();
				}

				#endregion
				#endregion
				#region Fields

				private ADAttributes m_attrs;

				private IEnumerator m_enumerator;

				private KeyValuePair<AttributeType, AttributeSchema> m_current;

				private bool m_hasDisposed;
				#endregion
			}
			#endregion
			#region Fields

			private ADForest m_forest;
			#endregion
			#region Private Methods

			/// <summary>
			/// Searches one level below the schema container for an attributeSchema object whose
			/// lDAPDisplayName equals the attribute name and loads only the three attributes
			/// AttributeSchema needs. A miss is cached as null, so an attribute without a schema is
			/// queried once per instance.
			/// </summary>
			private AttributeSchema GetAttributeSchema(AttributeType attrType)
			{
				AttributeSchema attrSchema = null;
				if (!m_cachedAttributeSchemas.TryGetValue(attrType, out attrSchema))
				{
					// Attribute: attrSchema
					SearchFilter filter = SearchFilter.And(
						// ClassType: attrSchema
						SearchFilter.EqualityMatch(AttributeType.ObjectCategory, "attributeSchema"),
						SearchFilter.EqualityMatch(AttributeType.LdapDisplayName, attrType.AttributeName));
					// FirstOne yields null when nothing matches; the found object is disposed once
					// AttributeSchema has been built from it.
					using (DirectoryObject schemaObj = m_forest.SchemaContainer.Find(SearchScope.OneLevel, filter,
						// Attribute: attrSchema
						AttributeType.LdapDisplayName,
						AttributeType.RdnAttId, AttributeType.IsSingleValued).FirstOne())
					{
						attrSchema = (schemaObj == null) ? null : AttributeSchema.GetAttributeSchema(schemaObj);
						// The surrounding TryGetValue miss guarantees the key is not yet in the
						// cache, so Add does not meet a duplicate here.
						m_cachedAttributeSchemas.Add(attrType, attrSchema);
					}
				}

				return attrSchema;
			}
			#endregion
			#region Fields

			private Dictionary<AttributeType, AttributeSchema> m_cachedAttributeSchemas = new Dictionary<AttributeType, AttributeSchema>();
			#endregion
		}

		/// <summary>
		/// Read-only dictionary of class schemas keyed by the class types the forest reports; works
		/// like ADAttributes, querying classSchema objects instead and caching hits and misses per
		/// instance.
		/// </summary>
		[Serializable]
		private class ADClasses
			: IDictionary<ClassType, ClassSchema>, ISerializable
		{
			#region Properties

			public int Count
			{
				get { return Keys.Count; }
			}

			public bool IsReadOnly
			{
				get { return true; }
			}

			public ClassSchema this[ClassType key]
			{
				get
				{
					ClassSchema classSchema = null;
					if (!TryGetValue(key, out classSchema))
					{
						throw new KeyNotFoundException();
					}
					return classSchema;
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public ICollection<ClassType> Keys
			{
				get
				{
					List<ClassType> keys = new List<ClassType>();
					// Class types without a classSchema object in the schema container are left
					// out.
					foreach (ClassType key in m_forest.GetClassTypes())
					{
						if (ContainsKey(key))
						{
							keys.Add(key);
						}
					}
					return keys.AsReadOnly();
				}
			}

			public ICollection<ClassSchema> Values
			{
				get
				{
					List<ClassSchema> values = new List<ClassSchema>();
					foreach (ClassType key in this.Keys)
					{
						values.Add(this[key]);
					}
					return values.AsReadOnly();
				}
			}
			#endregion
			#region Public Methods

			public ADClasses(ADForest forest)
			{
				m_forest = forest;
			}

			protected ADClasses(SerializationInfo info, StreamingContext context)
			{
				if (info == null)
				{
					throw new ArgumentNullException("info");
				}

				m_forest = (ADForest)info.GetValue("ADForest::ADClasses::m_forest", typeof(ADForest));
				m_cachedClassSchemas = (Dictionary<ClassType, ClassSchema>)info.GetValue("ADForest::ADClasses::m_cachedClassSchemas", typeof(Dictionary<ClassType, ClassSchema>));
			}

			#region IDictionary Members

			public void Add(ClassType key, ClassSchema value)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region ICollection Members

			public void Add(KeyValuePair<ClassType, ClassSchema> item)
			{
				throw new NotSupportedException();
			}

			public void Clear()
			{
				throw new NotSupportedException();
			}

			public bool Contains(KeyValuePair<ClassType, ClassSchema> item)
			{
				// Unknown keys throw KeyNotFoundException through the indexer; values are compared
				// with the == operator of ClassSchema.
				return (this[item.Key] == item.Value);
			}

			public bool ContainsKey(ClassType key)
			{
				ClassSchema classSchema = null;
				return TryGetValue(key, out classSchema);
			}

			public void CopyTo(KeyValuePair<ClassType, ClassSchema>[] array, int arrayIndex)
			{
				if (array == null)
				{
					throw new ArgumentNullException("array");
				}
				if (arrayIndex < 0)
				{
					throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "Index out of range.");
				}
				// Count is computed by a full key scan, which can query the schema container for
				// every class type not yet cached.
				if (((arrayIndex + Count) > array.Length))
				{
					throw new ArgumentException("Index out of range.", "array");
				}
				foreach (KeyValuePair<ClassType, ClassSchema> entry in this)
				{
					array[arrayIndex++] = entry;
				}
			}

			#endregion

			#region ICollection Members

			/// <summary>
			/// Loads the display name, superclass, default security descriptor and the may-contain,
			/// must-contain and auxiliary class lists (user and system variants), which
			/// ClassSchema.GetClassSchema builds from; a null result is cached like a hit.
			/// </summary>
			private ClassSchema GetClassSchema(ClassType classType)
			{
				ClassSchema classSchema = null;
				if (!m_cachedClassSchemas.TryGetValue(classType, out classSchema))
				{
					// Attribute: classSchema
					SearchFilter filter = SearchFilter.And(
						// ClassType: classSchema
						SearchFilter.EqualityMatch(AttributeType.ObjectCategory, "classSchema"),
						SearchFilter.EqualityMatch(AttributeType.LdapDisplayName, classType.Name));
					using (DirectoryObject schemaObj = m_forest.SchemaContainer
						.Find(SearchScope.OneLevel, filter,
						// Attribute: classSchema
						AttributeType.LdapDisplayName,
						AttributeType.SubClassOf,
						AttributeType.DefaultSecurityDescriptor,
						AttributeType.MayContain,
						AttributeType.SystemMayContain,
						AttributeType.MustContain,
						AttributeType.SystemMustContain,
						AttributeType.AuxiliaryClass,
						AttributeType.SystemAuxiliaryClass).FirstOne())
					{
						classSchema = (schemaObj == null) ? null : ClassSchema.GetClassSchema(schemaObj);
						m_cachedClassSchemas.Add(classType, classSchema);
					}
				}

				return classSchema;
			}
			#endregion

			public IEnumerator<KeyValuePair<ClassType, ClassSchema>> GetEnumerator()
			{
				return new Enumerator(this);
			}

			[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
			public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				if (info == null)
				{
					throw new ArgumentNullException("info");
				}

				info.AddValue("ADForest::ADClasses::m_forest", m_forest, m_forest.GetType());
				info.AddValue("ADForest::ADClasses::m_cachedClassSchemas", m_cachedClassSchemas, typeof(Dictionary<ClassType, ClassSchema>));
			}

			public bool Remove(ClassType key)
			{
				throw new NotSupportedException();
			}

			#region ICollection Members

			public bool Remove(KeyValuePair<ClassType, ClassSchema> item)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region IEnumerable Members

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion

			#region IDictionary Members

			public bool TryGetValue(ClassType key, out ClassSchema value)
			{
				value = GetClassSchema(key);
				return (value != null);
			}

			#endregion
			#endregion
			#region Nested Types

			/// <summary>
			/// Yields only class types that resolve to a schema, in the order the forest reports
			/// them.
			/// </summary>
			private class Enumerator
				: IEnumerator<KeyValuePair<ClassType, ClassSchema>>
			{
				#region Properties

				public KeyValuePair<ClassType, ClassSchema> Current
				{
					get
					{
						CheckDisposed();
						return m_current;
					}
				}

				object IEnumerator.Current
				{
					get { return this.Current; }
				}
				#endregion
				#region Public Methods

				public Enumerator(ADClasses classes)
				{
					m_classes = classes;
					m_enumerator = m_classes.m_forest.GetClassTypes().GetEnumerator();
				}

				#region Destructors

				protected void CheckDisposed()
				{
					if (m_hasDisposed)
					{
						throw new ObjectDisposedException(ToString());
					}
				}

				protected virtual void Dispose(bool isDisposing)
				{
					lock (this)
					{
						if (!m_hasDisposed
							&&
							isDisposing)
						{
							if (m_enumerator != null)
							{
								if (m_enumerator is IDisposable)
								{
									((IDisposable)m_enumerator).Dispose();
								}
							}
						}
						m_hasDisposed = true;
					}
				}

				#endregion

				#region IDisposable Members

				public void Dispose()
				{
					this.Dispose(true);
					GC.SuppressFinalize(this);
				}

				~Enumerator()
				{
					Dispose(false);
				}

				#endregion

				#region IEnumerator Members

				/// <summary>
				/// Skips class types whose schema lookup returns null and returns false only when
				/// the underlying types are exhausted.
				/// </summary>
				public bool MoveNext()
				{
					CheckDisposed();
					bool moved;
					do
					{
						moved = m_enumerator.MoveNext();
						if (!moved)
						{
							break;
						}
						ClassType key = (ClassType)m_enumerator.Current;
						ClassSchema classSchema = m_classes.GetClassSchema(key);
						moved = (classSchema != null);
						if (moved)
						{
							m_current = new KeyValuePair<ClassType, ClassSchema>(key, classSchema);
						}
					}
					while (!moved);
					return moved;
				}

				public void Reset()
				{
					CheckDisposed();
					m_enumerator.Reset();
				}

				#endregion
				#endregion
				#region Fields

				private ADClasses m_classes;

				private IEnumerator m_enumerator;

				private KeyValuePair<ClassType, ClassSchema> m_current;

				private bool m_hasDisposed;
				#endregion
			}
			#endregion
			#region Fields

			private ADForest m_forest;

			private Dictionary<ClassType, ClassSchema> m_cachedClassSchemas = new Dictionary<ClassType, ClassSchema>();
			#endregion
		}

		/// <summary>
		/// Connection settings for one naming context: server, naming context DN and credentials.
		/// The property accessors lock the instance, while the copy constructor and CreateInstance
		/// write the fields directly.
		/// </summary>
		[Serializable]
		internal sealed class ADConfigurationData
		{
			#region Properties

			internal string NCName
			{
				get
				{
					string _value = null;
					lock (this)
					{
						_value = m_ncName;
					}
					return _value;
				}
				set
				{
					lock (this)
					{
						m_ncName = value;
					}
				}
			}

			internal string Password
			{
				get
				{
					lock (this)
					{
						return m_password;
					}
				}
				set
				{
					lock (this)
					{
						m_password = value;
					}
				}
			}

			internal string Server
			{

				get
				{
					string _value = null;
					lock (this)
					{
						_value = m_server;
					}
					return _value;
				}
				set
				{
					lock (this)
					{
						m_server = value;
					}
				}
			}

			internal string Username
			{
				get
				{
					string _value = null;
					lock (this)
					{
						_value = m_username;
					}
					return _value;
				}
				set
				{
					lock (this)
					{
						m_username = value;
					}
				}
			}
			#endregion
			#region Public Methods

			internal ADConfigurationData()
			{
			}

			/// <summary>
			/// Copies the four fields, so later changes to the copy do not alter the source
			/// instance.
			/// </summary>
			internal ADConfigurationData(ADConfigurationData source)
			{
				this.m_server = source.m_server;
				this.m_ncName = source.m_ncName;
				this.m_username = source.m_username;
				this.m_password = source.m_password;
			}

			internal static ADConfigurationData CreateInstance(string server, string ncName)
			{
				return CreateInstance(server, ncName, null, null);
			}

			internal static ADConfigurationData CreateInstance(string server, string ncName, string username, string password)
			{
				return new ADConfigurationData
				{
					m_server = server,
					m_ncName = ncName,
					m_username = username,
					m_password = password,
				};
			}

			/// <summary>
			/// Turns a domain naming context into a DNS name, e.g. "DC=corp,DC=example,DC=org"
			/// becomes "corp.example.org". An NCName that does not start with the case-sensitive
			/// prefix "DC=" gives null; NCName has to be set.
			/// </summary>
			internal string GetDomain()
			{
				string domainName = null;
				string dn = this.NCName;
				if (dn.StartsWith("DC="))
				{
					dn = dn.Substring(3);
					domainName = dn.Replace(",DC=", ".");
				}
				return domainName;
			}

			internal string GetDomainCredential()
			{
				string domain = this.GetDomain();
				string username = this.Username;
				string credential = username;
				if (username.Contains("\\"))
				{
					credential = username;
				}
				else if (!username.Contains("@"))
				{
					credential = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", domain, username);
				}
				else
				{
					credential = username;
				}
				return credential;
			}
			#endregion
			#region Fields

			private string m_server;

			private string m_ncName;

			private string m_username;

			private string m_password;
			#endregion
		}

		/// <summary>
		/// Live view over the forest's domain dictionary: Count, Contains and enumeration go
		/// through its Values, which binds the dictionary on first use.
		/// </summary>
		private class ADDomainCollectionImpl
			: ADDomainCollection
		{
			#region Properties

			public override int Count
			{
				get { return m_parent.m_domains.Values.Count; }
			}

			public override ADDomain this[string domainName]
			{
				get
				{
					ADDomain domain = null;
					// DomainNameMap is the forest's ADDomainDictionary, so lookup by DNS name or
					// naming context name is handled there; an unknown name gives null rather than
					// an exception.
					if (!m_parent.DomainNameMap.TryGetValue(domainName, out domain))
					{
						domain = null;
					}
					return domain;
				}
			}
			#endregion
			#region Public Methods

			public ADDomainCollectionImpl(ADForest parent)
			{
				m_parent = parent;
			}

			public override bool Contains(ADDomain item)
			{
				return m_parent.m_domains.Values.Contains(item);
			}

			#region IEnumerable members

			public override IEnumerator<ADDomain> GetEnumerator()
			{
				return m_parent.m_domains.Values.GetEnumerator();
			}
			#endregion
			#endregion
			#region Fields

			private ADForest m_parent;
			#endregion
		}

		/// <summary>
		/// Maps domain DNS names to ADDomain objects and also keeps lookups by naming context DN
		/// and by domain SID; all three maps stay null until Bind fills them.
		/// </summary>
		[Serializable]
		private class ADDomainDictionary
			: LateBindingDictionary<string, ADDomain>
		{
			#region Properties

			internal IDictionary<SecurityIdentifier, ADDomain> SidToDomainMap
			{
				get
				{
					// Binding first means callers never see the SID map before binding has been
					// attempted; it can still be null if binding failed.
					Bind();
					return m_sidToDomain;
				}
			}
			#endregion
			#region Public Methods

			public ADDomainDictionary(ADForest forest)
			{
				this.m_forest = forest;
			}

			protected ADDomainDictionary(SerializationInfo info, StreamingContext context)
				: base(info, context)
			{
				this.m_forest = (ADForest)info.GetValue("ADForest::ADDomainDictionary::m_forest", typeof(ADForest));
				this.m_domainNameToDomain = (Dictionary<string, ADDomain>)info.GetValue("ADForest::ADDomainDictionary::m_domainNameToDomain", typeof(Dictionary<string, ADDomain>));
				this.m_ncNameToDomain = (Dictionary<string, ADDomain>)info.GetValue("ADForest::ADDomainDictionary::m_ncNameToDomain", typeof(Dictionary<string, ADDomain>));
				// A stored count of -1 means the SID map was null when serialized; otherwise each
				// pair sits under indexed keys, e.g. a count of 2 reads sid-0/domain-0 and
				// sid-1/domain-1, with the SID kept as its string form.
				int count = info.GetInt32("ADForest::ADDomainDictionary::m_sidToDomain::sidCount");
				if (count >= 0)
				{
					m_sidToDomain = new Dictionary<SecurityIdentifier, ADDomain>();
					for (int i = 0; i < count; i++)
					{
						string sidKey = String.Format(CultureInfo.InvariantCulture, "ADForest::ADDomainDictionary::m_sidToDomain::sid-{0}", i);
						string domainKey = String.Format(CultureInfo.InvariantCulture, "ADForest::ADDomainDictionary::m_sidToDomain::domain-{0}", i);
						SecurityIdentifier sid = new SecurityIdentifier(info.GetString(sidKey));
						ADDomain domain = (ADDomain)info.GetValue(domainKey, typeof(ADDomain));
						m_sidToDomain.Add(sid, domain);
					}
				}
			}
			#region IDictionary Members

			public override void Clear()
			{
				// The three maps are cleared only when the name map holds entries.
				if (m_domainNameToDomain != null
					&&
					m_domainNameToDomain.Count > 0)
				{
					m_domainNameToDomain.Clear();
					m_ncNameToDomain.Clear();
					m_sidToDomain.Clear();
				}
			}

			#endregion

			/// <summary>
			/// Disposes every domain in the name map before clearing the maps; the base disposal
			/// runs on every call, including the finalizer path.
			/// </summary>
			protected override void Dispose(bool isDisposing)
			{
				lock (this)
				{
					if (!this.HasDisposed
						&&
						isDisposing)
					{
						if (m_domainNameToDomain != null
							&&
							m_domainNameToDomain.Count > 0)
						{
							foreach (ADDomain domain in m_domainNameToDomain.Values)
							{
								domain.Dispose();
							}
							this.Clear();
						}
					}
					base.Dispose(isDisposing);
				}
			}
			#region LateBindingDictionary Members

			protected override bool GetKeysCount(out int count)
			{
				this.Bind();
				// Binding beforehand means the count reflects the domains found by the global
				// catalog or domain controller search.
				count = this.m_domainNameToDomain.Count;
				return true;
			}

			protected override IEnumerator GetKeysEnumerator()
			{
				this.Bind();
				return this.m_domainNameToDomain.Keys.GetEnumerator();
			}

			[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
			public override void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("ADForest::ADDomainDictionary::m_forest", this.m_forest, typeof(ADForest));
				info.AddValue("ADForest::ADDomainDictionary::m_domainNameToDomain", this.m_domainNameToDomain, typeof(Dictionary<string, ADDomain>));
				info.AddValue("ADForest::ADDomainDictionary::m_ncNameToDomain", this.m_ncNameToDomain, typeof(Dictionary<string, ADDomain>));

				// Writes -1 for a null map and 0 for an empty one so the deserializing constructor
				// can tell the two apart.
				int count = this.m_sidToDomain == null ? -1 : this.m_sidToDomain.Count;
				info.AddValue("ADForest::ADDomainDictionary::m_sidToDomain::sidCount", count);
				if (count > 0)
				{
					int i = 0;
					foreach (SecurityIdentifier sid in this.m_sidToDomain.Keys)
					{
						string sidKey = String.Format(CultureInfo.InvariantCulture, "ADForest::ADDomainDictionary::m_sidToDomain::sid-{0}", i);
						string domainKey = String.Format(CultureInfo.InvariantCulture, "ADForest::ADDomainDictionary::m_sidToDomain::domain-{0}", i);
						info.AddValue(sidKey, sid.ToString(), typeof(string));
						info.AddValue(domainKey, this.m_sidToDomain[sid], typeof(ADDomain));
						i++;
					}
				}
				base.GetObjectData(info, context);
			}

			protected override ADDomain GetValue(string key)
			{
				ADDomain dom = null;

				// Connected domain will also be in Keys collection.
				// However, the Connected domain will be DomainController object
				// and will have all the properties whereas the dom object
				// returned from this function will not have all the properties loaded
				// since they are encoded differently.
				// => shortcircuit and return connected domain from here.
				ADDomain connected = this.m_forest.ConnectedDomain;
				if (key.Equals(connected.ToString(), StringComparison.InvariantCultureIgnoreCase))
				{
					return connected;
				}

				// Lookup order: DNS name, then naming context DN, then a case-insensitive scan of
				// the DNS names.
				this.Bind();
				if (m_domainNameToDomain.ContainsKey(key))
				{
					dom = m_domainNameToDomain[key];
				}
				else if (m_ncNameToDomain.ContainsKey(key))
				{
					dom = m_ncNameToDomain[key];
				}
				else
				{
					// Check the domain names irrespective of the case.
					foreach (string domName in m_domainNameToDomain.Keys)
					{
						if (String.Equals(domName, key, StringComparison.OrdinalIgnoreCase))
						{
							dom = m_domainNameToDomain[domName];
							break;
						}
					}
				}
				return dom;
			}

			protected override bool GetValuesCount(out int count)
			{
				return GetKeysCount(out count);
			}

			/// <summary>
			/// Applies the same three checks as GetValue, but without its connected-domain
			/// shortcut.
			/// </summary>
			protected override bool IsValidKey(string key)
			{
				bool isValid = false;
				this.Bind();
				isValid =
					isValid
					||
					m_domainNameToDomain.ContainsKey(key)
					||
					m_ncNameToDomain.ContainsKey(key);
				if (!isValid)
				{
					// Check the domain names irrespective of the case.
					foreach (string domName in m_domainNameToDomain.Keys)
					{
						if (String.Equals(domName, key, StringComparison.OrdinalIgnoreCase))
						{
							isValid = true;
							break;
						}
					}
				}
				return isValid;
			}

			#endregion
			#endregion

			/// <summary>
			/// Domain SID to domain; null until a bind succeeds, and domains whose SID could not be
			/// read are absent from it.
			/// </summary>
			internal Dictionary<SecurityIdentifier, ADDomain> m_sidToDomain;

			#region Internal Methods
			#region Private Methods

			/// <summary>
			/// GcBind is tried first; it returns early without a default global catalog and catches
			/// its own connection failures, leaving the maps null, in which case DcBind reads the
			/// domains through the domain controller. Exceptions from DcBind propagate.
			/// </summary>
			private void Bind()
			{
				if (m_domainNameToDomain == null)
				{
					GcBind();
				}
				if (m_domainNameToDomain == null)
				{
					DcBind();
				}
			}

			/// <summary>
			/// Searches the whole forest through the global catalog for domainDNS objects and
			/// builds the three maps from them, registering a configuration entry for each domain.
			/// The maps are assigned only after the whole loop finishes, so a failure midway leaves
			/// the dictionary unbound and DcBind runs instead.
			/// </summary>
			private void GcBind()
			{
				if (String.IsNullOrEmpty(this.m_forest.DefaultGlobalCatalog))
				{
					return;
				}

				if (m_domainNameToDomain == null)
				{
					// Attribute: domainDNS
					SearchFilter filter = SearchFilter.IsClass(ClassType.DomainDns);
					using (ADDomain connectedDomain = m_forest.ConnectedDomain)
					{
						try
						{
							// m_forest.Find uses the default global catalog and throws
							// GCNotAvailableException when none is known, which is caught below.
							IDirectoryObjectCollection objects = m_forest.Find(filter,
								AttributeType.ObjectClass,
								AttributeType.ObjectCategory,
								AttributeType.ObjectSid,
								AttributeType.DistinguishedName,
								AttributeType.CanonicalName);
							Dictionary<string, ADDomain> domNameMap = new Dictionary<string, ADDomain>(StringComparer.OrdinalIgnoreCase);
							Dictionary<string, ADDomain> ncNameMap = new Dictionary<string, ADDomain>(StringComparer.OrdinalIgnoreCase);
							Dictionary<SecurityIdentifier, ADDomain> sidMap = new Dictionary<SecurityIdentifier, ADDomain>();

							foreach (DirectoryObject domainObject in objects)
							{
								DistinguishedName dn = domainObject.DN;
								string canonicalName = dn.CanonicalName.ToString();
								// The canonical name of a domain ends with '/'.
								string dnsDomainName = canonicalName.Remove(canonicalName.Length - 1, 1);
								if (ADForest.IgnoredDomains == null
									||
									!ADForest.IgnoredDomains.Contains(dnsDomainName, StringComparer.OrdinalIgnoreCase))
								{
									string dnDomainName = dn.ToString();
									SecurityIdentifier securityIdentifier = (SecurityIdentifier)domainObject.Properties[AttributeType.ObjectSid];
									ADDomain newDomain = ADDomain.CreateInstance(m_forest, dnDomainName, dnsDomainName, null);
									// When two objects give the same DNS name the first one found
									// is kept.
									if (!domNameMap.ContainsKey(dnsDomainName))
									{
										domNameMap.Add(dnsDomainName, newDomain);
										ncNameMap.Add(dnDomainName, newDomain);
										if (securityIdentifier != null)
										{
											sidMap.Add(securityIdentifier, newDomain);
										}
										// Each domain is recorded in the forest configuration
										// under its naming context name with the forest's
										// credentials; ConfigurationImpl.Add replaces an earlier
										// entry for the same name.
										ADForest.ADConfigurationData _config = ADForest.ADConfigurationData.CreateInstance(
											dnsDomainName, dnDomainName, m_forest.UserName, m_forest.Password);
										((ConfigurationImpl)m_forest.Configuration).Add(_config);
									}
								}
							}

							// The three maps are assigned together under the lock so a reader
							// holding the lock never sees a partly assigned set.
							lock (this)
							{
								m_domainNameToDomain = domNameMap;
								m_ncNameToDomain = ncNameMap;
								m_sidToDomain = sidMap;
							}
						}
						catch (GCNotAvailableException)
						{
							// Left unbound; the domain controller is used instead.
						}
						catch (ServerNotOperationalException)
						{
							// Left unbound; the domain controller is used instead.
						}
						catch (AuthenticationException)
						{
							// Left unbound; the domain controller is used instead.
						}
					}
				}
			}

			/// <summary>
			/// Reads the domain list through the connected domain controller in two passes:
			/// trustedDomain objects under the connected domain's naming context supply SIDs keyed
			/// by partner name, then crossRef objects in the configuration container filtered by
			/// the domain system flag supply each domain's DNS root and naming context. Ignored
			/// domains and repeated DNS names are skipped.
			/// </summary>
			private void DcBind()
			{
				if (m_domainNameToDomain == null)
				{
					Dictionary<string, ADDomain> domNameMap = new Dictionary<string, ADDomain>(StringComparer.OrdinalIgnoreCase);
					Dictionary<string, ADDomain> ncNameMap = new Dictionary<string, ADDomain>(StringComparer.OrdinalIgnoreCase);
					Dictionary<SecurityIdentifier, ADDomain> sidMap = new Dictionary<SecurityIdentifier, ADDomain>();
					Dictionary<string, SecurityIdentifier> trustedDomainsSidMap = new Dictionary<string, SecurityIdentifier>(StringComparer.OrdinalIgnoreCase);

					// Add all trusted domains to trusteddomainsSIDMap
					// Attribute: trustedDomain
					SearchFilter filter = SearchFilter.IsClass(ClassType.TrustedDomain);
					NamingContext context = m_forest.ConnectedDomain;
					DirectoryObject searchRoot = m_forest.DomainController.GetDirectoryObject(DistinguishedName.Get(context.NCName));
					using (IDirectoryObjectCollection objects = searchRoot.Find(SearchScope.Subtree, filter,
						// Attribute: trust
						AttributeType.TrustParent,
						AttributeType.SecurityIdentifier))
					{
						foreach (DirectoryObject dnsRootObject in objects)
						{
							string dnsRoot = (string)dnsRootObject.Properties[AttributeType.TrustPartner];
							SecurityIdentifier securityIdentifier = (SecurityIdentifier)dnsRootObject.Properties[AttributeType.SecurityIdentifier];
							trustedDomainsSidMap.Add(dnsRoot, securityIdentifier);
						}
					}

					// Get the domains of the crossRef partition
					// Attribute: crossRef
					filter = SearchFilter.And(
						// ClassType: crossRef
						SearchFilter.IsClass(ClassType.CrossRef),
						SearchFilter.BitwiseAnd(AttributeType.SystemFlags, ADDomain.MASK_SYSTEM_FLAGS_DOMAIN));
					DirectoryObject configContext = m_forest.ConfigurationContainer;
					using (IDirectoryObjectCollection objects =
						configContext.Find(SearchScope.Subtree, filter,
						// Attribute: crossRef
						AttributeType.DnsRoot,
						AttributeType.NCName,
						AttributeType.TrustParent))
					{
						// A separate DomainController on the server the forest was created for,
						// used to replace the connected domain's entry and to read domain SIDs.
						DomainController connectedDc = new DomainController(m_forest, m_forest.m_server);

						foreach (DirectoryObject dnsRootObject in objects)
						{
							string dnsDomainName = (string)dnsRootObject.Properties[AttributeType.DnsRoot];
							string dnDomainName = (string)dnsRootObject.Properties[AttributeType.NCName];
							if (ADForest.IgnoredDomains == null
								||
								!ADForest.IgnoredDomains.Contains(dnsDomainName, StringComparer.OrdinalIgnoreCase))
							{
								if (!domNameMap.ContainsKey(dnsDomainName))
								{
									ADDomain newDomain = ADDomain.CreateInstance(m_forest, dnsRootObject);
									// The connected domain's entry uses the controller's own
									// domain object, which carries the properties the connected
									// domain has, matching the shortcut in GetValue.
									if (newDomain.NCName == connectedDc.Domain.NCName)
									{
										newDomain = connectedDc.Domain;
									}
									domNameMap.Add(dnsDomainName, newDomain);
									ncNameMap.Add(dnDomainName, newDomain);
									// Domains without a trustedDomain object get their SID from
									// the objectSid of their root object; failures while reading
									// it leave the domain mapped by name and naming context but
									// without a SID entry.
									if (!trustedDomainsSidMap.ContainsKey(dnsDomainName))
									{
										try
										{
											// Attribute: object
											using (DirectoryObject domainRootObject = connectedDc.GetDirectoryObject(DistinguishedName.Get(newDomain.NCName)))
											{
												SecurityIdentifier securityIdentifier = domainRootObject == null
													? null
													: (SecurityIdentifier)domainRootObject.Properties[AttributeType.ObjectSid];
												if (securityIdentifier != null)
												{
													sidMap.Add(securityIdentifier, newDomain);
												}
											}
										}
										catch (ServerNotOperationalException)
										{
											// The domain is kept without its SID.
										}
										catch (UnauthorizedAccessException)
										{
											// The domain is kept without its SID.
										}
										catch (AuthenticationException)
										{
											// The domain is kept without its SID.
										}
									}
									else
									{
										// For trusted partners the SID comes from the
										// trustedDomain object read in the first pass.
										sidMap.Add(trustedDomainsSidMap[dnsDomainName], newDomain);
									}
									ADForest.ADConfigurationData _config = ADForest.ADConfigurationData.CreateInstance(
										dnsDomainName, dnDomainName, m_forest.UserName, m_forest.Password);
									((ConfigurationImpl)m_forest.Configuration).Add(_config);
								}
							}
						}
					}

					lock (this)
					{
						m_domainNameToDomain = domNameMap;
						m_ncNameToDomain = ncNameMap;
						m_sidToDomain = sidMap;
					}
				}
			}

			#endregion
			#endregion
			#region Fields

			private Dictionary<string, ADDomain> m_domainNameToDomain;

			private Dictionary<string, ADDomain> m_ncNameToDomain;

			private ADForest m_forest;
			#endregion
		}

		/// <summary>
		/// Holds a default connection plus a cache of connection settings keyed by naming context
		/// name. The cache dictionary is passed by reference to configurations made by Pick and to
		/// forests created from a configuration, so entries added by any of them are seen by all.
		/// </summary>
		[Serializable]
		internal class ConfigurationImpl
			: Configuration
		{
			#region Properties

			internal Dictionary<string, ADForest.ADConfigurationData> Cache
			{
				get
				{
					Dictionary<string, ADForest.ADConfigurationData> _value = null;
					lock (this)
					{
						_value = m_ncName2cfgMap;
					}
					return _value;
				}
			}

			internal ADForest.ADConfigurationData DefaultConnection
			{
				get
				{
					ADForest.ADConfigurationData _value = null;
					lock (this)
					{
						_value = m_defualt;
					}
					return _value;
				}
			}

			/// <summary>
			/// Returns the cached settings for the naming context name, or null when there are
			/// none.
			/// </summary>
			internal ADForest.ADConfigurationData this[string ncName]
			{
				get
				{
					ADForest.ADConfigurationData _value = null, d = null;
					lock (this)
					{
						if (m_ncName2cfgMap.ContainsKey(ncName))
						{
							_value = m_ncName2cfgMap[ncName];
						}
						else
						{
							_value = d;
						}
					}
					return _value;
				}
			}
			#endregion
			#region Public Methods

			internal ConfigurationImpl()
				: this(new ADForest.ADConfigurationData(), new Dictionary<string, ADForest.ADConfigurationData>())
			{
			}

			internal ConfigurationImpl(ADForest.ADConfigurationData defaultConnection, Dictionary<string, ADForest.ADConfigurationData> map)
			{
				m_defualt = defaultConnection;
				m_ncName2cfgMap = map;
			}

			/// <summary>
			/// Null is rejected; otherwise the entry for the configuration's NCName is added or
			/// replaced, so the last registration wins.
			/// </summary>
			internal void Add(ADForest.ADConfigurationData configuration)
			{
				if (null == configuration)
				{
					throw new ArgumentException();
				}
				lock (this)
				{
					string key = configuration.NCName;
					if (!m_ncName2cfgMap.ContainsKey(key))
					{
						m_ncName2cfgMap.Add(key, configuration);
					}
					else
					{
						m_ncName2cfgMap[key] = configuration;
					}
				}
			}

			/// <summary>
			/// Returns a configuration whose default connection is the cached entry for the naming
			/// context (the same instance, not a copy) or a new entry with only NCName set, sharing
			/// the same cache.
			/// </summary>
			public override Configuration Pick(NamingContext nc)
			{
				ADForest.ADConfigurationData configuration = this[nc.NCName];
				if (configuration == null)
				{
					configuration = new ADForest.ADConfigurationData();
					configuration.NCName = nc.NCName;
				}
				return new ADForest.ConfigurationImpl(configuration, m_ncName2cfgMap);
			}
			#endregion
			#region private Fields

			private Dictionary<string, ADForest.ADConfigurationData> m_ncName2cfgMap = new Dictionary<string, ADForest.ADConfigurationData>();

			private const string NULL_SERVER = "%%NULL%%";

			private ADForest.ADConfigurationData m_defualt;
			#endregion
		}

		/// <summary>
		/// Lazily lists the host names of the enterprise global catalogs found below the parent of
		/// the current site, i.e. across all sites; the nTDSDSA objects are searched once and kept
		/// in m_gcs.
		/// </summary>
		[Serializable]
		private class GlobalCatalogServerCollection
			: LateBindingCollection<DirectoryObject, string>
		{
			#region Properties

			public override int Count
			{
				get { return Keys.Count; }
			}

			private ICollection<DirectoryObject> Keys
			{
				get
				{
					// Searched on first use and kept for the collection's lifetime, including
					// across serialization.
					if (m_gcs == null)
					{
						m_gcs = ADForest.FindGlobalCatalogs(m_forest.CurrentSite.Parent);
					}
					return m_gcs;
				}
			}
			#endregion
			#region Public Methods

			public GlobalCatalogServerCollection(ADForest forest)
			{
				m_forest = forest;
			}

			protected GlobalCatalogServerCollection(SerializationInfo info, StreamingContext context)
				: base(info, context)
			{
				if (info == null)
				{
					throw new ArgumentNullException("info");
				}

				m_forest = (ADForest)info.GetValue("ADForest::GlobalCatalogCollection::m_forest", typeof(ADForest));
				// These key strings have to match the ones written by GetObjectData.
				m_gcs = (ICollection<DirectoryObject>)info.GetValue("ADForest::GlobalCatalogCollection::m_gcs", typeof(ICollection<DirectoryObject>));
			}

			protected override IEnumerator GetKeysEnumerator()
			{
				return Keys.GetEnumerator();
			}

			[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
			public override void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				if (info == null)
				{
					throw new ArgumentNullException("info");
				}

				info.AddValue("ADForest::GlobalCatalogCollection::m_forest", m_forest, m_forest.GetType());
				info.AddValue("ADForest::GlobalCatalogCollection::m_gcs", m_gcs, typeof(ICollection<DirectoryObject>));
				base.GetObjectData(info, context);
			}

			/// <summary>
			/// The nTDSDSA object's parent is the server object, which holds dNSHostName; the
			/// method reports success even when that value is null.
			/// </summary>
			protected override bool GetReturnValue(DirectoryObject key, out string value)
			{
				value = (string)key.Parent.Properties[AttributeType.DnsHostName];
				return true;
			}
			#endregion
			#region Fields

			private ADForest m_forest;

			private ICollection<DirectoryObject> m_gcs;
			#endregion
		}
		#endregion
		#region Enumerations

		/// <summary>
		/// Values read from the rootDSE forestFunctionality attribute are cast straight to this
		/// enum, so a number above 3 becomes an unnamed value.
		/// </summary>
		public enum FunctionalityLevel
		{
			Unknown = -1,   // Additional value: This is a flag to indicate that the FunctionalityLevel hasn't been determined yet.
			Windows2000MixedMode = 0,
			Windows2003InterimMode = 1, // Further distinguished only by schema version.
			Windows2003Mode = 2,
			Windows2008Mode = 3
		}
		#endregion
		#region Public Methods

		static ADForest()
		{
			// Page size used by the searcher in Find; the static setter changes it for every
			// forest.
			LdapPageSize = 500;
		}

		/// <summary>
		/// Server may be null, as with CreateInstance(); Reset builds the lazily filled members
		/// against it.
		/// </summary>
		protected ADForest(string server)
			: base(server)
		{
			m_server = server;
			this.Reset();
		}

		protected ADForest(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Each key has to match the one GetObjectData writes.
			this.m_domainController = (DomainController)info.GetValue("ADForest::m_domainController", typeof(DomainController));
			this.m_schema = (DirectorySchema)info.GetValue("ADForest::m_schema", typeof(DirectorySchema));
			this.m_globalCatalogs = (GlobalCatalogServerCollection)info.GetValue("ADForest::m_globalCatalogs", typeof(GlobalCatalogServerCollection));
			this.m_domains = (ADDomainDictionary)info.GetValue("ADForest::m_domains", typeof(ADDomainDictionary));
			this.m_schemaContainer = (DirectoryObject)info.GetValue("ADForest::m_schemaContainer", typeof(DirectoryObject));
			this.m_configurationContainer = (DirectoryObject)info.GetValue("ADForest::m_configurationContainer", typeof(DirectoryObject));
			this.m_currentSite = (DirectoryObject)info.GetValue("ADForest::m_currentSite", typeof(DirectoryObject));
			this.m_rootDomain = (ADDomain)info.GetValue("ADForest::m_rootDomain", typeof(ADDomain));
			this.m_functionalityLevel = (FunctionalityLevel)info.GetValue("ADForest::m_functionalityLevel", typeof(FunctionalityLevel));
			this.m_globalCatalog = info.GetString("ADForest::m_globalCatalog");
			this.m_config = (ADForest.ConfigurationImpl)info.GetValue("ADForest::m_config", typeof(ConfigurationImpl));
		}

		/// <summary>
		/// Copies the connected controller's host name and domain naming context, plus the current
		/// credentials, into the default connection and also registers them as a cache entry;
		/// reading Domain may contact the directory.
		/// </summary>
		private void Bind()
		{
			string server = this.DomainController.ServerHostName;
			string ncName = this.DomainController.Domain.NCName;
			m_config.DefaultConnection.Server = server;
			m_config.DefaultConnection.NCName = ncName;
			m_config.DefaultConnection.Username = this.UserName;
			m_config.DefaultConnection.Password = this.Password;
			ADConfigurationData data = ADConfigurationData.CreateInstance(server, ncName, this.UserName, this.Password);
			m_config.Add(data);
		}

		public override void Connect()
		{
			Connect(null, null);
		}

		/// <summary>
		/// Resets only when the credentials differ, e.g. stored user "svc" and password "p"
		/// followed by Connect("SVC", "p") keeps all cached state. Empty strings are stored as
		/// null, and Bind runs on every call.
		/// </summary>
		public override void Connect(string userName, string password)
		{
			// The user name is compared ignoring case, the password exactly.
			if (String.Compare(userName, this.UserName, true) != 0
				||
				String.CompareOrdinal(password, this.Password) != 0)
			{
				this.UserName = String.IsNullOrEmpty(userName) ? null : userName;
				this.Password = String.IsNullOrEmpty(password) ? null : password;
				this.Reset();
			}
			this.Bind();
		}
		#region Factory Methods

		public static ADForest CreateInstance()
		{
			return new ADForest(null);
		}

		public static ADForest CreateInstance(string[] ignoredTrusts)
		{
			ADForest forest = ADForest.CreateInstance();
			forest.IgnoredTrusts = ignoredTrusts;
			return forest;
		}

		/// <summary>
		/// Besides building the forest against the server, records the server name in the default
		/// connection.
		/// </summary>
		public static ADForest CreateInstance(string serverName)
		{
			ADForest forest = new ADForest(serverName);
			ConfigurationImpl configuration = forest.Configuration as ConfigurationImpl;
			if (configuration != null)
			{
				configuration.DefaultConnection.Server = serverName;
			}
			return forest;
		}

		public static ADForest CreateInstance(string serverName, string[] ignoredTrusts)
		{
			ADForest forest = ADForest.CreateInstance(serverName);
			forest.IgnoredTrusts = ignoredTrusts;
			return forest;
		}

		/// <summary>
		/// Requires a ConfigurationImpl; the default connection is copied so the new forest cannot
		/// alter the source's default, while the cache dictionary is shared. The constructor, and
		/// with it Reset, runs before the initializer assigns the credentials and m_config.
		/// </summary>
		public static ADForest CreateInstance(Configuration configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			ConfigurationImpl cfg = configuration as ConfigurationImpl;

			if (cfg == null)
			{
				throw new ArgumentException("configuration");
			}

			ADConfigurationData data = new ADConfigurationData(cfg.DefaultConnection);

			return new ADForest(data.Server)
			{
				UserName = data.Username,
				Password = data.Password,
				m_config = new ConfigurationImpl(data, cfg.Cache)
			};
		}

		public static ADForest CreateInstance(Configuration configuration, string[] ignoredTrusts)
		{
			ADForest forest = ADForest.CreateInstance(configuration);
			forest.IgnoredTrusts = ignoredTrusts;
			return forest;
		}

		/// <summary>
		/// Builds a forest for the same server and credentials that reuses the already known
		/// functionality level and global catalog name, copies the default connection and shares
		/// the configuration cache.
		/// </summary>
		private static ADForest CreateInstance(ADForest forest)
		{
			if (forest == null)
			{
				throw new ArgumentNullException("forest");
			}

			ADForest newForest = new ADForest(forest.Server)
			{
				UserName = forest.UserName,
				Password = forest.Password,
				m_functionalityLevel = forest.m_functionalityLevel,
				m_globalCatalog = forest.m_globalCatalog,
			};
			ADConfigurationData data = new ADConfigurationData(forest.m_config.DefaultConnection);
			newForest.m_config = new ConfigurationImpl(data, forest.m_config.Cache);
			return newForest;
		}
		#endregion

		protected override void Dispose(bool isDisposing)
		{
			// The lock serializes concurrent disposal; members are disposed only once and only on
			// the Dispose(true) path, and the base disposal always runs.
			lock (this)
			{
				if (!this.HasDisposed
					&&
					isDisposing)
				{
					if (m_domainController != null)
					{
						m_domainController.Dispose();
					}
					if (m_schema is IDisposable)
					{
						((IDisposable)m_schema).Dispose();
					}
					if (m_globalCatalogs != null)
					{
						m_globalCatalogs.Dispose();
					}
					if (m_domains != null)
					{
						m_domains.Dispose();
					}
					if (m_schemaContainer != null)
					{
						m_schemaContainer.Dispose();
					}
					if (m_configurationContainer != null)
					{
						m_configurationContainer.Dispose();
					}
					if (m_currentSite != null)
					{
						m_currentSite.Dispose();
					}
					if (m_rootDomain != null)
					{
						m_rootDomain.Dispose();
					}
				}
				base.Dispose(isDisposing);
			}
		}

		/// <summary>
		/// Two forests are equal when their root domain naming context names match exactly
		/// (case-sensitive string equality); resolving RootDomain may query the directory for both
		/// instances.
		/// </summary>
		public override bool Equals(object obj)
		{
			ADForest forest = obj as ADForest;
			if (forest == null)
			{
				return false;
			}
			return this.RootDomain.NCName.Equals(forest.RootDomain.NCName);
		}

		[SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
		public override IDirectoryObjectCollection Find(SearchFilter filter, params AttributeType[] propertiesToLoad)
		{
			return Find(filter, false, propertiesToLoad);
		}
		#region DirectoryObject Methods

		[SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
		public override IDirectoryObjectCollection Find(SearchFilter filter, bool useOnlyCachedValues, params AttributeType[] propertiesToLoad)
		{
			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			if (propertiesToLoad == null)
			{
				throw new ArgumentNullException("propertiesToLoad");
			}

			#region Get DirectoryEntry

			List<string> props = new List<string>();
			props.AddRange(DirectoryObject.PRELOADED_ATTRIBUTES);
			foreach (AttributeType attrType in propertiesToLoad)
			{
				if (!props.Contains(attrType.AttributeName))
				{
					props.Add(attrType.AttributeName);
				}
			}

			SearchResultCollection searchResults = null;
			if (String.IsNullOrEmpty(this.DefaultGlobalCatalog))
			{
				// GcBind catches this exception to fall back to reading domains through the domain
				// controller.
				throw new GCNotAvailableException();
			}

			using (DirectoryEntry entry = DirectoryEntryHelper.GetDirectoryEntry(
				String.Format(CultureInfo.InvariantCulture, "GC://{0}", this.DefaultGlobalCatalog),
				this.UserName, this.Password,
				AuthenticationTypes.Secure | AuthenticationTypes.ServerBind))
			using (DirectorySearcher searcher = new DirectorySearcher(entry))
			{
				searcher.PageSize = ADForest.LdapPageSize;
				searcher.CacheResults = true;
				searcher.SearchScope = SearchScope.Subtree;
				searcher.Filter = filter.ToString();
				searcher.PropertiesToLoad.AddRange(props.ToArray());
				// The results are collected before the entry and searcher are disposed when the
				// using blocks end.
				searchResults = DirectoryObject.FindAll(searcher);
			}
			#endregion

			return new FoundDirectoryObjects(this, searchResults, useOnlyCachedValues, props.ToArray());
		}

		/// <summary>
		/// Collects nTDSDSA objects below the search root with the options bit set; each result is
		/// recreated from its path on the same directory service, so the returned objects are still
		/// usable after the search collection is disposed.
		/// </summary>
		private static ICollection<DirectoryObject> FindGlobalCatalogs(DirectoryObject searchRoot)
		{
			List<DirectoryObject> localGlobalCatalogs = new List<DirectoryObject>();
			// Find NTDSDSA with options==1
			// only Enterprise global catalogs are valid
			// Attribute: nTDSDSA
			SearchFilter filter = SearchFilter.And(
				// ClassType: nTDSDSA
				SearchFilter.IsClass(ClassType.NtdsDsa),
				SearchFilter.BitwiseAnd(AttributeType.Options, 1u));

			using (IDirectoryObjectCollection objects = searchRoot.Find(SearchScope.Subtree, filter))
			{
				foreach (DirectoryObject obj in objects)
				{
					localGlobalCatalogs.Add(DirectoryObject.CreateInstance(searchRoot.DirectoryService, obj.DirectoryEntry.Path));
				}
			}

			return localGlobalCatalogs;
		}

		/// <summary>
		/// Asks System.DirectoryServices.ActiveDirectory for the trusts of the forest that the
		/// connected server belongs to, dropping any whose target name matches an ignored trust or
		/// an ignored domain, compared ignoring case. A listed failure ends the loop and keeps the
		/// trusts found so far; TrustRelations caches whatever comes back until Reset.
		/// </summary>
		private IEnumerable<ADForestTrustRelation> GetAllTrustRelations()
		{
			List<ADForestTrustRelation> list = new List<ADForestTrustRelation>();
			try
			{
				foreach (System.DirectoryServices.ActiveDirectory.ForestTrustRelationshipInformation rel in System.DirectoryServices.ActiveDirectory.Forest.GetForest(
					new System.DirectoryServices.ActiveDirectory.DirectoryContext(
						System.DirectoryServices.ActiveDirectory.DirectoryContextType.DirectoryServer,
						this.ServerHostName, this.UserName, this.Password)).GetAllTrustRelationships())
				{
					bool skip = false;
					if (this.IgnoredTrusts != null)
					{
						foreach (string trustedForest in this.IgnoredTrusts)
						{
							if (!rel.TargetName.Equals(trustedForest, StringComparison.OrdinalIgnoreCase))
							{
								continue;
							}
							skip = true;
							break;
						}
					}
					if (!skip
						&&
						ADForest.IgnoredDomains != null
						&&
						ADForest.IgnoredDomains.Contains(rel.TargetName, StringComparer.OrdinalIgnoreCase))
					{
						skip = true;
					}
					if (!skip)
					{
						ADForestTrustRelation trust = new ADForestTrustRelation(rel, this);
						list.Add(trust);
					}
				}
			}
			catch (UnauthorizedAccessException)
			{
				// Access denied: return the trusts found so far.
			}
			catch (System.DirectoryServices.ActiveDirectory.ActiveDirectoryServerDownException)
			{
				// Server down: return the trusts found so far.
			}
			catch (System.DirectoryServices.ActiveDirectory.ActiveDirectoryOperationException)
			{
				// Operation error: return the trusts found so far.
			}
			catch (System.DirectoryServices.ActiveDirectory.ActiveDirectoryObjectNotFoundException)
			{
				// Forest not found: return the trusts found so far.
			}
			catch (AuthenticationException)
			{
				// Invalid credentials: return the trusts found so far.
			}
			return list;
		}

		/// <summary>
		/// Resolves a domain controller for the DN's domain and returns the object only if it
		/// exists there; a domain with no controller throws ObjectNotFoundException unless it is an
		/// ignored domain, in which case null is returned.
		/// </summary>
		public override DirectoryObject GetDirectoryObject(DistinguishedName dn)
		{
			this.CheckDisposed();
			if (dn == null)
			{
				throw new ArgumentNullException("dn");
			}

			DirectoryObject result = null;
			using (DomainController dc = this.GetDomainController(dn.Domain))
			{
				if (dc != null)
				{
					result = dc.GetDirectoryObject(dn.ToString());
					result = result.IsExists ? result : null;
				}
				else
				{
					if (ADForest.IgnoredDomains == null ||
						!ADForest.IgnoredDomains.Contains(dn.Domain, StringComparer.OrdinalIgnoreCase))
					{
						throw new ObjectNotFoundException(
							String.Format(CultureInfo.InvariantCulture, "Domain {0} does not exist.", dn.Domain));
					}
					return null;
				}
			}

			return result;
		}

		public override DirectoryObject GetDirectoryObject(CanonicalName canonicalName)
		{
			this.CheckDisposed();
			if (canonicalName == null)
			{
				throw new ArgumentNullException("canonicalName");
			}

			DistinguishedName dn = null;
			try
			{
				// Translating to a DN may need the forest, so it is passed in; a
				// TranslationException leaves dn null and the method returns null.
				dn = canonicalName.GetDistinguishedName(this);
			}
			catch (TranslationException)
			{
				// Not translatable: no object is returned.
			}
			if (dn == null)
			{
				return null;
			}

			return this.GetDirectoryObject(dn);
		}

		public override DirectoryObject GetDirectoryObject(Guid guid, string domain)
		{
			this.CheckDisposed();
			// Guid.Empty is treated like a missing argument.
			if (Guid.Empty.Equals(guid))
			{
				throw new ArgumentNullException("guid");
			}

			string guidString = guid.ToString("D", CultureInfo.InvariantCulture);
			// Format "D" gives the hyphenated 8-4-4-4-12 hex form, bound as "<GUID=...>".
			string guidStringBinding = String.Format(CultureInfo.InvariantCulture, "<GUID={0}>", guidString);

			DirectoryObject result = null;
			using (DomainController dc = this.GetDomainController(domain))
			{
				if (dc != null)
				{
					result = dc.GetDirectoryObject(guidStringBinding);

					result = (result == null || !result.IsExists) ? null : result;
				}
				else
				{
					if (ADForest.IgnoredDomains == null ||
						!ADForest.IgnoredDomains.Contains(domain, StringComparer.OrdinalIgnoreCase))
					{
						throw new ObjectNotFoundException(
							String.Format(CultureInfo.InvariantCulture, "Domain {0} does not exist.", domain));
					}
					return null;
				}
			}

			return result;
		}

		[Obsolete("Use SecurityIdentifier instead", false)]
		public override DirectoryObject GetDirectoryObject(Sid sid)
		{
			return this.GetDirectoryObject(new SecurityIdentifier(sid.ToString()));
		}

		public override DirectoryObject GetDirectoryObject(SecurityIdentifier sid)
		{
			this.CheckDisposed();
			if (sid == null)
			{
				throw new ArgumentNullException("sid");
			}

			// Each byte of the binary SID becomes two uppercase hex digits, e.g. bytes 0x01 0x05
			// give "0105", producing a "<SID=...>" binding.
			byte[] sidArray = new byte[sid.BinaryLength];
			sid.GetBinaryForm(sidArray, 0);
			StringBuilder sidString = new StringBuilder("<SID=");
			foreach (byte b in sidArray)
			{
				sidString.AppendFormat("{0:X2}", b);
			}
			sidString.Append(">");
			string sidStringBinding = sidString.ToString();

			// SIDs without an account domain part are looked up on the connected controller;
			// otherwise a controller for the SID's domain is needed and its absence throws
			// ObjectNotFoundException.
			SecurityIdentifier domainSid = sid.AccountDomainSid;
			DirectoryObject result = null;
			if (domainSid != null)
			{
				using (DomainController dc = this.GetDomainController(domainSid))
				{
					if (dc == null)
					{
						throw new ObjectNotFoundException(
							String.Format(CultureInfo.InvariantCulture, "Domain with SID {0} does not exist.",
								domainSid.ToString()));
					}

					result = dc.GetDirectoryObject(sidStringBinding);

					// When the SID does not resolve directly it is searched as a sidHistory value
					// within that domain.
					if (result == null
						||
						!result.IsExists)
					{
						// Try it on sidHistory
						SearchFilter filter = SearchFilter.EqualityMatch(AttributeType.SidHistory, sidArray);
						result = dc.Domain.DirectoryService.Find(filter).FirstOne(false);
					}
				}
			}
			else
			{
				result = this.DomainController.GetDirectoryObject(sidStringBinding);
			}

			return (result == null || !result.IsExists) ? null : result;
		}

		/// <summary>
		/// Resolution order: ignored domains give null; then this forest's domains, using the
		/// forest's own server for the connected domain; then each trusted forest whose domain map
		/// contains the name; then the connected domain's trusted domains.
		/// ServerNotOperationalException is tagged with the domain name and rethrown unchanged.
		/// </summary>
		private DomainController GetDomainController(string domain)
		{
			try
			{
				DomainController dc = null;

				if (IgnoredDomains == null
					||
					!IgnoredDomains.Contains(domain, StringComparer.OrdinalIgnoreCase))
				{
					if (this.DomainNameMap.ContainsKey(domain))
					{
						ADDomain mappedDomain = this.DomainNameMap[domain];
						// For the connected domain the server the forest already talks to is
						// reused instead of the domain's default controller.
						dc = mappedDomain.Equals(this.ConnectedDomain) ? this.GetServer(this.ServerHostName) as DomainController : this.GetServer(mappedDomain.DefaultDomainController) as DomainController;
					}

					if (dc == null)
					{
						foreach (ADForestTrustRelation trust in this.TrustRelations)
						{
							if (trust.DomainNameMap.ContainsKey(domain))
							{
								// Recurses into the trusted forest, which applies the same order
								// against its own domains and trusts.
								dc = trust.TargetForest.GetDomainController(domain);
								break;
							}
						}
					}

					// If 'domain' is child/root domain of this forest, the DC will be found above
					// If 'domain' is partner domain of this domain/forest(s),
					// the DC will be found above, if the 'domain' is 'partner forest root domain'

					// one else case: if the "partner domain" within this forest is trusted by the partner
					// forest, but still is not part of this forest => not covered above.
					if (dc == null)
					{
						ADDomain connectedDomain = this.DomainController.Domain;
						if (connectedDomain.TrustedDomainNameMap.ContainsKey(domain))
						{
							ADDomain partnerMappedDomain = connectedDomain.TrustedDomainNameMap[domain];
							string serverHostname = partnerMappedDomain.DefaultDomainController;
							dc = partnerMappedDomain.DirectoryService.GetServer(serverHostname) as DomainController;
						}
					}
				}
				else
				{
					return null;
				}

				return dc;
			}
			catch (ServerNotOperationalException x)
			{
				x.DomainName = domain;
				throw;
			}
		}

		/// <summary>
		/// Same order as the name overload, keyed by domain SID instead and without an
		/// ignored-domain check; the SID is attached to a ServerNotOperationalException before it
		/// is rethrown.
		/// </summary>
		private DomainController GetDomainController(SecurityIdentifier domainSid)
		{
			DomainController dc = null;

			try
			{
				if (this.DomainSidMap.ContainsKey(domainSid))
				{
					ADDomain domain = this.DomainSidMap[domainSid];
					dc = domain.Equals(this.ConnectedDomain)
						? (DomainController)this.GetServer(this.ServerHostName)
						: (DomainController)this.GetServer(domain.DefaultDomainController);
				}

				if (dc == null)
				{
					foreach (ADForestTrustRelation trust in this.TrustRelations)
					{
						if (trust.DomainSidMap.ContainsKey(domainSid))
						{
							dc = trust.TargetForest.GetDomainController(domainSid);
							break;
						}
					}
				}

				// If domainSid is child/root domain of this forest, the DC will be found above
				// If domainSid is partner domain of this domain/forest(s), the DC will be found above, if the 'domainSid' is 'partner forest root domain'
				// one else case: if the "partner domain" within this forest is trusted by the partner
				// forest, but still is notpart of this forest => not covered above.
				if (dc == null)
				{
					ADDomain connectedDomain = this.DomainController.Domain;
					if (connectedDomain.TrustedDomainSidMap.ContainsKey(domainSid))
					{
						ADDomain partnerMappedDomain = connectedDomain.TrustedDomainSidMap[domainSid];
						string serverHostname = partnerMappedDomain.DefaultDomainController;
						dc = partnerMappedDomain.DirectoryService.GetServer(serverHostname) as DomainController;
					}
				}

				return dc;
			}

			catch (ServerNotOperationalException x)
			{
				x.DomainSid = domainSid;
				throw;
			}
		}

		public override int GetHashCode()
		{
			return this.RootDomain.NCName.GetHashCode();
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Each key has to match the deserializing constructor.
			info.AddValue("ADForest::m_domainController", this.m_domainController, m_domainController.GetType());
			info.AddValue("ADForest::m_schema", this.m_schema, m_schema.GetType());
			info.AddValue("ADForest::m_globalCatalogs", this.m_globalCatalogs, m_globalCatalogs.GetType());
			info.AddValue("ADForest::m_domains", this.m_domains, this.m_domains.GetType());
			info.AddValue("ADForest::m_schemaContainer", this.m_schemaContainer, typeof(DirectoryObject));
			info.AddValue("ADForest::m_configurationContainer", this.m_configurationContainer, typeof(DirectoryObject));
			info.AddValue("ADForest::m_currentSite", this.m_currentSite, typeof(DirectoryObject));
			info.AddValue("ADForest::m_rootDomain", this.m_rootDomain, typeof(ADDomain));
			info.AddValue("ADForest::m_functionalityLevel", this.m_functionalityLevel, typeof(ADForest.FunctionalityLevel));
			info.AddValue("ADForest::m_globalCatalog", this.m_globalCatalog);
			info.AddValue("ADForest::m_config", this.m_config);
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Returns a new DomainController on each call; the callers in this class wrap the results
		/// in using blocks.
		/// </summary>
		public override Server GetServer(string hostname)
		{
			return new DomainController(this, hostname);
		}

		/// <summary>
		/// Asks Netapi32 about the local machine (null server); the buffer is freed whenever one
		/// was returned, a nonzero result counts as not joined, and only the domain status gives
		/// true.
		/// </summary>
		public static bool IsJoined()
		{
			NativeMethods.NetJoinStatus status = NativeMethods.NetJoinStatus.NetSetupUnknownStatus;
			IntPtr buffer = IntPtr.Zero;
			int result = NativeMethods.NetGetJoinInformation(null, out buffer, out status);
			if (buffer != IntPtr.Zero)
			{
				NativeMethods.NetApiBufferFree(buffer);
			}

			if (result != 0)
			{
				return false;
			}

			return status == NativeMethods.NetJoinStatus.NetSetupDomainName;
		}

		/// <summary>
		/// Replaces the connected controller and disposes and clears every cached directory object,
		/// the root domain and the domain dictionary, then creates fresh schema dictionaries,
		/// global catalog collection and domain dictionary; the functionality level, global catalog
		/// name and trust relations are cleared so they are rediscovered on next use.
		/// </summary>
		private void Reset()
		{
			this.m_domainController = this.GetServer(m_server) as DomainController;
			this.m_connectedDomain = null;

			if (m_currentSite != null)
			{
				m_currentSite.Dispose();
				m_currentSite = null;
			}
			if (m_schemaContainer != null)
			{
				m_schemaContainer.Dispose();
				m_schemaContainer = null;
			}
			if (m_domainSidMap != null)
			{
				m_domainSidMap.Clear();
				m_domainSidMap = null;
			}
			if (m_rootDomain != null)
			{
				m_rootDomain.Dispose();
				m_rootDomain = null;
			}
			if (m_domainCollection != null)
			{
				m_domainCollection = null;
			}
			if (m_domains != null)
			{
				m_domains.Dispose();
				m_domains = null;
			}
			if (m_configurationContainer != null)
			{
				m_configurationContainer.Dispose();
				m_configurationContainer = null;
			}

			this.m_functionalityLevel = FunctionalityLevel.Unknown;
			this.m_schema = DirectorySchema.CreateInstance(new ADClasses(this), new ADAttributes(this));
			this.m_globalCatalogs = new GlobalCatalogServerCollection(this);
			this.m_globalCatalog = null;
			this.m_domains = new ADDomainDictionary(this);
			m_trustRelations = null;
		}

		public override string ToString()
		{
			return this.RootDomain.ToString();
		}
		#region DefaultGlobalcataog Methods

		/// <summary>
		/// Cached global catalog host name, discovered on first use in three steps: the connected
		/// controller itself when its rootDSE says it is global catalog ready, else the first one
		/// found in the current site, else the first one found in any site. A missing or
		/// unparseable flag counts as false and is logged. If nothing is found the value stays null
		/// and the search repeats on the next access.
		/// </summary>
		public virtual string DefaultGlobalCatalog
		{
			get
			{
				this.CheckDisposed();

				if (this.m_globalCatalog == null)
				{
					// First try using attribute isGlobalCatalogReady
					// Attribute: rootDSE
					AttributeType attrType = AttributeType.IsGlobalCatalogReady;
					string _isGlobalCatalogReady = (string)this.DomainController.RootDse.Properties[attrType];
					bool isGlobalCatalogReady = false;
					try
					{
						// Boolean.Parse ignores case, so both "TRUE" and "true" are accepted.
						isGlobalCatalogReady = Boolean.Parse(_isGlobalCatalogReady);
					}
					catch (ArgumentNullException x)
					{
						Log.Verbose("Failed checking whether the DC '{0}' is GC, value: {1}. Error: {2}",
							new object[] { this.DomainController.ServerHostName, _isGlobalCatalogReady, x.Message });
						Log.Trace("Failed parsing isGlobalCatalogReady attribute to boolean, server: {0}, value: {1}. Error: {2}",
							new object[] { this.DomainController.ServerHostName, _isGlobalCatalogReady, x.Message });
					}
					catch (FormatException x)
					{
						Log.Verbose("Failed checking whether the DC '{0}' is GC, value: {1}. Error: {2}",
							new object[] { this.DomainController.ServerHostName, _isGlobalCatalogReady, x.Message });
						Log.Trace("Failed parsing isGlobalCatalogReady attribute to boolean, server: {0}, value: {1}. Error: {2}",
							new object[] { this.DomainController.ServerHostName, _isGlobalCatalogReady, x.Message });
					}

					if (!isGlobalCatalogReady)
					{
						// second try preferred gc found in current site gc
						// Attribute: nTDSDSA
						AttributeType attrDnsHostName = AttributeType.DnsHostName;
						if (this.m_globalCatalog == null)
						{
							foreach (DirectoryObject server in FindGlobalCatalogs(this.CurrentSite))
							{
								this.m_globalCatalog = (string)server.Parent.Properties[attrDnsHostName];
								if (this.m_globalCatalog != null)
								{
									break;
								}
							}
						}

						// third try preferred gc found in all sites gcs
						if (this.m_globalCatalog == null)
						{
							foreach (DirectoryObject server in FindGlobalCatalogs(this.CurrentSite.Parent))
							{
								this.m_globalCatalog = (string)server.Parent.Properties[attrDnsHostName];
								if (this.m_globalCatalog != null)
								{
									break;
								}
							}
						}
					}
					else
					{
						m_globalCatalog = this.DomainController.ServerHostName;
					}
				}
				return this.m_globalCatalog;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// A value set here replaces discovery until Reset clears it.
				this.m_globalCatalog = value;
			}
		}
		#endregion
		#region NamingContext Methods

		/// <summary>
		/// Read once from the rootDSE rootDomainNamingContext, by locating that naming context's
		/// crossRef in the configuration container; the result backs ToString, Equals and
		/// GetHashCode.
		/// </summary>
		public virtual ADDomain RootDomain
		{
			get
			{
				this.CheckDisposed();
				if (this.m_rootDomain == null)
				{
					// Attribute: rootDSE
					AttributeType attrType = AttributeType.RootDomainNamingContext;
					string rootDomainNC = (string)this.DomainController.RootDse.Properties[attrType];

					// Get Instances of Domain objects
					// Attribute: crossRef
					SearchFilter filter = SearchFilter.And(
						// ClassType: crossRef
						SearchFilter.IsClass(ClassType.CrossRef),
						// Attribute: crossRef
						SearchFilter.EqualityMatch(AttributeType.NCName, rootDomainNC));
					DirectoryObject searchRoot = this.ConfigurationContainer;
					using (IDirectoryObjectCollection objects =
						searchRoot.Find(SearchScope.Subtree, filter,
							// Attribute: crossRef
							AttributeType.SystemFlags,
							AttributeType.TrustParent,
							AttributeType.DnsRoot,
							AttributeType.NCName))
					using (DirectoryObject crossRef = objects.FirstOne())
					{
						this.m_rootDomain = ADDomain.CreateInstance(this, crossRef);
					}
				}
				return m_rootDomain;
			}
		}

		public override ICollection<NamingContext> NamingContexts
		{
			get
			{
				this.CheckDisposed();
				return this.Domains;
			}
		}
		#endregion
		#region GlobalCatalog Methods

		public virtual ICollection<string> GlobalCatalogs
		{
			get
			{
				this.CheckDisposed();
				return this.m_globalCatalogs;
			}
		}
		#endregion

		/// <summary>
		/// Shared by all forests: DNS names listed here, compared ignoring case, are skipped when
		/// binding domains, yield null in domain lookups and drop matching trust targets.
		/// </summary>
		public static string[] IgnoredDomains
		{
			get;
			set;
		}

		public static int LdapPageSize
		{
			get;
			set;
		}
		#endregion
		#endregion
		#region Internal Methods

		/// <summary>
		/// Per-forest list of trust target names left out of TrustRelations; set only by the
		/// factory methods.
		/// </summary>
		internal string[] IgnoredTrusts
		{
			get;
			private set;
		}
		#endregion
		#region Connectivity Methods

		public override Configuration Configuration
		{
			get { return m_config; }
		}

		/// <summary>
		/// Built from the rootDSE configurationNamingContext on first use; disposed by Reset and
		/// Dispose.
		/// </summary>
		public DirectoryObject ConfigurationContainer
		{
			get
			{
				if (m_configurationContainer == null)
				{
					// Attribute: rootDSE
					string configurationNC = (string)this.DomainController.RootDse.Properties[AttributeType.ConfigurationNamingContext];

					m_configurationContainer = this.DomainController.GetDirectoryObject(configurationNC);
				}
				return m_configurationContainer;
			}
		}

		internal ADDomain ConnectedDomain
		{
			get { return this.DomainController.Domain; }
		}

		// DC is disposed at instance level disposal.
		// not be here.
		internal DirectoryObject CurrentSite
		{
			// dsServiceName names this controller's nTDSDSA object, so three parents up is its
			// site, e.g. "CN=NTDS
			// Settings,CN=DC1,CN=Servers,CN=Site1,CN=Sites,CN=Configuration,..." gives
			// "CN=Site1,CN=Sites,CN=Configuration,...".
			get
			{
				if (m_currentSite == null)
				{
					// Attribute: rootDSE
					string dn = (string)this.DomainController.RootDse.Properties[AttributeType.DSServiceName];
					// Attribute: nTDSDSA
					DistinguishedName siteBasedn = DistinguishedName.CreateInstance(dn).ParentDN.ParentDN.ParentDN;
					m_currentSite = this.DomainController.GetDirectoryObject(siteBasedn.ToString());
				}
				return m_currentSite;
			}
		}

		public override DateTime CurrentTime
		{
			// Parses the rootDSE currentTime in generalized time form with the fixed ".0Z" suffix;
			// any other shape throws FormatException.
			get
			{
				// Attribute: rootDSE
				return DateTime.ParseExact((string)this.DomainController.RootDse.Properties[AttributeType.CurrentTime],
					"yyyyMMddHHmmss.0Z", CultureInfo.InvariantCulture);
			}
		}

		private DomainController DomainController
		{
			get { return m_domainController; }
		}

		/// <summary>
		/// The dictionary itself, which binds on first access.
		/// </summary>
		internal IDictionary<string, ADDomain> DomainNameMap
		{
			get { return m_domains; }
		}

		public ADDomainCollection Domains
		{
			get
			{
				this.CheckDisposed();
				if (m_domainCollection == null)
				{
					m_domainCollection = new ADForest.ADDomainCollectionImpl(this);
				}
				return m_domainCollection;
			}
		}

		internal IDictionary<SecurityIdentifier, ADDomain> DomainSidMap
		{
			get { return m_domains.SidToDomainMap; }
		}

		/// <summary>
		/// Parsed from the rootDSE forestFunctionality, e.g. "2" gives Windows2003Mode; a missing
		/// or non-numeric value leaves Unknown, and the read is retried on the next access.
		/// </summary>
		public virtual FunctionalityLevel Functionality
		{
			get
			{
				this.CheckDisposed();

				if (FunctionalityLevel.Unknown == m_functionalityLevel)
				{
					// Attribute: rootDSE
					if (Int32.TryParse((string)DomainController.RootDse.Properties[AttributeType.ForestFunctionality],
						out int value))
					{
						m_functionalityLevel = (FunctionalityLevel)value;
					}
				}
				return m_functionalityLevel;
			}
		}

		public override DirectorySchema Schema
		{
			get
			{
				this.CheckDisposed();
				return m_schema;
			}
		}

		/// <summary>
		/// Built from the rootDSE schemaNamingContext on first use; the schema dictionaries search
		/// one level below it.
		/// </summary>
		internal DirectoryObject SchemaContainer
		{
			get
			{
				if (m_schemaContainer == null)
				{
					// Attribute: rootDSE
					string schemaNC = (string)this.DomainController.RootDse.Properties[AttributeType.SchemaNamingContext];

					m_schemaContainer = this.DomainController.GetDirectoryObject(schemaNC);
				}
				return m_schemaContainer;
			}
		}

		public override string ServerHostName
		{
			get
			{
				this.CheckDisposed();
				return this.DomainController.ServerHostName;
			}
		}

		/// <summary>
		/// Filled once by GetAllTrustRelations and kept, partial results included, until Reset
		/// clears it.
		/// </summary>
		public virtual IEnumerable<ADForestTrustRelation> TrustRelations
		{
			get
			{
				if (this.m_trustRelations == null)
				{
					this.m_trustRelations = this.GetAllTrustRelations();
				}
				return this.m_trustRelations;
			}
		}

		[Flags]
		public enum TrustDirections
		{
			None = 0,
			Incoming = 1,
			Outgoing = 2,
			/// <summary>
			/// Both is the combination of Incoming and Outgoing.
			/// </summary>
			Both = 3
		}
		#endregion
		#region Fields

		private const string DN_ROOT_DSE = "RootDSE";

		/// <summary>
		/// Server given at construction; null when the forest was created without a server name.
		/// </summary>
		private string m_server;

		private DomainController m_domainController;

		private DirectorySchema m_schema;

		private GlobalCatalogServerCollection m_globalCatalogs;

		private ADDomainDictionary m_domains;

		private DirectoryObject m_schemaContainer;

		private DirectoryObject m_configurationContainer;

		private DirectoryObject m_currentSite;

		private ADDomain m_rootDomain;

		/// <summary>
		/// Null means no global catalog has been found or set yet.
		/// </summary>
		private string m_globalCatalog;

		private ADDomainCollectionImpl m_domainCollection;

		private IDictionary<SecurityIdentifier, ADDomain> m_domainSidMap;

		private IEnumerable<ADForestTrustRelation> m_trustRelations;

		private FunctionalityLevel m_functionalityLevel = FunctionalityLevel.Unknown;

		private string m_connectedDomain = string.Empty;

		/// <summary>
		/// Replaced by the factory methods that start from a configuration or another forest.
		/// </summary>
		private ConfigurationImpl m_config = new ConfigurationImpl();
		#endregion
		#region Native Functions
		#region Structures

		/// <summary>
		/// Platform calls used by IsJoined.
		/// </summary>
		private static class NativeMethods
		{
			#region Structures

			public struct DSOBJECT
			{
				public int dwFlags;
				public int dwProviderFlags;
				public int offsetName;
				public int offsetClass;
			}

			public struct DSOBJECTNAMES
			{
				public Guid clsidNamespace;
				public uint cItems;
			}
			#endregion
			#region Enumerations

			/// <summary>
			/// Join states as reported by NetGetJoinInformation.
			/// </summary>
			public enum NetJoinStatus
			{
				NetSetupUnknownStatus = 0,
				NetSetupUnjoined = 1,
				NetSetupWorkgroupName = 2,
				NetSetupDomainName = 3
			}
			#endregion

			[DllImport("user32.dll", CharSet = CharSet.Unicode)]
			public static extern uint RegisterClipboardFormat(string format);

			/// <summary>
			/// Returns 0 on success and hands back a buffer allocated by the system that has to be
			/// released with NetApiBufferFree.
			/// </summary>
			[DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
			public static extern int NetGetJoinInformation(string server, out IntPtr domainPtr, out NetJoinStatus status);

			[DllImport("Netapi32.dll")]
			public static extern int NetApiBufferFree(IntPtr buffer);
		}
		#endregion
		#endregion
	}
}
