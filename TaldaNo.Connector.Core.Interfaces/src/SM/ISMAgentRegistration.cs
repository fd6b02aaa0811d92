/*
 * Declares a single registration call that takes a request and returns a registration result.
 */
namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public interface ISMAgentRegistration
    {
       RegistrationResult Register(RegistrationRequest request);

    }
}
