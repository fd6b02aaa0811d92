/*
 * Two registry key variants; Key32 is zero and therefore the default value.
 */
namespace TaldaNo.Connector.Core
{
    public enum RegistryType : int
    {
        #region Constants

        Key32 = 0,
        Key64 = 1,

        #endregion Constants
    }
}
