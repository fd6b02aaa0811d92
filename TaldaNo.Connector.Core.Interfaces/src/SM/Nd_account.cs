/*
 * Declares an empty public class in the SM namespace, without members.
 */
namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public class Nd_account
    {
    }
}
