/*
 * Declares registry value type codes and a one-call service that receives a single flag for the
 * cloud service-manager setting.
 */
namespace TaldaNo.Connector.Core.Interfaces.SM
{
    /// <summary>
    /// Registry Importants
    /// </summary>
    public enum RegValueType : int
    {
        /// <summary>
        /// The values skip 5, 6 and 8 to 10, so casting an arbitrary int can yield an undefined
        /// member.
        /// </summary>
        STRING = 1,
        EXPANDED_STRING = 2,
        BINARY = 3,
        DWORD = 4,
        MULTI_STRING = 7,
        QWORD = 11,
    }

    public interface ISMCheckerService
    {
        void ConfigServiceManagerCloud(bool ServiceManagerCloudEnabled);
    }
}
