using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TaldaNo.Connector.Core.Data
{
    /// <summary>
    /// A bag of named values (one record). In JSON it is a plain object whose properties are the
    /// values; values that arrive as JSON are converted by EntityMarshaler.MarshalJsonValue, so
    /// nested objects become DataEntity and arrays become lists.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DataEntity
    {
        [JsonExtensionData]
        private Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public int PropertyCount
        {
            get { return m_properties.Count; }
        }

        public IEnumerable<string> PropertyNames
        {
            get { return m_properties.Keys; }
        }

        /// <summary>
        /// Returns the value converted to the given type (EntityMarshaler.MarshalObjectValue), or
        /// null when the entity has no such value.
        /// </summary>
        public object Get(string name, Type type)
        {
            object value;
            if (!m_properties.TryGetValue(name, out value))
                return null;
            return EntityMarshaler.MarshalObjectValue(value, type);
        }

        public T Get<T>(string name)
        {
            object value = Get(name, typeof(T));
            return value == null ? default(T) : (T)value;
        }

        public void Set(string name, object value)
        {
            m_properties[name] = value;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            foreach (var name in m_properties.Keys.ToList())
            {
                var token = m_properties[name] as JToken;
                if (token != null)
                    m_properties[name] = EntityMarshaler.MarshalJsonValue(token);
            }
        }
    }
}
