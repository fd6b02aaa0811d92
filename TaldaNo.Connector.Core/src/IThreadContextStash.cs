/*
 * Named value store with typed lookup taking a factory, single removal and clearing.
 */
using System;

namespace TaldaNo.Connector.Core
{
    public interface IThreadContextStash
    {
        #region Methods

        void Clear();

        bool Remove(string name);

        void Set<T>(string name, T value);

        T Value<T>(string name, Func<T> factory);

        #endregion Methods
    }
}
