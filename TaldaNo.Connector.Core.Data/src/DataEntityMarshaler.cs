/*
 * Copies values between DataEntity objects and plain model objects by reflection over public
 * instance properties and fields, with an optional translator that maps member names to entity
 * keys. MarshalObjectValue coerces a single value to a requested type: strings are parsed, numbers
 * converted, BigInteger reinterpreted by its bytes, and SafeString unwrapped. MarshalJsonValue
 * turns a JToken into CLR scalars, lists of such values or DataEntity objects, recursing into
 * arrays. ModelToEntityFlags chooses which members ModelToEntity reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics;

namespace TaldaNo.Connector.Core.Data
{
    public static class EntityMarshaler
    {
        static bool waitfordebug = false;
        public static T EntityToModel<T>(DataEntity entity, Func<string, string> propTranslator = null) where T : class, new()
        {
            return (T)EntityToModel(entity, typeof(T), propTranslator);
        }

        /// <summary>
        /// modelType needs a public parameterless constructor for Activator.CreateInstance. Each
        /// read/write property, then each non-readonly field, is looked up in the entity under its
        /// translated name and typed by entity.Get.
        /// </summary>
        public static object EntityToModel(DataEntity entity, Type modelType, Func<string, string> propTranslator = null)
        {
            Contract.IsNotNull(entity, "entity");

            // We prefer the case of a writable property ("read/write")
            object model = Activator.CreateInstance(modelType);
            foreach (var prop in modelType.GetProperties(BindingFlags.Public|BindingFlags.Instance))
            {
                if (prop.CanRead && prop.CanWrite)
                {
                    // A translator such as n => n.ToLower() makes property "Name" read entity key
                    // "name".
                    var pName = propTranslator == null ? prop.Name : propTranslator(prop.Name);
                    object val = entity.Get(pName, prop.PropertyType);
                    // A null result leaves the member at its constructed default, so a missing key
                    // never overwrites an initializer.
                    if (val != null)
                        try
                        {
                            prop.SetValue(model, val, null);
                        }
                        catch
                        {
                            // Failed assignments are swallowed so the remaining properties still
                            // get filled; when waitfordebug is set, execution breaks into the
                            // debugger here.
                            if(waitfordebug)
                                Debugger.Break();
                        }
                }
            }

            // We will also marshal fields if any match
            foreach (var field in modelType.GetFields(BindingFlags.Public|BindingFlags.Instance))
            {
                // Readonly fields are left as the constructor set them.
                if (field.IsInitOnly)
                    continue;

                var pName = propTranslator == null ? field.Name : propTranslator(field.Name);
                object val = entity.Get(pName, field.FieldType);
                // Unlike properties, a failed field assignment is not caught and reaches the
                // caller.
                if (val != null)
                    field.SetValue(model, val);
            }
            return model;
        }

        public static IEnumerable<T> EntityToModelList<T>(IEnumerable<DataEntity> entities, Func<string, string> propTranslator = null) where T : class, new()
        {
            Contract.IsNotNull(entities, "entities");
            // The null check runs now, but Select is deferred: each entity is converted only when
            // the result is enumerated, again on every re-enumeration, and conversion errors
            // surface then.
            return entities.Select(entity => EntityToModel<T>(entity, propTranslator));
        }



        /// <summary>
        /// TypeIsNumeric matches these exact types, so callers unwrap Nullable first.
        /// </summary>
        static readonly Type[] s_numericTypes = {
            typeof(SByte),
            typeof(Int16),
            typeof(Int32),
            typeof(Int64),
            typeof(Byte),
            typeof(UInt16),
            typeof(UInt32),
            typeof(UInt64),
            typeof(Single),
            typeof(Double),
            typeof(Decimal)
        };

        internal static object MarshalJsonValue(JToken jtok)
        {
            JsonSerializer js = new JsonSerializer();
            // Deserializing without a target type yields a CLR value for scalar tokens and a
            // JToken for objects and arrays, which the branch below handles.
            var jsonVal = js.Deserialize(new JTokenReader(jtok));

            // Detect native JSON values first
            if(jsonVal is JToken)
            {
                // Special handling if it's an array
                jtok = (JToken)jsonVal;
                if (jtok.Type == JTokenType.Array)
                {
                    // Need to iterate across array elements
                    var target = new List<object>();
                    // Each element is marshaled recursively, so nested arrays become nested
                    // List<object>.
                    foreach (var element in (JArray)jsonVal)
                        target.Add(MarshalJsonValue(element));
                    jsonVal = target;
                }
                else
                    try
                    {
                        // Object tokens are tried as DataEntity; if that throws, the JToken itself
                        // is returned.
                        jsonVal = js.Deserialize<DataEntity>(new JTokenReader(jtok));
                    }
                    catch(Exception){}
            }
            
            return jsonVal;
        }

        /// <summary>
        /// Returns value unchanged when it is null, when target is object, when the underlying
        /// types already match, or when no rule below covers the pair. Parse and conversion
        /// failures throw.
        /// </summary>
        public static object MarshalObjectValue(object value, Type target)
        {
            Contract.IsNotNull(target, "target");

            if(value != null && target != typeof(object))
            {
                Type sourceType = Nullable.GetUnderlyingType(value.GetType()) ?? value.GetType();
                // A target of int? is handled as int.
                Type targetType = Nullable.GetUnderlyingType(target) ?? target;

                // Look for the simplest situation where the value already readily matches the target property
                if (!sourceType.Equals(targetType))
                {
                    // String has special conversions
                    if (sourceType.Equals(typeof(string)))
                    {
                        string sourceString = (string)value;
                        if(targetType.IsEnum)
                        {
                            // Handle safe-names with numberic leads
                            if(sourceString.Length > 0 && Char.IsDigit(sourceString[0]))
                            {
                                // Numeric-looking input such as "1st" becomes "Item1st" when the
                                // enum defines that name; otherwise the raw string is parsed.
                                string itemName = "Item" + sourceString;
                                if(Enum.GetNames(targetType).Contains(itemName))
                                    sourceString = itemName;
                            }

                            // Parse it out as a string
                            value = Enum.Parse(targetType, sourceString);
                        }
                        else if (targetType == typeof(Encryption.SafeString))
                            value = new Encryption.SafeString(sourceString);
                        else if (targetType == typeof(DateTime))
                            value = DateTime.Parse(sourceString, System.Globalization.CultureInfo.CurrentCulture);
                        else if (!TypeIsNumeric(targetType))
                        {
                            // Other non-numeric targets, such as Guid, get the string back
                            // unchanged.
                            if (targetType == typeof(bool))
                                value = Boolean.Parse((string)value);
                            else if (targetType == typeof(TimeSpan))
                                value = TimeSpan.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (targetType == typeof(Int64))
                            value = Int64.Parse((string)value);
                        else if (targetType == typeof(Int32))
                            value = Int32.Parse((string)value);
                        else if (targetType == typeof(Int16))
                            value = Int16.Parse((string)value);
                        else if (targetType == typeof(Double))
                            value = Double.Parse((string)value);
                        else if (targetType == typeof(Single))
                            value = Single.Parse((string)value);
                    }

                    // Deal with numeric types explicilty since direct conversion can lead to degradation
                    else if (TypeIsNumeric(sourceType))
                    {
                        if (targetType.IsEnum)
                            value = Enum.ToObject(targetType, value);
                        else if (TypeIsNumeric(targetType))
                            value = Convert.ChangeType(value, targetType);
                    }
                    // RDBMS specific types
                    else if (sourceType == typeof(System.Numerics.BigInteger))
                    {
                        // ToByteArray gives little-endian two's complement bytes, as short as
                        // possible; padding to 8 with 0xFF for negatives sign-extends, so -1
                        // becomes eight 0xFF bytes and reads back as -1 for any target.
                        byte[] raw = ((System.Numerics.BigInteger)value).ToByteArray();
                        if (raw.Length < 8)
                        {
                            var padded = Enumerable.Repeat(((System.Numerics.BigInteger)value).Sign < 0 ? (byte)0xFF : (byte)0, 8).ToArray();
                            Array.Copy(raw, padded, raw.Length);
                            raw = padded;
                        }
                        // Targets not listed here leave the BigInteger unchanged.
                        if (targetType == typeof(ulong))
                            value = BitConverter.ToUInt64(raw, 0);
                        else if(targetType == typeof(uint))
                            value = BitConverter.ToUInt32(raw, 0);
                        else if(targetType == typeof(ushort))
                            value = BitConverter.ToUInt16(raw, 0);
                        else if (targetType == typeof(Int64))
                            value = BitConverter.ToInt64(raw, 0);
                        else if (targetType == typeof(Int32))
                            value = BitConverter.ToInt32(raw, 0);
                        else if (targetType == typeof(Int16))
                            value = BitConverter.ToInt16(raw, 0);
                    }
                    // Translate SafeString to actual string
                    else if (sourceType.Equals(typeof(Encryption.SafeString)) && targetType == typeof(string))
                        value = ((Encryption.SafeString)value).Value;
                }
            }

            return value;
        }

        public static DataEntity ModelToEntity(object model, Func<string, string> propTranslator = null)
        {
            // Reads public fields and writable public properties and skips null values.
            return ModelToEntity(model, ModelToEntityFlags.IncludeFields | ModelToEntityFlags.IncludeProperties, propTranslator);
        }

        public static DataEntity ModelToEntity(object model, ModelToEntityFlags flags, Func<string, string> propTranslator = null)
        {
            Contract.IsNotNull(model, "model");
            var entity = new DataEntity();

            Type modelType = model.GetType();
            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance;

            if(flags.HasFlag(ModelToEntityFlags.FlattenHierarchy))
                bindingFlags = bindingFlags | BindingFlags.FlattenHierarchy;

            if (flags.HasFlag(ModelToEntityFlags.IncludeProperties))
            {
                foreach (var prop in modelType.GetProperties(bindingFlags))
                {
                    // Properties without a setter are included only with IncludeReadOnly.
                    if (prop.CanRead && (prop.CanWrite || flags.HasFlag(ModelToEntityFlags.IncludeReadOnly)))
                    {
                        var pName = propTranslator == null ? prop.Name : propTranslator(prop.Name);
                        object val = prop.GetValue(model, null);
                        // Null values are dropped unless IncludeNull is set, so the entity then
                        // lacks that key.
                        if (val != null || flags.HasFlag(ModelToEntityFlags.IncludeNull))
                            entity.Set(pName, val);
                    }
                }
            }

            if (flags.HasFlag(ModelToEntityFlags.IncludeFields))
            {
                // Fields always use public instance binding; FlattenHierarchy is applied only to
                // properties.
                foreach (var field in modelType.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (field.IsInitOnly)
                        continue;

                    // Fields share the property translator, so a field and a property that map to
                    // the same key both call Set with that key.
                    var fName = propTranslator == null ? field.Name : propTranslator(field.Name);
                    object val = field.GetValue(model);
                    if (val != null || flags.HasFlag(ModelToEntityFlags.IncludeNull))
                        entity.Set(fName, val);
                }
            }

            return entity;
        }

        
        private static bool TypeIsNumeric(Type check)
        {
            // Linear search over eleven types; Nullable types and enums are not in the list.
            return s_numericTypes.Contains(check);
        }
    }

    /// <summary>
    /// Values are bits that combine with |; None, or a mask without IncludeFields or
    /// IncludeProperties, makes ModelToEntity return an empty entity.
    /// </summary>
    [Flags]
    public enum ModelToEntityFlags
    {
        None = 0,
        IncludeFields = 1,
        IncludeProperties = 2,
        IncludeReadOnly = 4,
        IncludeNull = 8,
        FlattenHierarchy = 16
    }
}
