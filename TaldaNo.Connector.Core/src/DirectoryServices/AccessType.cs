/*
 * Whether a rule grants or refuses access; Allow is zero, the default value.
 */
namespace TaldaNo.Connector.Core.DirectoryServices
{
    public enum AccessType : int
    {
        Allow = 0,
        Deny = 1
    }
}
