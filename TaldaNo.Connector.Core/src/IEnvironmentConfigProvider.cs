/*
 * Supplies environment-dependent locations: a default registry location, a default working folder
 * and special-folder paths.
 */
using System;

namespace TaldaNo.Connector.Core
{
    public interface IEnvironmentConfigProvider
    {
        #region Methods

        string GetDefaultRegistryLocation();

        string GetDefaultWorkingFolder();

        string GetFolderPath(Environment.SpecialFolder folder);

        #endregion Methods
    }
}
