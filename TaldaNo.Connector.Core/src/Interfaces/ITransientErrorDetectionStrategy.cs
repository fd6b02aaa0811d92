/*
 * Decides from an exception whether it counts as transient.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    public interface ITransientErrorDetectionStrategy
    {
        #region Methods

        bool IsTransient(Exception ex);

        #endregion Methods
    }
}
