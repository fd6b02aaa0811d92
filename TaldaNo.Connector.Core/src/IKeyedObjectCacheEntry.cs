/*
 * Cache entry contract with a settable timestamp, a time to live and an Invalidate method.
 */
using System;

namespace TaldaNo.Connector.Core
{
    public interface IKeyedObjectCacheEntry
    {
        #region Properties

        DateTime Timestamp { get; set; }

        TimeSpan TimeToLive { get; }

        #endregion Properties

        #region Methods

        void Invalidate();

        #endregion Methods
    }
}
