using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace TaldaNo.Connector.Core.DirectoryServices
{
	/// <summary>
	/// This restricted provides late binding of keys to the dictionary.
	/// </summary>
	internal abstract class LateBindingDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDisposable, ISerializable
	{
		/// <summary>
		/// Set once by Dispose, including from the finalizer. It is never cleared, so a disposed
		/// instance stays disposed.
		/// </summary>
		private bool m_hasDisposed;
		private KeyCollection m_keys;
		/// <summary>
		/// Values already looked up by TryGetValue. They are returned from here on later calls
		/// until Reset clears them.
		/// </summary>
		private Dictionary<TKey, TValue> m_cachedValues;
		/// <summary>
		/// Keys whose lookup failed. Later TryGetValue calls for these keys return false without
		/// asking GetValue again, until Reset clears the list.
		/// </summary>
		private Collection<TKey> m_cacheKeysWithNoValues;
		private ValueCollection m_values;


		/// <summary>
		/// Gets the number of elements contained in the <see cref="LateBindingDictionary{TKey,TValue}"/>.
		/// </summary>
		public int Count
		{
			// Goes through KeyCollection.Count. That uses GetKeysCount when a subclass supplies
			// it, and otherwise falls back to base.Count.
			get { return Keys.Count; }
		}

		/// <summary>
		/// Gets  a <see cref="bool"/> indicating if the object had been disposed.
		/// </summary>
		protected bool HasDisposed
		{
			get { return m_hasDisposed; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="LateBindingDictionary{TKey,TValue}"/> is read-only.
		/// </summary>
		/// <value>
		/// <c>true</c> if the <see cref="LateBindingDictionary{TKey,TValue}"/> is read-only; otherwise, <c>false</c>.
		/// </value>
		public bool IsReadOnly
		{
			get { return true; }
		}

		/// <summary>
		/// Gets or sets the value with  specified key. This property is read-only
		/// </summary>
		/// <param name="key">The key.</param>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">Key is not found in the dictionary</exception>
		public TValue this[TKey key]
		{
			get
			{
				TValue val;
				// A valid key with a default value returns that default. Only a key that
				// TryGetValue rejects throws.
				if (!TryGetValue(key, out val))
				{
					throw new KeyNotFoundException();
				}
				return val;
			}
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Gets an <see cref="T:System.Collections.Generic.ICollection`1"/> containing the keys of the <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// </summary>
		/// <remarks>
		/// Warning: Invoking operations like <see cref="ICollection{TKey}.Contains"/> will invoke another call back to the server,
		/// make sure this is the intended behavior.
		/// </remarks>
		/// <returns>
		/// An <see cref="T:System.Collections.Generic.ICollection`1"/> containing the keys of the object that implements <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// </returns>
		public ICollection<TKey> Keys
		{
			get
			{
				// Created on first use and then reused, so every caller shares one KeyCollection
				// bound to this dictionary.
				if (m_keys == null)
				{
					m_keys = new KeyCollection(this);
				}
				return m_keys;
			}
		}

		/// <summary>
		/// Gets an <see cref="T:System.Collections.Generic.ICollection`1"/> containing the values in the <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// Use <see cref="TryGetValue"/> for efficient value retrieval
		/// </summary>
		/// <remarks>
		/// Warning: Invoking operations like <see cref="ICollection{TValue}.Contains"/> will invoke another call back to the server,
		/// make sure this is the intended behavior.
		/// </remarks>
		/// <returns>
		/// An <see cref="T:System.Collections.Generic.ICollection`1"/> containing the values in the object that implements <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// </returns>
		public ICollection<TValue> Values
		{
			get
			{
				// Created on first use and then reused, like Keys.
				if (m_values == null)
				{
					m_values = new ValueCollection(this);
				}
				return m_values;
			}
		}



		#region Constructors/Destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="LateBindingDictionary{TKey,TValue}"/> class.
		/// </summary>
		protected LateBindingDictionary()
		{
			m_cachedValues = new Dictionary<TKey, TValue>();
			m_cacheKeysWithNoValues = new Collection<TKey>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LateBindingDictionary{TKey,TValue}"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context"> The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
		/// <remarks>This constructor is called during deserialization to reconstitute the object graph referred to by info.</remarks>
		protected LateBindingDictionary(SerializationInfo info, StreamingContext context)
		{
			// Each name read here must match a name written in GetObjectData. Renaming one side
			// breaks deserialization of data written before the change.
			m_cachedValues = (Dictionary<TKey, TValue>)info.GetValue("LateBindingDictionary::m_cachedValues", typeof(Dictionary<TKey, TValue>));
			m_cacheKeysWithNoValues = (Collection<TKey>)info.GetValue("LateBindingDictionary::m_cacheKeysWithNoValues", typeof(Collection<TKey>));
			m_hasDisposed = info.GetBoolean("LateBindingDictionary::m_hasDisposed");
			m_keys = (KeyCollection)info.GetValue("LateBindingDictionary::m_keys", typeof(KeyCollection));
			m_values = (ValueCollection)info.GetValue("LateBindingDictionary::m_values", typeof(ValueCollection));
		}

		#endregion Constructors/Destructor


		#region Methods

		/// <summary>
		/// Adds the specified key and value to the dictionary.
		/// </summary>
		/// <param name="key">The key of the element to add.</param>
		/// <param name="value">The value of the element to add. The value can be null for reference types.</param>
		/// <exception cref="T:System.ArgumentException">An element with the same key already exists in the <see cref="T:System.Collections.Generic.IDictionary`2"/>.</exception>
		/// <exception cref="T:System.ArgumentNullException">key is null.</exception>
		/// <exception cref="T:System.NotSupportedException">The <see cref="LateBindingDictionary{TKey,TValue}"/> is read-only.</exception>
		public void Add(TKey key, TValue value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <exception cref="T:System.ArgumentException">An element with the same key already exists in the <see cref="T:System.Collections.Generic.IDictionary`2"/>.</exception>
		/// <exception cref="T:System.ArgumentNullException">key is null.</exception>
		/// <exception cref="T:System.NotSupportedException">The <see cref="LateBindingDictionary{TKey,TValue}"/> is read-only.</exception>
		public void Add(KeyValuePair<TKey, TValue> item)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Checks if the object had been disposed, if so then it throws <see cref="ObjectDisposedException"/>.
		/// </summary>
		/// <exception cref="ObjectDisposedException">The object had been disposed and no longer available.</exception>
		protected void CheckDisposed()
		{
			if (m_hasDisposed)
			{
				throw new ObjectDisposedException(ToString());
			}
		}

		/// <summary>
		/// This method needs to be overriden to implement clear logic. By default it throws <see cref="NotSupportedException"/>
		/// </summary>
		/// <exception cref="T:System.NotSupportedException">The <see cref="LateBindingDictionary{TKey,TValue}"/> is read-only.</exception>
		public virtual void Clear()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Determines whether this instance contains the object.
		/// </summary>
		/// <remarks>
		/// Warning: This will invoke a call into the server if it is not cached already. This uses the default comparer to check if the key is present.
		/// </remarks>
		/// <param name="item">The item.</param>
		/// <returns>
		/// 	<c>true</c> if [contains] [the specified item]; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			TValue value;
			if (!TryGetValue(item.Key, out value))
			{
				return false;
			}
			// A null expected value matches only a null stored value. For value types, item.Value
			// is never null, so the Equals branch is always taken.
			if (item.Value == null)
			{
				return (value == null);
			}
			// Uses the value type's own Equals, not an IEqualityComparer, so reference types
			// without an Equals override compare by identity.
			return item.Value.Equals(value);
		}

		/// <summary>
		/// Determines whether the specified key is present.
		/// </summary>
		/// <remarks>
		/// This checks if the key is valid, based on the property name returned by schema.
		/// It does not check if the key is present amonge the attributes.
		/// </remarks>
		/// <param name="key">The key.</param>
		/// <returns>
		/// 	<c>true</c> if the specified key is valid; otherwise, <c>false</c>.
		/// </returns>
		public bool ContainsKey(TKey key)
		{
			// Answers from IsValidKey alone, on every call. It neither reads nor fills the value
			// caches, so a key can be reported present even when its value is default.
			return IsValidKey(key);
		}

		/// <summary>
		/// Copies to array.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		/// <exception cref="T:System.ArgumentException"><paramref name="array"/> is multidimensional. </exception>
		///   
		/// <exception cref="T:System.ArgumentNullException"> <paramref name="array"/> is null. </exception>
		/// 
		/// <exception cref="T:System.ArgumentOutOfRangeException"> <paramref name="arrayIndex"/> is less than 0. </exception>
		/// 
		/// <exception cref="T:System.ArgumentException">
		///   The number of elements in the source <see cref="T:System.Collections.Generic.ICollection`1"/> is greater than the available space from <paramref name="arrayIndex"/> to the end of the destination <paramref name="array"/>. 
		///   </exception>,
		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if ((arrayIndex < 0))
			{
				throw new
					ArgumentOutOfRangeException("arrayIndex", arrayIndex, "Index out of range.");
			}
			// Checks room for the whole copy before writing anything. For example, an array of
			// length 5, arrayIndex 2 and Count 4 gives 2 + 4 = 6 > 5, so this throws.
			if ((arrayIndex + Count) > array.Length)
			{
				throw new
					ArgumentException("Index out of range.", "array");
			}

			// Each item comes through the Enumerator, so every value goes through the indexer and
			// its caches.
			foreach (KeyValuePair<TKey, TValue> item in this)
			{
				array[arrayIndex++] = item;
			}
		}

		/// <summary>
		/// Dispose method to Clean up the inner collections and caches.
		/// </summary>
		/// <param name="isDisposing"><c>true</c> if the objecvt is disposing, <c>false</c> if the object is being finalized</param>
		protected virtual void Dispose(bool isDisposing)
		{
			// The lock serialises concurrent Dispose calls on the same instance.
			lock (this)
			{
				// The non-short-circuit & still needs both sides true. When finalizing, the
				// managed members are skipped because they may already have been finalized.
				if (!m_hasDisposed & isDisposing)
				{
					if (m_cachedValues != null && m_cachedValues is IDisposable)
					{
						((IDisposable) m_cachedValues).Dispose();
					}
					if (m_cacheKeysWithNoValues != null && m_cacheKeysWithNoValues is IDisposable)
					{
						((IDisposable) m_cacheKeysWithNoValues).Dispose();
					}
					if (m_keys != null && m_keys != null)
					{
						((IDisposable) m_keys).Dispose();
					}
					if (m_values != null && m_values != null)
					{
						((IDisposable) m_values).Dispose();
					}
				}
				// Set on the finalizer path too, so a Dispose(true) after finalization does
				// nothing.
				m_hasDisposed = true;
			}
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Managed state is already released, so the finalizer need not run.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="LateBindingDictionary{TKey,TValue}"/> class.
		/// </summary>
		~LateBindingDictionary()
		{
			Dispose(false);
		}

		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// Override this method to return the count of the number of properties present on the object.
		/// A return value of <c>false</c> will cause <see cref="LateBindingDictionary{TKey,TValue}"/> to compute it.
		/// </summary>
		/// <param name="count">The count.</param>
		protected virtual bool GetKeysCount(out int count)
		{
			// Return true with the real count to skip the fallback in KeyCollection.Count. When
			// false is returned, count is ignored.
			count = 0;
			return false;
		}

		#region ISerializable Members

		/// <summary>
		/// Gets the object data.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="context">The context.</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The runtime type is recorded, so a subclassed collection deserializes as that
			// subclass.
			info.AddValue("LateBindingDictionary::m_cachedValues", m_cachedValues, m_cachedValues.GetType());
			info.AddValue("LateBindingDictionary::m_cacheKeysWithNoValues", m_cacheKeysWithNoValues,
			              m_cacheKeysWithNoValues.GetType());
			info.AddValue("LateBindingDictionary::m_hasDisposed", m_hasDisposed);
			info.AddValue("LateBindingDictionary::m_keys", m_keys, typeof(KeyCollection));
			info.AddValue("LateBindingDictionary::m_values", m_values, typeof(ValueCollection));
		}

		#endregion

		/// <summary>
		/// Gets a value indicating whether the specified key is valid.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>
		/// 	<c>true</c> if the specified key is valid; otherwise, <c>false</c>.
		/// </returns>
		protected abstract bool IsValidKey(TKey key);

		/// <summary>
		/// Gets the keys enumerator.
		/// </summary>
		protected abstract IEnumerator GetKeysEnumerator();

		/// <summary>
		/// Gets the value corresponding to the key. By default returns default(TValue).
		/// Subclasses should check their types to create this value.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The value corresponding to the key</returns>
		protected virtual TValue GetValue(TKey key)
		{
			// Subclasses that do not override this get default(TValue) for every valid key, and
			// those defaults are then cached by TryGetValue.
			return default(TValue);
		}

		/// <summary>
		/// Gets the value corresponding to the key.
		/// Calls <see cref="GetValue(TKey)"/> and checks to see if the key is valid before
		/// retrieving it.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		protected virtual bool GetValue(TKey key, out TValue value)
		{
			// The validity check comes first, so the single-argument GetValue is never called for
			// a key that IsValidKey rejects. For such a key, value is default(TValue).
			bool isValid = IsValidKey(key);
			value = (isValid) ? GetValue(key) : default(TValue);
			return isValid;
		}

		/// <summary>
		/// Override this method to return the count of the number of values present on the object.
		/// A return value of <c>false</c> will cause <see cref="LateBindingDictionary{TKey,TValue}"/> to compute it.
		/// </summary>
		/// <param name="count">The count.</param>
		protected virtual bool GetValuesCount(out int count)
		{
			// Return true with the real count to skip the fallback in ValueCollection.Count. When
			// false is returned, count is ignored.
			count = 0;
			return false;
		}

		/// <summary>
		/// Removes the specified key.
		/// </summary>
		/// <param name="key">The key to remove.</param>
		/// <exception cref="T:System.ArgumentNullException">key is null.</exception>
		/// <exception cref="T:System.NotSupportedException">The <see cref="LateBindingDictionary{TKey,TValue}"/> is read-only.</exception>
		public bool Remove(TKey key)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <exception cref="T:System.ArgumentNullException">key is null.</exception>
		/// <exception cref="T:System.NotSupportedException">The <see cref="LateBindingDictionary{TKey,TValue}"/> is read-only.</exception>
		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Resets the state of this instance to its constructed state.
		/// </summary>
		public virtual void Reset()
		{
			// Only the two caches are cleared. The Keys and Values collections are kept, and the
			// next lookups go through GetValue again.
			m_cachedValues.Clear();
			m_cacheKeysWithNoValues.Clear();
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
		/// </returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Gets the value associated with the specified key.
		/// </summary>
		/// <param name="key">The key whose value to get.</param>
		/// <param name="value">When this method returns, the value associated with the specified key, if the key is found; otherwise, the default value for the type of the <paramref name="value"/> parameter. This parameter is passed uninitialized.</param>
		/// <returns>
		/// true if the object that implements <see cref="LateBindingDictionary{TKey,TValue}"/> contains an element with the specified key; otherwise, false.
		/// </returns>
		public bool TryGetValue(TKey key, out TValue value)
		{
			bool found = false;
			// Dictionary.ContainsKey throws ArgumentNullException for a null key, so a null key
			// fails here before any lookup runs.
			if (m_cachedValues.ContainsKey(key))
			{
				found = true;
				value = m_cachedValues[key];
			}
			else if (!m_cacheKeysWithNoValues.Contains(key))
			{
				found = GetValue(key, out value);
				if (!found)
				{
					value = default(TValue);
					// Guards against adding the same key twice to the negative cache, because
					// Collection<T> allows duplicates.
					if (!m_cacheKeysWithNoValues.Contains(key))
					{
						m_cacheKeysWithNoValues.Add(key);
					}
				}
				else
				{
					// A valid key is cached even when its value is default(TValue). A null value
					// is therefore a real, remembered answer and not a miss.
					m_cachedValues[key] = value;
				}
			}
			else
			{
				// Key already known to have no value: answers false with no further lookup.
				found = false;
				value = default(TValue);
			}
			return found;
		}

		#endregion Methods

		#region Nested type: Enumerator

		private class Enumerator : IEnumerator<KeyValuePair<TKey, TValue>>
		{
			private KeyValuePair<TKey, TValue> m_current;
			private IEnumerator m_enumerator;
			private bool m_hasDisposed;
			private LateBindingDictionary<TKey, TValue> m_dict;

			#region IEnumerator<KeyValuePair<TKey,TValue>> Members

			/// <summary>
			/// Gets the current.
			/// </summary>
			public KeyValuePair<TKey, TValue> Current
			{
				get
				{
					CheckDisposed();
					return m_current;
				}
			}

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current
			{
				get { return Current; }
			}

			#endregion

			/// <summary>
			/// Initializes a new instance of the <see cref="Enumerator"/> class.
			/// </summary>
			/// <param name="dict">The dict.</param>
			public Enumerator(LateBindingDictionary<TKey, TValue> dict)
			{
				m_dict = dict;
				// Keys are taken when the enumerator is built. Values are read lazily in MoveNext.
				m_enumerator = dict.Keys.GetEnumerator();
			}

			/// <summary>
			/// Checks the disposed.
			/// </summary>
			/// <exception cref="ObjectDisposedException">The object had been disposed and no longer available.</exception>
			protected void CheckDisposed()
			{
				if (m_hasDisposed)
				{
					throw new ObjectDisposedException(ToString());
				}
			}

			/// <summary>
			/// Dispose method to clean up internal enumerator.
			/// </summary>
			/// <param name="isDisposing"><c>true</c> if disposing, <c>false</c> if finalizing</param>
			protected virtual void Dispose(bool isDisposing)
			{
				lock (this)
				{
					// As in the dictionary, the inner enumerator is disposed only on an explicit
					// Dispose, not from the finalizer.
					if (!m_hasDisposed & isDisposing)
					{
						if (m_enumerator != null && m_enumerator is IDisposable)
						{
							((IDisposable) m_enumerator).Dispose();
						}
					}
					m_hasDisposed = true;
				}
			}

			#region IDisposable Members

			/// <summary>
			/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
			/// </summary>
			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			#endregion

			/// <summary>
			/// Finalizes an instance of the <see cref="Enumerator"/> class.
			/// </summary>
			~Enumerator()
			{
				Dispose(false);
			}

			#region IEnumerator Members

			/// <summary>
			/// Advances the enumerator to the next element of the collection.
			/// </summary>
			/// <returns>
			/// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
			/// </returns>
			/// <exception cref="T:System.InvalidOperationException">The enumerator was created without a container</exception>
			public bool MoveNext()
			{
				bool moved = m_enumerator.MoveNext();
				if (moved)
				{
					TKey key = (TKey) m_enumerator.Current;
					// The value is read through the indexer, so it uses and fills the caches. A
					// key that TryGetValue rejects throws KeyNotFoundException here.
					m_current = new KeyValuePair<TKey, TValue>(key, m_dict[key]);
				}
				return moved;
			}

			/// <summary>
			/// Sets the enumerator to its initial position, which is before the first element in the collection.
			/// </summary>
			/// <exception cref="T:System.InvalidOperationException">The enumerator was created without a container</exception>
			public void Reset()
			{
				m_enumerator.Reset();
			}

			#endregion
		}

		#endregion

		#region Nested type: KeyCollection

		[Serializable]
		private class KeyCollection : LateBindingCollection<TKey, TKey>
		{
			private LateBindingDictionary<TKey, TValue> m_dict;

			/// <summary>
			/// Gets the number of elements contained in the <see cref="KeyCollection"/>.
			/// Retrieves the value by calling GetKeysCount.
			/// If that value is not set, it enumerates through the collection.
			/// </summary>
			public override int Count
			{
				get
				{
					int count;
					if (!m_dict.GetKeysCount(out count))
					{
						count = base.Count;
					}
					return count;
				}
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="KeyCollection"/> class.
			/// </summary>
			/// <param name="dict">The dict.</param>
			public KeyCollection(LateBindingDictionary<TKey, TValue> dict)
				: base()
			{
				m_dict = dict;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="KeyCollection"/> class.
			/// </summary>
			/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
			/// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
			/// <remarks>This constructor is called during deserialization to reconstitute the object graph referred to by info.</remarks>
			protected KeyCollection(SerializationInfo info, StreamingContext context)
				: base(info, context)
			{
				// The back-reference to the owning dictionary is serialized too, so the collection
				// is restored bound to its dictionary.
				m_dict = (LateBindingDictionary<TKey, TValue>)info.GetValue("LateBindingDictionary::KeyCollection::m_dict",
				                                                         typeof(LateBindingDictionary<TKey, TValue>));
			}

			/// <summary>
			/// Gets the keys enumerator.
			/// </summary>
			protected override IEnumerator GetKeysEnumerator()
			{
				return m_dict.GetKeysEnumerator();
			}

			/// <summary>
			/// Gets the object data.
			/// </summary>
			/// <param name="info">The info.</param>
			/// <param name="context">The context.</param>
			[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
			public override void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("LateBindingDictionary::KeyCollection::m_dict", m_dict, typeof(LateBindingDictionary<TKey, TValue>));
				base.GetObjectData(info, context);
			}

			/// <summary>
			/// Gets the return value.
			/// </summary>
			/// <param name="key">The key.</param>
			/// <param name="value">The value.</param>
			protected override bool GetReturnValue(TKey key, out TKey value)
			{
				// The key is its own value; IsValidKey decides whether it counts.
				value = key;
				return m_dict.IsValidKey(key);
			}
		}

		#endregion

		#region Nested type: ValueCollection

		[Serializable]
		private class ValueCollection : LateBindingCollection<TKey, TValue>
		{
			private LateBindingDictionary<TKey, TValue> m_dict;

			/// <summary>
			/// Gets the number of elements contained in the <see cref="ValueCollection"/>.
			/// Retrieves the value by calling GetValuesCount.
			/// If that value is not set, it enumerates through the collection.
			/// </summary>
			public override int Count
			{
				get
				{
					int count;
					if (!m_dict.GetValuesCount(out count))
					{
						count = base.Count;
					}
					return count;
				}
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="ValueCollection"/> class.
			/// </summary>
			/// <param name="dict">The I dict.</param>
			public ValueCollection(LateBindingDictionary<TKey, TValue> dict)
				: base()
			{
				m_dict = dict;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="ValueCollection"/> class.
			/// </summary>
			/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
			/// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
			/// <remarks>This constructor is called during deserialization to reconstitute the object graph referred to by info.</remarks>
			protected ValueCollection(SerializationInfo info, StreamingContext context)
				: base(info, context)
			{
				m_dict = (LateBindingDictionary<TKey, TValue>)info.GetValue("LateBindingDictionary::ValueCollection::m_dict",
				                                                         typeof(LateBindingDictionary<TKey, TValue>));
			}

			/// <summary>
			/// Gets the keys enumerator.
			/// </summary>
			protected override IEnumerator GetKeysEnumerator()
			{
				return m_dict.Keys.GetEnumerator();
			}

			/// <summary>
			/// Gets the object data.
			/// </summary>
			/// <param name="info">The info.</param>
			/// <param name="context">The context.</param>
			[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
			public override void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("LateBindingDictionary::ValueCollection::m_dict", m_dict, typeof(LateBindingDictionary<TKey, TValue>));
				base.GetObjectData(info, context);
			}

			/// <summary>
			/// Gets the return value.
			/// </summary>
			/// <param name="key">The key.</param>
			/// <param name="value">The value.</param>
			protected override bool GetReturnValue(TKey key, out TValue value)
			{
				// Calls the single-argument GetValue directly. It skips IsValidKey and both
				// caches, so values read through Values are neither taken from nor stored in the
				// cache.
				value = m_dict.GetValue(key);
				return true;
			}
		}

		#endregion
	}
}
