/*
 * Carries an int or bool outcome together with the LastWin32Error and HRForLastWin32Error ints.
 */
namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class WDResult
    {
        public int LastWin32Error { get; set; }

        public int HRForLastWin32Error { get; set; }

        public int IntResult { get; set; }

        public bool BoolResult { get; set; }
    }
}
