/*
 * Extension helpers for IDictionary: one inserts or overwrites a value, one looks up a key and
 * falls back to default(TValue) when it is missing, and one renders every pair as a single line of
 * text.
 */
using System.Collections.Generic;
using System.Text;

namespace TaldaNo.Connector.Core.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Returns the same dictionary instance so that calls can be chained.
        /// </summary>
        public static IDictionary<TKey, TValue> AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);
            }
            else
            {
                dictionary[key] = value;
            }
            return dictionary;
        }

        /// <summary>
        /// A missing key gives default(TValue), such as null for string or 0 for int, so a stored
        /// default value looks the same as an absent key.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (!dictionary.ContainsKey(key))
            {
                return default(TValue);
            }
            else
            {
                return dictionary[key];
            }
        }

        public static string ToDumpString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            StringBuilder sb = new StringBuilder();

            foreach (TKey key in dictionary.Keys)
            {
                // Each pair becomes "(Key: k, Value: v) " with a trailing space; an empty
                // dictionary yields an empty string.
                sb.Append(string.Format("(Key: {0}, Value: {1}) ", key, dictionary[key]));
            }

            return sb.ToString();
        }
    }
}
