/*
 * Countable, enumerable and disposable collection of directory objects, with methods that return a
 * single object from it.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    public interface IDirectoryObjectCollection : IEnumerable<DirectoryObject>, IDisposable
    {
        #region Properties

        int Count { get; }

        #endregion Properties

        #region Methods

        DirectoryObject FirstOne();

        DirectoryObject FirstOne(bool useOnlyCachedValues);

        DirectoryObject GetOne();

        #endregion Methods
    }
}
