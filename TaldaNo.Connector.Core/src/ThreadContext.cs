using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// Named values kept per thread: each thread sees only the values it set itself.
    /// </summary>
    public static class ThreadContext
    {
        [ThreadStatic]
        private static ThreadStash s_stash;

        private static IThreadContextStash Stash
        {
            get { return s_stash ?? (s_stash = new ThreadStash()); }
        }

        public static void Clear()
        {
            Stash.Clear();
        }

        public static bool Remove(string name)
        {
            return Stash.Remove(name);
        }

        public static void Set<T>(string name, T value)
        {
            Stash.Set(name, value);
        }

        /// <summary>
        /// Returns the value stored under name; when there is none, the factory's result is stored
        /// and returned.
        /// </summary>
        public static T Value<T>(string name, Func<T> factory)
        {
            return Stash.Value(name, factory);
        }

        private sealed class ThreadStash : IThreadContextStash
        {
            private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

            public void Clear()
            {
                m_values.Clear();
            }

            public bool Remove(string name)
            {
                return m_values.Remove(name);
            }

            public void Set<T>(string name, T value)
            {
                m_values[name] = value;
            }

            public T Value<T>(string name, Func<T> factory)
            {
                object value;
                if (!m_values.TryGetValue(name, out value))
                {
                    value = factory();
                    m_values[name] = value;
                }
                return (T)value;
            }
        }
    }
}
