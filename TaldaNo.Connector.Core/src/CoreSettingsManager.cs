using System;
using System.Configuration;
using System.Globalization;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// Core settings, read from the appSettings of the program's configuration file.
    /// </summary>
    public static class CoreSettingsManager
    {
        /// <summary>
        /// Returns the setting converted to T, or defaultValue when the key is not set.
        /// </summary>
        public static T GetSetting<T>(string key, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (value == null)
                return defaultValue;

            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
