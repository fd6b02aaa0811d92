/*
 * Enums for domain authentication type, domain operation, domain status and federation protocol;
 * the first member of each is 0, so it is also its default.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public enum DomainAuthenticationType
    {
        Managed = 0,
        Federated = 1
    }

    public enum DomainOperation
    {
        None = 0,
        Federate = 1,
        UnFederate = 2,
        TakeOwnership = 3
    }

    public enum DomainStatus
    {
        Unverified = 0,
        Verified = 1,
        PendingDeletion = 2
    }

    public enum PreferredAuthenticationProtocol
    {
        WsFed = 0,
        SAML2P = 1
    }
}
