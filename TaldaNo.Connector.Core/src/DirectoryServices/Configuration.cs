#region Using directives

using Microsoft.Win32;
using TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory;

#endregion

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Abstract base configuration class.
    /// </summary>
    [System.Serializable]
    public abstract class Configuration
    {
        #region Construction

        ///<summary>
        /// Protected constructor.
        ///</summary>
        protected Configuration()
        {

        }

        #endregion Construction

        #region Methods
        
        /// <summary>
        /// Override as required
        /// </summary>
        /// <param name="nc">NamingContext to pick the configuration for.</param>
        /// <returns>Configuration object.</returns>
        public abstract Configuration Pick(NamingContext nc);

        #endregion Methods
    }
}
