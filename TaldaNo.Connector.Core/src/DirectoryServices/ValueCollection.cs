/*
 * Gives a read-only, object-typed view over a set of directory values and converts it to the types
 * callers ask for. Subclasses supply enumeration, Set and every typed conversion, and the base
 * class derives its collection behaviour from enumeration alone, skipping null entries in Count
 * and CopyTo. Implicit operators let a collection be assigned straight to strings, numbers, dates,
 * Sids, DistinguishedNames and similar types. Primitive targets call the matching IConvertible
 * method, while the others go through ToType, which dispatches by exact type to a protected
 * abstract method; all of them use the current culture. Add, Clear and Remove throw
 * NotSupportedException unless a subclass overrides them.
 */
namespace TaldaNo.Connector.Core.DirectoryServices {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Security.Principal;

    public abstract class ValueCollection : ICollection<Object>, IEnumerable<Object>, IEnumerable, IConvertible {

        /// <summary>
        /// Counts by enumerating on every call, so each read costs a full pass, and null entries
        /// are not counted. Example: the values {"a", null, "b"} give 2.
        /// </summary>
        public virtual Int32 Count {
            get {
                Int32 retVal = 0;
                foreach (Object value in this) {
                    if (value != null) {
                        retVal++;
                    }
                }
                return retVal;
            }
        }

        public virtual Boolean IsReadOnly {
            get {
                // True in the base class, in line with Add, Clear and Remove throwing
                // NotSupportedException.
                return true;
            }
        }

        /// <summary>
        /// Subclasses must still implement this property; the attribute only warns callers at
        /// compile time.
        /// </summary>
        [Obsolete("Use implicit cast or Set() method instead.")]
        public abstract Object Value {
            get;
            set;
        }

        protected ValueCollection() {
        }

        public virtual void Add(Object item) {
            throw new NotSupportedException();
        }

        [Obsolete("Use implicit cast instead.")]
        public virtual T CastTo<T>() {
            T retVal;

            retVal = default(T);
            // Returns the first entry that is a T. Nulls never pass the is test, and with no match
            // the result is default(T), for example 0 for Int32 or null for String.
            foreach (Object value in this) {
                if (value is T) {
                    retVal = (T)value;
                    break;
                }
            }
            return retVal;
        }

        [Obsolete("Use implicit cast instead.")]
        public virtual T[] CastToArrayOf<T>() {
            List<T> retVal = new List<T>();
            // Keeps every entry that is a T, in enumeration order, and drops nulls and other
            // types. When nothing matches, the result is an empty array, never null.
            foreach (Object value in this) {
                if (value is T) {
                    retVal.Add((T)value);
                }
            }
            return retVal.ToArray();
        }

        public virtual void Clear() {
            throw new NotSupportedException();
        }

        public virtual Boolean Contains(Object item) {
            Boolean retVal = false;
            foreach (Object value in this) {
                // Testing reference equality first lets a null item match a null entry, on which
                // Equals could not be called; otherwise the entry's own Equals decides. So
                // Contains(null) is true only when some entry is null.
                retVal = (value == item) || (value != null && value.Equals(item));
                if (retVal) {
                    break;
                }
            }
            return retVal;
        }

        public virtual void CopyTo(Object[] array, Int32 arrayIndex) {
            if (array == null) {
                throw new ArgumentNullException("array");
            }
            if (arrayIndex < 0) {
                throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "Index out of range.");
            }
            // Count skips nulls, so room is needed only for the non-null values. Example: a
            // length-3 array at index 1 fits two non-null values, since 1 + 2 = 3. The collection
            // is enumerated twice, once by Count and once below, so both passes must yield the
            // same values.
            if ((arrayIndex + this.Count) > array.Length) {
                throw new ArgumentException("Index out of range.", "array");
            }
            foreach (Object value in this) {
                if (value != null) {
                    array[arrayIndex++] = value;
                }
            }
        }

