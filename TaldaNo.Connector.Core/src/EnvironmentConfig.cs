using System;
using System.IO;
using System.Reflection;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// Folders of the running program. The working folder is the program's own folder, since a
    /// service starts with the system folder as its current directory.
    /// </summary>
    public class EnvironmentConfig : IEnvironmentConfigProvider
    {
        public static IEnvironmentConfigProvider Provider { get; set; } = new EnvironmentConfig();

        public static string DefaultWorkingFolder
        {
            get { return Provider.GetDefaultWorkingFolder(); }
        }

        public string GetDefaultRegistryLocation()
        {
            return string.Format("Software\\{0}", TrinidadCommonSettings.COMPANY_NAME);
        }

        public string GetDefaultWorkingFolder()
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return Path.GetDirectoryName(program.Location);
        }

        public string GetFolderPath(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }
    }
}