        public static implicit operator String(ValueCollection raw) {
            String retVal = null;
            if (raw != null) {
                // A null collection gives null; otherwise the subclass's ToString(provider)
                // decides the text, using the current culture.
                retVal = raw.ToString(CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        /// <summary>
        /// The array and reference-type operators return null for a null collection. Each one
        /// delegates to ToType, so the same dispatch also serves IConvertible callers.
        /// </summary>
        public static implicit operator String[] (ValueCollection raw) {
            String[] retVal = null;
            if (raw != null) {
                retVal = (String[])raw.ToType(typeof(String[]), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public static implicit operator Byte[] (ValueCollection raw) {
            Byte[] retVal = null;
            if (raw != null) {
                retVal = (Byte[])raw.ToType(typeof(Byte[]), CultureInfo.CurrentCulture);
            }
            return retVal;
        }
        
        public static implicit operator Byte[][] (ValueCollection raw) {
            Byte[][] retVal = null;
            if (raw != null) {
                retVal = (Byte[][])raw.ToType(typeof(Byte[][]), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        /// <summary>
        /// Some operators have no null check: this one and those for Int32, UInt32, Boolean,
        /// DateTime, GroupType, UserAccountControl and Guid. They call into raw directly, so a null
        /// collection throws NullReferenceException.
        /// </summary>
        public static implicit operator Int64(ValueCollection raw) {
            return raw.ToInt64(CultureInfo.CurrentCulture);
        }

        public static implicit operator Int32(ValueCollection raw) {
            return raw.ToInt32(CultureInfo.CurrentCulture);
        }
        
        public static implicit operator UInt32(ValueCollection raw) {
            return raw.ToUInt32(CultureInfo.CurrentCulture);
        }

        public static implicit operator Boolean(ValueCollection raw) {
            return raw.ToBoolean(CultureInfo.CurrentCulture);
        }

        public static implicit operator DateTime(ValueCollection raw) {
            return raw.ToDateTime(CultureInfo.CurrentCulture);
        }

        public static implicit operator GroupType(ValueCollection raw) {
            return (GroupType)raw.ToType(typeof(GroupType), CultureInfo.CurrentCulture);
        }

        public static implicit operator UserAccountControl(ValueCollection raw) {
            return (UserAccountControl)raw.ToType(typeof(UserAccountControl), CultureInfo.CurrentCulture);
        }

        public static implicit operator AttributeType(ValueCollection raw) {
            AttributeType retVal = null;
            if (raw != null) {
                retVal = (AttributeType)raw.ToType(typeof(AttributeType), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public static implicit operator AttributeType[] (ValueCollection raw) {
            AttributeType[] retVal = null;
            if (raw != null) {
                retVal = (AttributeType[])raw.ToType(typeof(AttributeType[]), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public static implicit operator ClassType(ValueCollection raw) {
            ClassType retVal = null;
            if (raw != null) {
                retVal = (ClassType)raw.ToType(typeof(ClassType), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public static implicit operator ClassType[] (ValueCollection raw) {
            ClassType[] retVal = null;
            if (raw != null) {
                retVal = (ClassType[])raw.ToType(typeof(ClassType[]), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public static implicit operator DistinguishedName(ValueCollection raw) {
            DistinguishedName retVal = null;
            if (raw != null) {
                retVal = (DistinguishedName)raw.ToType(typeof(DistinguishedName), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public static implicit operator DistinguishedName[] (ValueCollection raw) {
            DistinguishedName[] retVal = null;
            if (raw != null) {
                retVal = (DistinguishedName[])raw.ToType(typeof(DistinguishedName[]), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public static implicit operator Guid(ValueCollection raw) {
            return (Guid)raw.ToType(typeof(Guid), CultureInfo.CurrentCulture);
        }

        public static implicit operator Sid(ValueCollection raw) {
            Sid retVal = null;
            if (raw != null) {
                retVal = (Sid)raw.ToType(typeof(Sid), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public static implicit operator Sid[] (ValueCollection raw) {
            Sid[] retVal = null;
            if (raw != null) {
                retVal = (Sid[])raw.ToType(typeof(Sid[]), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public static implicit operator SecurityIdentifier(ValueCollection raw) {
            SecurityIdentifier retVal = null;
            if (raw != null) {
                retVal = (SecurityIdentifier)raw.ToType(typeof(SecurityIdentifier), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public static implicit operator SecurityIdentifier[] (ValueCollection raw) {
            SecurityIdentifier[] retVal = null;
            if (raw != null) {
                retVal = (SecurityIdentifier[])raw.ToType(typeof(SecurityIdentifier[]), CultureInfo.CurrentCulture);
            }
            return retVal;
        }

        public virtual Boolean Remove(Object item) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The non-generic enumerator reuses the subclass's generic one.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Matches conversionType by exact Type equality, not by assignability. A derived or
        /// unlisted type, including every primitive, therefore gets null instead of an exception;
        /// primitives are handled by the separate IConvertible methods.
        /// </summary>
        public Object ToType(Type conversionType, IFormatProvider provider) {
            Object retVal;
            if (conversionType == typeof(String[])) {
                retVal = ToStringArray(provider);
            }
            else if (conversionType == typeof(Byte[])) {
                retVal = ToByteArray(provider);
            }
            else if (conversionType == typeof(AttributeType)) {
                retVal = ToAttributeType(provider);
            }
            else if (conversionType == typeof(AttributeType[])) {
                retVal = ToAttributeTypeArray(provider);
            }
            else if (conversionType == typeof(ClassType)) {
                retVal = ToClassType(provider);
            }
            else if (conversionType == typeof(ClassType[])) {
                retVal = ToClassTypeArray(provider);
            }
            else if (conversionType == typeof(DistinguishedName)) {
                retVal = ToDistinguishedName(provider);
            }
            else if (conversionType == typeof(DistinguishedName[])) {
                retVal = ToDistinguishedNameArray(provider);
            }
            else if (conversionType == typeof(Guid)) {
                retVal = ToGuid(provider);
            }
            else if (conversionType == typeof(Sid)) {
                retVal = ToSid(provider);
            } 
            else if (conversionType == typeof(Sid[])) {
                retVal = ToSidArray(provider);
            }
            else if (conversionType == typeof(GroupType)) {
                retVal = ToGroupType(provider);
            }
            else if (conversionType == typeof(UserAccountControl)) {
                retVal = ToUserAccountControl(provider);
            } 
            else if (conversionType == typeof(Byte[][])) {
                retVal = ToByteArrayArray(provider);
            }
            else if (conversionType == typeof(SecurityIdentifier)) {
                retVal = ToSecurityIdentifier(provider);
            } 
            else if (conversionType == typeof(SecurityIdentifier[])) {
                retVal = ToSecurityIdentifierArray(provider);
            }
            else {
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// The same text as the implicit String conversion, in the current culture.
        /// </summary>
        public override String ToString() {
            return ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The only source of values for Count, Contains, CopyTo and the cast helpers, which handle
        /// null entries as described above.
        /// </summary>
        public abstract IEnumerator<Object> GetEnumerator();
        public abstract TypeCode GetTypeCode();
        public abstract void Set(Object value);
        /// <summary>
        /// From outside the class hierarchy, the protected conversions are reached only through
        /// ToType and the implicit operators. The public ones are IConvertible members that callers
        /// can also invoke directly.
        /// </summary>
        protected abstract AttributeType ToAttributeType(IFormatProvider provider);
        protected abstract AttributeType[] ToAttributeTypeArray(IFormatProvider provider);
        public abstract Boolean ToBoolean(IFormatProvider provider);
        public abstract Byte ToByte(IFormatProvider provider);
        protected abstract Byte[] ToByteArray(IFormatProvider provider);
        protected abstract Byte[][] ToByteArrayArray(IFormatProvider provider);
        public abstract Char ToChar(IFormatProvider provider);
        protected abstract ClassType ToClassType(IFormatProvider provider);
        protected abstract ClassType[] ToClassTypeArray(IFormatProvider provider);
        public abstract DateTime ToDateTime(IFormatProvider provider);
        public abstract Decimal ToDecimal(IFormatProvider provider);
        protected abstract DistinguishedName ToDistinguishedName(IFormatProvider provider);
        protected abstract DistinguishedName[] ToDistinguishedNameArray(IFormatProvider provider);
        public abstract Double ToDouble(IFormatProvider provider);
        protected abstract GroupType ToGroupType(IFormatProvider provider);
        protected abstract Guid ToGuid(IFormatProvider provider);
        public abstract Int16 ToInt16(IFormatProvider provider);
        public abstract Int32 ToInt32(IFormatProvider provider);
        public abstract Int64 ToInt64(IFormatProvider provider);
        public abstract SByte ToSByte(IFormatProvider provider);
        protected abstract SecurityIdentifier ToSecurityIdentifier(IFormatProvider provider);
        protected abstract SecurityIdentifier[] ToSecurityIdentifierArray(IFormatProvider provider);
        protected abstract Sid ToSid(IFormatProvider provider);
        protected abstract Sid[] ToSidArray(IFormatProvider provider);
        public abstract Single ToSingle(IFormatProvider provider);
        /// <summary>
        /// Backs both the parameterless ToString and the implicit String operator.
        /// </summary>
        public abstract String ToString(IFormatProvider provider);
        protected abstract String[] ToStringArray(IFormatProvider provider);
        public abstract UInt16 ToUInt16(IFormatProvider provider);
        public abstract UInt32 ToUInt32(IFormatProvider provider);
        public abstract UInt64 ToUInt64(IFormatProvider provider);
        protected abstract UserAccountControl ToUserAccountControl(IFormatProvider provider);
    }
}
